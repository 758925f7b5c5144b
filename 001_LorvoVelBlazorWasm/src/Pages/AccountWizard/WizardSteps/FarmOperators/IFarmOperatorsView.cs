/*
 * The operators step as its view model sees it: a view that also rebinds its grid.
 */
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public interface IFarmOperatorsView : IView
{
    void GridRebind();
}
