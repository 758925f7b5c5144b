/*
 * Runs the account wizard's owners step. It loads the account, and validation runs an OFAC check
 * on the account's owners before it asks the account service to validate the owners. Owners
 * without OFAC records are screened, the combined results are pushed into the shared
 * OFACResultsViewModel, and validation fails so the user can review them. The results view model
 * receives this class's delete and override handlers, which call the owner and OFAC services.
 * LoadAsync must run first, because ValidateAsync and ShowOFACResults read Account.Id.
 */
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Queries;
using System.Linq;
using static LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels.OFACResultsViewModel;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels
{
    public class OwnersViewModel : IAccountWizardStepViewModel
    {
        private readonly AccountService _accountService;
        private readonly OFACService _ofacService;
        private readonly OwnerService _ownerService;
        private OFACResultsViewModel _ofacResultsViewModel;

        public OwnersViewModel(
            AccountService accountService,
            OFACService ofacService, 
            OwnerService ownerService,
            OFACResultsViewModel ofacResultsViewModel)
        {
            _accountService = accountService;
            _ofacService = ofacService;
            _ownerService = ownerService;
            _ofacResultsViewModel = ofacResultsViewModel;
        }

        public Action OnOFACResultsUpdated { get; set; }
        public AccountOutDto Account { get; set; }
        public OFACResultsViewModel OFACResultsViewModel
        {
            get => _ofacResultsViewModel;
            private set => _ofacResultsViewModel = value;
        }
        
        public async Task LoadAsync(int? accountId = default)
        {
            // A missing id throws instead of loading, because this step cannot work without an
            // account.
            if (accountId == null)
                throw new Exception($"The {nameof(accountId)} should not be null");

            Account = await _accountService.GetAsync((int)accountId);
        }

        public async Task<bool> ValidateAsync()
        {
            var accountId = Account.Id;

            var result = await ValidateOfacAsync(accountId);

            // Owner validation is skipped when the OFAC check fails, so the OFAC results are dealt
            // with first.
            if (result)
                result = await ValidateOwnersAsync(accountId);

            return result;
        }

        public async Task ShowOFACResults(int ownerId)
        {
            var response = await _ofacService.LoadOwnersInfoAsync(Account.Id, [ownerId]);

            // Points the shared results view model's callbacks at this step before it shows one
            // owner's results.
            _ofacResultsViewModel.OnOFACResultsUpdated = OnOFACResultsUpdated;
            _ofacResultsViewModel.OnOFACDeleteAsync = OnOFACDeleteAsync;
            _ofacResultsViewModel.OnOverrideAsync = OnOverrideAsync;
            _ofacResultsViewModel.SetItems(response, ResultsType.Owners);
            _ofacResultsViewModel.OnVisibleChanged(true);
        }

        private async Task<bool> ValidateOwnersAsync(int accountId)
        {
            return await _accountService.ValidateOwners(accountId);
        }

        private async Task<bool> ValidateOfacAsync(int accountId)
        {
            // OFAC validation for the account's owners

            var ownerResponse = await _ownerService.SearchAsync(new SearchRequest(0, 0, null, [new("AccountId", "eq", accountId)]));

            // An account with no owners has nothing to screen, so the check passes.
            if (ownerResponse == null || !ownerResponse.Items.Any())
                return true;

            // Get info from OFAC Service
            var ownersPairs = ownerResponse.Items.Select(x => (x.OwnerPartyId, x.Id)).ToArray();
            var ofacInfoList = await _ofacService.LoadOwnersInfoAsync(accountId, ownersPairs.Select(x => x.Id).ToArray());

            // Keeps the owners whose Id matches no loaded OFAC record's OwnerId. For example,
            // owners 4 and 5 with a record only for 4 leave owner 5.
            var ownersNotExistsInOFAC = ownersPairs.Where(item => !ofacInfoList.Select(x => x.OwnerId)
                                                            .Contains(item.Id))
                                                            .ToArray();

            // Every owner already has an OFAC record, so the check passes without showing results.
            if (ownersNotExistsInOFAC.Length == 0)
                return true;

            // Screens the remaining owners, then loads their new records and appends them so the
            // results list covers every owner.
            await _ofacService.ValidateOwnersAsync(accountId, ownersNotExistsInOFAC);

            var list = await _ofacService.LoadOwnersInfoAsync(accountId, ownersNotExistsInOFAC.Select(x => x.Id).ToArray());
            ofacInfoList.AddRange(list);

            _ofacResultsViewModel.OnOFACResultsUpdated = OnOFACResultsUpdated;
            _ofacResultsViewModel.OnOFACDeleteAsync = OnOFACDeleteAsync;
            _ofacResultsViewModel.OnOverrideAsync = OnOverrideAsync;
            _ofacResultsViewModel.SetItems(ofacInfoList, ResultsType.Owners);
            _ofacResultsViewModel.IsVisible = true;
            OnOFACResultsUpdated?.Invoke();

            // Returns false whenever new screening happened, so validation fails while the results
            // are open for review.
            return false;
        }

        private async Task OnOFACDeleteAsync(int accountId, int[] itemsToDelete)
        {
            // Owners are deleted one at a time, and each delete is awaited before the next starts.
            foreach (var item in itemsToDelete)
            {
                await _ownerService.DeleteAsync(item);
            }
        }

        private async Task OnOverrideAsync(int accountId, Dictionary<int, string> overrides)
        {
            // Passes the override entries, keyed by integer id, to the OFAC service for this
            // account.
            await _ofacService.OverrideOwnersAsync(accountId, overrides);
        }
    }
}
