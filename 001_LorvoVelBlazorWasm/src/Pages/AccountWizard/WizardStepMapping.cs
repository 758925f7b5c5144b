/*
 * Holds one wizard step's position, route template and view model; the view model starts null
 * unless given and is assigned when the wizard first builds it.
 */
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard;
public class WizardStepMapping
{
    public WizardStepMapping(int index, string routeTemplate, IAccountWizardStepViewModel viewModel = null)
    {
        Index = index;
        RouteTemplate = routeTemplate;
        ViewModel = viewModel;
    }

    public WizardStepMapping(AccountCreateState accountCreateState, string routeTemplate, IAccountWizardStepViewModel viewModel = null)
    {
        Index = (int)accountCreateState;
        RouteTemplate = routeTemplate;
        ViewModel = viewModel;
    }

    public int Index { get; }
    /// <summary>
    /// Either constructor gives the same state for the same index, since the enum constructor
    /// stores the cast value.
    /// </summary>
    public AccountCreateState AccountCreateState => (AccountCreateState)Index;
    public string RouteTemplate { get; }
    public IAccountWizardStepViewModel ViewModel { get; private set; }
    public void SetViewModel(IAccountWizardStepViewModel viewModel)
    {
        ViewModel = viewModel;
    }
}
