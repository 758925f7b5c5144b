/*
 * Builds the view model for the account details wizard step in one call, collecting everything it
 * needs from several services first. CreateAccountDetailsViewModelAsync awaits each service in
 * turn, not in parallel: banks, lookups, users in the Manager group, securities, the current user,
 * the closed account and the processing date. It then passes the lookup lists one by one, the
 * mapper, the account service and the edit-mode flag into the AccountDetailsViewModel constructor.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.BlazorWasm.Factories;

public class AccountDetailsViewModelFactory
{
    private readonly UsersService _usersService;
    private readonly SecurityService _securityService;
    private readonly LookupService _lookupService;
    private readonly IMapper _mapper;
    private readonly AccountService _accountService;
    private readonly OrgService _orgService;
    private readonly ProcessingDateService _processingDateService;

    public AccountDetailsViewModelFactory(LookupService lookupService, IMapper mapper, AccountService accountService, OrgService orgService, UsersService usersService, SecurityService securityService, ProcessingDateService processingDateService)
    {
        _usersService = usersService;
        _securityService = securityService;
        _processingDateService = processingDateService;
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _lookupService = lookupService ?? throw new ArgumentNullException(nameof(lookupService));
        _accountService = accountService ?? throw new ArgumentNullException(nameof(accountService));
        _orgService = orgService ?? throw new ArgumentNullException(nameof(orgService));
    }

    /// <summary>
    /// isEditModeUrl is not read here; it is passed through unchanged to the view model.
    /// </summary>
    public async Task<AccountDetailsViewModel> CreateAccountDetailsViewModelAsync(bool isEditModeUrl)
    {
        var banks = await _orgService.GetBanksAsync();
        var lookups = await _lookupService.GetLookupsAsync();
        var users = await _usersService.GetUsersAsync("Manager");
        var securities = await _securityService.GetSecuritiesAsync(1);
        var currentUser = await _usersService.GetCurrentUser();
        var closedAccount = await _usersService.GetClosedAccount();
        var processingDate = await _processingDateService.GetProcessingDateAsync();

        // The null-forgiving operator means a null processing date is not handled, so reading
        // Current throws NullReferenceException if the service returns null.
        return new AccountDetailsViewModel(_mapper, banks, users, lookups.AccountTypes, lookups.Months, lookups.OpenReasons, lookups.CloseReasons, lookups.AccountStatuses, lookups.InvestmentPowers, lookups.InvestmentStatementTypes, securities, _accountService, currentUser, closedAccount, isEditModeUrl, processingDate!.Current.ToDateTime());
    }
}
