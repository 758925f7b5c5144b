/*
 * Builds the interested-parties view model from five injected services, each null-checked at
 * construction. CreateAsync awaits a lookup load first and then passes the LookupService instance
 * itself on, not the loaded result.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.BlazorWasm.Utilities;

namespace LorvoVel.BlazorWasm.Factories;

public class InterestedPartiesViewModelFactory
{
    private readonly InterestedPartyService _interestedPartyService;
    private readonly LookupService _lookupService;
    private readonly NamedPartyService _namedPartyService;
    private readonly AccountService _accountService;
    private readonly OwnerService _ownerService;

    public InterestedPartiesViewModelFactory(AccountService accountService, LookupService lookupService, InterestedPartyService interestedPartyService, NamedPartyService namedPartyService, OwnerService ownerService)
    {
        _interestedPartyService = interestedPartyService ?? throw new ArgumentNullException(nameof(interestedPartyService));
        _lookupService = lookupService ?? throw new ArgumentNullException(nameof(lookupService));
        _namedPartyService = namedPartyService ?? throw new ArgumentNullException(nameof(namedPartyService));
        _accountService = accountService ?? throw new ArgumentNullException(nameof(accountService));
        _ownerService = ownerService ?? throw new ArgumentNullException(nameof(ownerService));
    }

    public async Task<InterestedPartiesViewModel> CreateAsync()
    {
        // The result is discarded; awaiting it means the lookup request has finished before the
        // view model is constructed.
        await _lookupService.GetLookupsAsync();

        // Argument order differs from this factory's constructor: account, interested party, named
        // party, lookup, then owner service.
        return new InterestedPartiesViewModel(_accountService, _interestedPartyService, _namedPartyService, _lookupService, _ownerService);
    }
}
