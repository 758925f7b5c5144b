/*
 * Holds the state behind a screen for reviewing OFAC screening results. SetItems wraps the result
 * DTOs in item view models and records which kind of party they describe. NextEnabled and Next
 * require every Override choice to carry a message. Next then collects Remove and Override
 * choices, keyed by the id field for that party kind, and shows the confirmation dialog. On
 * confirm, it runs the registered delete and override callbacks, advances and hides the view.
 * SetItems must run before NextEnabled or Next, because Items is null until then.
 */
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using LorvoVel.Shared.Dtos.OwnerDtos;

namespace LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels
{
    public class OFACResultsViewModel
    {
        private readonly LorvoVel.BlazorWasm.Services.OFACService _ofacService;
        private readonly ErrorHandler _errorHandler;
        /// <summary>
        /// Set only by SetItems; picks which id field ItemsToDelete and ItemsToOverride read from
        /// each row.
        /// </summary>
        private ResultsType _resultsType;

        public List<PartyUsageItem> PartyUsages { get; private set; } = new();

        public OFACResultsViewModel(LorvoVel.BlazorWasm.Services.OFACService ofacService,
            IErrorHandlerAccessor errorHandlerAccessor)
        {
            _ofacService = ofacService;
            _errorHandler = errorHandlerAccessor.ErrorHandler;
            // Both actions are offered by default; the SetItems overload that takes party usages
            // drops Remove.
            ResultActions = new List<string>
            {
                ResultAction.Remove,
                ResultAction.Override
            };
        }

        public Action? StateHasChangedAction { get; set; }
        public Action? OnOFACResultsUpdated { get; set; }
        public Func<int, int[], Task>? OnOFACDeleteAsync { get; set; }
        public Func<int, Dictionary<int, string>, Task>? OnOverrideAsync { get; set; }
        public Func<Dictionary<int, string>, Task>? OnOverrideNamedPartyAsync { get; set; }
        public Func<Task>? OnNext { get; set; }
        public IOFACConfirmationDialog? ConfirmationDialog { get; set; }
        public bool IsVisible { get; set; }
        public List<OFACResultsItemViewModel> Items { get; set; } = null!;
        public List<string> ResultActions { get; set; }

        public class ResultAction
        {
            public static string Remove = "Remove";

            public static string Override = "Override";
        }

        public class PartyUsageItem
        {
            public PartyUsageItem(AccountOutDto account, OwnerOutDto owner, FarmOperatorOutDto[] farmOperators)
            {
                Account = account;
                Owner = owner;
                FarmOperators = farmOperators;
            }

            public AccountOutDto Account { get; set; }
            public OwnerOutDto Owner { get; set; }
            public FarmOperatorOutDto[] FarmOperators { get; set; }
        }

        /// <summary>
        /// Only rows with IsError are checked; since &amp;&amp; binds tighter than ||, each must be
        /// Remove, or Override with a non-blank message. With no error rows, All is true and Next
        /// is enabled.
        /// </summary>
        public bool NextEnabled =>
            Items.Where(x => x.OFACInfo.IsError).All(x =>
                x.SelectedAction == ResultAction.Remove ||
                x.SelectedAction == ResultAction.Override && !string.IsNullOrWhiteSpace(x.OverrideMessage));

        public enum ResultsType
        {
            NamedParty = 1,
            Owners = 2,
            FarmOperators = 3
        }

        public void SetItems(List<OFACAccountInfoOutDto> items, ResultsType resultsType)
        {
            _resultsType = resultsType;
            // Rows already overridden start with Override selected and keep their message, with
            // null becoming empty. Sorting on bools puts errors first (descending) and then
            // non-overridden rows before overridden ones (ascending), with ties broken by named
            // party name.
            Items = items
                .Select(x => new OFACResultsItemViewModel
                {
                    OFACInfo = x,
                    SelectedAction = x.IsOverridden ? ResultAction.Override : "",
                    OverrideMessage = x.OverrideMessage ?? ""
                })
                .OrderByDescending(x => x.OFACInfo.IsError)
                .ThenBy(x => x.OFACInfo.IsOverridden)
                .ThenBy(x => x.OFACInfo.NamedPartyName)
                .ToList();
        }

        public void SetItems(List<OFACAccountInfoOutDto> items, ResultsType resultsType, List<PartyUsageItem> partyUsages)
        {
            SetItems(items, resultsType);
            PartyUsages = partyUsages;
            // List.Remove drops the first match only, so a repeat call changes nothing. The change
            // lasts for this instance.
            ResultActions.Remove(ResultAction.Remove);
        }

        public void OnVisibleChanged(bool isVisible)
        {
            IsVisible = isVisible;
            // Lets the owning component re-render after the flag changes.
            StateHasChangedAction?.Invoke();
        }

        public async Task Next()
        {
            // Unlike NextEnabled, this checks every row, not only error rows.
            if (Items.Any(i => i.SelectedAction == ResultAction.Override && string.IsNullOrWhiteSpace(i.OverrideMessage)))
            {
                _errorHandler.ShowErrorMessage("Override description must be populated for all overriden items");
                return;
            }
            int[] itemsToDelete = ItemsToDelete();
            Dictionary<int, string> itemsToOverride = ItemsToOverride();
            if (itemsToOverride.Any() || itemsToDelete.Any())
            {
                // The work is only queued here and runs when the dialog invokes the confirm
                // callback.
                ConfirmationDialog?
                    .Show(Items, async () =>
                    {
                        // Reaching this point means at least one row was selected, so Items is not
                        // empty and First succeeds; a null account id becomes 0.
                        var accountId = Items.First().OFACInfo.AccountId ?? 0;
                        // Order matters: deletes run first, then the account-level override, then
                        // the named-party override, which receives the same dictionary.
                        if (itemsToDelete.Any() && OnOFACDeleteAsync != null) await OnOFACDeleteAsync(accountId, itemsToDelete);
                        if (itemsToOverride.Any() && OnOverrideAsync != null) await OnOverrideAsync(accountId, itemsToOverride);
                        if (itemsToOverride.Any() && OnOverrideNamedPartyAsync != null) await OnOverrideNamedPartyAsync(itemsToOverride);
                        OnOFACResultsUpdated?.Invoke();
                        if (OnNext != null) await OnNext();
                        OnVisibleChanged(false);
                    });
            }
            else
            {
                if (OnNext != null) await OnNext();
                OnVisibleChanged(false);
            }
        }

        /// <summary>
        /// For named parties, DistinctBy keeps the first row per NamedPartyId before filtering, so
        /// ToDictionary gets no duplicate keys. For example, if rows for id 5 are (none) then
        /// (Override), the first row is kept and the result is empty. Owner and farm operator ids
        /// must be unique here, since ToDictionary throws on duplicates.
        /// </summary>
        Dictionary<int, string> ItemsToOverride() => _resultsType switch
        {
            ResultsType.NamedParty => Items
                .DistinctBy(x => x.OFACInfo.NamedPartyId)
                .ToList()
                .Where(x => x.SelectedAction == ResultAction.Override)
                .ToDictionary(x => x.OFACInfo.NamedPartyId, x => x.OverrideMessage),
            ResultsType.Owners => Items
                .Where(x => x.SelectedAction == ResultAction.Override)
                .ToDictionary(x => x.OFACInfo.OwnerId!.Value, x => x.OverrideMessage),
            ResultsType.FarmOperators => Items
                .Where(x => x.SelectedAction == ResultAction.Override)
                .ToDictionary(x => x.OFACInfo.FarmOperatorId!.Value, x => x.OverrideMessage),
            _ => new Dictionary<int, string>()
        };

        /// <summary>
        /// Ids are not deduplicated here. For Owners or FarmOperators, the matching nullable id
        /// must be set on each Remove row, or Value throws.
        /// </summary>
        int[] ItemsToDelete() => _resultsType switch
        {
            ResultsType.NamedParty => Items
                .Where(x => x.SelectedAction == ResultAction.Remove)
                .Select(x => x.OFACInfo.NamedPartyId)
                .ToArray(),
            ResultsType.Owners => Items
                .Where(x => x.SelectedAction == ResultAction.Remove)
                .Select(x => x.OFACInfo.OwnerId!.Value)
                .ToArray(),
            ResultsType.FarmOperators => Items
                .Where(x => x.SelectedAction == ResultAction.Remove)
                .Select(x => x.OFACInfo.FarmOperatorId!.Value)
                .ToArray(),
            _ => Array.Empty<int>()
        };
    }
}
