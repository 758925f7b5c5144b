/*
 * A create-or-edit form as its view model sees it: redraw, start validation over a fresh
 * EditContext for the model, and validate.
 */
namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public interface IEditableView<in TViewModel>
{
    void UpdateView();
    void CreateNewValidationContext(TViewModel viewModel);
    bool Validate();
}
