/*
 * Code-behind for the party profile page; it loads one party by the route's PartyId and keeps the
 * header, role grids and edit window in sync with that party. OnInitializedAsync first builds the
 * owner and interested-party filters from PartyId, then loads the view model, and then wires the
 * interested-parties read handler. The role grids fetch their rows through read handlers, and each
 * handler limits its search to this party. The edit window is opened by building a fresh edit
 * model from the loaded Dto. After a successful save, the view model is reloaded before the window
 * closes.
 */
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Parties.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.BlazorWasm.Pages.Parties;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Grids;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Parties
{
    [Authorize(Policy = "CydeNexUser")]
    [Route("/party/{partyId:int}")]
    public partial class PartyProfile
    {
        /// <summary>
        /// Filled once in OnInitializedAsync with an OwnerPartyId match on PartyId, and passed to
        /// the owners grid as its AdditionalFilters.
        /// </summary>
        private List<QueryFilter> _ownersAdditionalFilters = new();
        /// <summary>
        /// Holds a NamedPartyId match on PartyId, which the interested-parties read handler merges
        /// into every search request.
        /// </summary>
        private List<QueryFilter> _interestedPartiesAdditionalFilters = new();
        private OwnersGrid _ownersGrid = default!;
        private LorvoVel.BlazorWasm.Features.Components.Grids.FarmOperatorsGrid _farmOperatorsGrid = default!;
        private InterestedPartiesGrid _interestedPartiesGrid = default!;
        public PartyCreateOrEditViewModel Party { get; set; } = default!;

        [CascadingParameter] public ErrorHandler ErrorHandler { get; set; } = default!;
        private bool ShowNoAssignedRolesBlock { get; set; } = false;
        private bool _showEditPartyModal = false;

        [Inject] private NavigationManager NavigationManager { get; set; }= default!;
        [Inject] private PartyCreateOrEditViewModelFactory PartyCreateOrEditViewModelFactory { get; set; } = default!;
        [Inject] private FarmOperatorService FarmOperatorService { get; set; } = default!;
        [Parameter]public int PartyId { get; set; }

        [Inject] private PartyProfileViewModel ViewModel { get; set; }= default!;
        [Inject] private InterestedPartyService InterestedPartyService { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            _ownersAdditionalFilters.Add(new QueryFilter("OwnerPartyId", "eq", PartyId));
            _interestedPartiesAdditionalFilters.Add(new QueryFilter("NamedPartyId", "eq", PartyId));

            await initilizePartyViewModel();

            InterestedPartiesReadItems = OnInterestedPartiesReadItems;
        }

        /// <summary>
        /// Also run after a save, so the "no roles" block is worked out again from freshly loaded
        /// data.
        /// </summary>
        protected async Task initilizePartyViewModel()
        {
            await ViewModel.InitializeAsync(PartyId);
            // A null id list counts as empty because ?.Any() != true is true for null. For
            // example, no vendors, OwnersIds null and the other two lists empty gives true.
            ShowNoAssignedRolesBlock = ViewModel.Vendors?.Any() != true
                                       && ViewModel.Dto?.OwnersIds?.Any() != true
                                       && ViewModel.Dto?.InterestedPartiesIds?.Any() != true
                                       && ViewModel.Dto?.FarmOperatorsIds?.Any() != true;
        }

        private async Task OnInterestedPartiesReadItems(GridReadEventArgs args)
        {
            // A default ascending sort on account short name is added only when the request
            // carries no sort of its own.
            if (!args.Request.Sorts.Any())
                args.Request.Sorts.Add(new Telerik.DataSource.SortDescriptor
                {
                    Member = "Account.ShortName",
                    SortDirection = Telerik.DataSource.ListSortDirection.Ascending
                });

            SearchRequest searchRequest = args.Request.ToSearchRequest(_interestedPartiesAdditionalFilters);
            var result = await InterestedPartyService.SearchAsync(searchRequest);

            // The list is materialised here, while the operators handler below passes a lazy
            // Select instead.
            args.Data = result.Items.Select(dto=>new InterestedPartyGridItemViewModel(dto)).ToList();
            args.Total = result.TotalItemCount;

            StateHasChanged();
        }

        private async Task OnOperatorsReadItems(GridReadEventArgs args)
        {
            if (!args.Request.Sorts.Any())
                args.Request.Sorts.Add(new Telerik.DataSource.SortDescriptor
                {
                    Member = "Farm.ShortName",
                    SortDirection = Telerik.DataSource.ListSortDirection.Ascending
                });

            // The operators filter is built fresh on every read and matches on Party.Id, not on a
            // stored filter list.
            SearchRequest searchRequest = args.Request.ToSearchRequest(new List<QueryFilter> { new("Party.Id", "eq", PartyId) });
            var result = await FarmOperatorService.SearchAsync(searchRequest);

            args.Data = result.Items.Select(dto => new FarmOperatorItemViewModel(dto));
            args.Total = result.TotalItemCount;

            StateHasChanged();
        }

        /// <summary>
        /// This is the only place that sets _showEditPartyModal. It also serves as the window's
        /// VisibleChanged callback, so the Close action lands here as well.
        /// </summary>
        private void OnEditPartyModalVisibleChanged(bool isVisible)
        {
            _showEditPartyModal = isVisible;
            StateHasChanged();
        }

        private async void OnItemEditAsync()
        {
            // The edit model is built from the currently loaded Dto before the window is shown.
            Party = await PartyCreateOrEditViewModelFactory.CreatePartyEditViewModelAsync(ViewModel.Dto, ErrorHandler);
            OnEditPartyModalVisibleChanged(true);
        }

        private void OnEditPartyCancel()
        {
            OnEditPartyModalVisibleChanged(false);
        }

        private async void onEditPartySuccess()
        {
            // The reload comes first, so the header and role grids show the saved data when the
            // window closes.
            await initilizePartyViewModel();
            OnEditPartyModalVisibleChanged(false);
        }

        #region InterestedPartiesGrid partial

        /// <summary>
        /// Assigned in OnInitializedAsync only after the view model has loaded.
        /// </summary>
        public Func<GridReadEventArgs, Task> InterestedPartiesReadItems { get; set; } = default!;

        #endregion
    }
}
