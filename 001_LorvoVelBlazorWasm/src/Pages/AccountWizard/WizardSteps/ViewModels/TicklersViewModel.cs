/*
 * Ticklers step view model with no state or behavior of its own.
 */
namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels
{
    public class TicklersViewModel: IAccountWizardStepViewModel
    {
        public TicklersViewModel()
        {
        }
    }
}
