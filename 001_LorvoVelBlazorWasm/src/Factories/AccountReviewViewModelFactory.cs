/*
 * Builds the account review view model: the three injected services, rejected when null, are
 * bundled with the caller's edit-step callback into an AccountReviewFactory, which the view model
 * receives together with the section to show.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.BlazorWasm.Factories;

public class AccountReviewViewModelFactory
{
    private readonly AccountService _accountService;
    private readonly GLAccountService _glAccountService;
    private readonly GLBalanceService _balanceService;

    public AccountReviewViewModelFactory(AccountService accountService, GLBalanceService balanceService, GLAccountService glAccountService)
    {
        _accountService = accountService ?? throw new ArgumentNullException(nameof(accountService));
        _balanceService = balanceService ?? throw new ArgumentNullException(nameof(balanceService));
        _glAccountService = glAccountService ?? throw new ArgumentNullException(nameof(glAccountService));
    }

    public async Task<AccountReviewViewModel> CreateAsync(
        Func<AccountCreateState, Task> editStep,
        string activeReviewSection
    )
    {
        // A fresh AccountReviewFactory per call binds that call's edit-step callback; nothing here
        // is awaited, so the task is already complete when returned.
        var accountReviewFactory = new AccountReviewFactory(_accountService, _glAccountService, _balanceService, editStep);
        var accountReviewViewModel = new AccountReviewViewModel(accountReviewFactory, activeReviewSection);
        return accountReviewViewModel;
    }
}
