/*
 * Step view-model contract whose defaults pass validation, report a successful save and load
 * nothing.
 */
namespace LorvoVel.BlazorWasm.Pages.AccountWizard;
public interface IAccountWizardStepViewModel
{
    Task<bool> ValidateAsync() => Task.FromResult(true);
    Task<bool> SaveAsync() => Task.FromResult(true);
    Task LoadAsync(int? accountId = null) => Task.CompletedTask;
}
