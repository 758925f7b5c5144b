/*
 * Builds the view model for one wizard step, choosing among injected per-step factories by
 * AccountCreateState, or constructing the owners view model directly from shared services. The
 * wizard sets ErrorHandler once and then calls Create as each step is first needed, passing its
 * current account DTO, its StepChange callback and the edit flag.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners;
namespace LorvoVel.BlazorWasm.Pages.AccountWizard;
public class AccountWizardViewModelFactory
{
    private readonly AccountDetailsViewModelFactory _accountDetailsViewModelFactory;
    private readonly FarmsViewModelFactory _farmsViewModelFactory;
    private readonly InterestedPartiesViewModelFactory _interestedPartiesViewModelFactory;
    private readonly TaxableAcreagesViewModelFactory _taxableAcreagesViewModelFactory;
    private readonly TicklerViewModelFactory _ticklerViewModelFactory;
    private readonly FarmOperatorsViewModelFactory _farmOperatorsViewModelFactory;
    private readonly AccountReviewViewModelFactory _accountReviewViewModelFactory;
    private readonly GLBalancesViewModelFactory _glBalancesViewModelFactory;
    private readonly AccountService _accountService;
    private readonly OFACService _ofacService;
    private readonly OwnerService _ownerService;
    /// <summary>
    /// A single instance held by the factory, so every owners view model it creates shares the same
    /// OFAC results.
    /// </summary>
    private readonly OFACResultsViewModel _ofacResultsViewModel;

    public AccountWizardViewModelFactory(AccountDetailsViewModelFactory accountDetailsViewModelFactory, AccountService accountService, FarmsViewModelFactory farmsViewModelFactory, InterestedPartiesViewModelFactory interestedPartiesViewModelFactory, TaxableAcreagesViewModelFactory taxableAcreagesViewModelFactory, TicklerViewModelFactory ticklerViewModelFactory, FarmOperatorsViewModelFactory farmOperatorsViewModelFactory, AccountReviewViewModelFactory accountReviewViewModelFactory, GLBalancesViewModelFactory glBalancesViewModelFactory, OFACService ofacService, OwnerService ownerService, OFACResultsViewModel ofacResultsViewModel)
    {
        _accountDetailsViewModelFactory = accountDetailsViewModelFactory;
        _accountService = accountService;
        _farmsViewModelFactory = farmsViewModelFactory;
        _interestedPartiesViewModelFactory = interestedPartiesViewModelFactory;
        _farmOperatorsViewModelFactory = farmOperatorsViewModelFactory;
        _taxableAcreagesViewModelFactory = taxableAcreagesViewModelFactory;
        _ticklerViewModelFactory = ticklerViewModelFactory;
        _accountReviewViewModelFactory = accountReviewViewModelFactory;
        _glBalancesViewModelFactory = glBalancesViewModelFactory;
        _ofacService = ofacService;
        _ownerService = ownerService;
        _ofacResultsViewModel = ofacResultsViewModel;
    }
    /// <summary>
    /// Set by the wizard before any Create call; Create copies it onto the account service each
    /// time, so whatever is here, null included, is passed on.
    /// </summary>
    public ErrorHandler ErrorHandler { get; set; }

    /// <summary>
    /// editStep and activeReviewSection reach only the review step, which can use the callback to
    /// send the user back to another step.
    /// </summary>
    public async Task<IAccountWizardStepViewModel> Create(AccountCreateState wizardStep, AccountOutDto accountDto, Func<AccountCreateState, Task> editStep,  bool isEditModeUrl, string? activeReviewSection = null)
    {
        _accountService.ErrorHandler = ErrorHandler;

        switch (wizardStep)
        {
            case AccountCreateState.Details:
                // The edit flag affects only the details step.
                return await _accountDetailsViewModelFactory.CreateAccountDetailsViewModelAsync(isEditModeUrl);
            case AccountCreateState.Owners:
                return new OwnersViewModel(_accountService, _ofacService, _ownerService, _ofacResultsViewModel);
            case AccountCreateState.InterestedParties:
                return await _interestedPartiesViewModelFactory.CreateAsync();
            case AccountCreateState.Farms:
                return await _farmsViewModelFactory.CreateAsync();
            case AccountCreateState.FarmOperators:
                // The farm operators step receives the whole account DTO, which is null during
                // creation until the details step is saved.
                return await _farmOperatorsViewModelFactory.CreateAsync(accountDto);
            case AccountCreateState.AccountServices:
                return await _taxableAcreagesViewModelFactory.CreateAsync();
            case AccountCreateState.Ticklers:
                // Reads accountDto.Id, so the tickler step needs the account DTO to be loaded
                // first.
                return await _ticklerViewModelFactory.CreateListViewModelAsync(null, accountDto.Id);
            case AccountCreateState.FeeSchedule:
                return await _glBalancesViewModelFactory.CreateAsync();
            case AccountCreateState.Review:
                return await _accountReviewViewModelFactory.CreateAsync(editStep, activeReviewSection);
            default:
                // Any state without a case here, such as a value cast from an out-of-range number,
                // throws instead of returning a view model.
                throw new InvalidOperationException($"Incorrect step number for Account Wizard {wizardStep}");
        }
    }
}
