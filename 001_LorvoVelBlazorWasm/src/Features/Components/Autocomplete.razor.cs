/*
 * A Telerik autocomplete component that looks up entities of the RouteEntity type through
 * AutocompleteService and keeps an integer id and its display text bound two-way with the parent.
 * ReadSuggestions answers read requests by sending the typed text with every filter parameter and
 * caching the results. OnChanged matches the chosen text against that cache to resolve an id,
 * raises the change callbacks and notifies any cascaded EditContext. When the parent sets
 * SelectedId to a new value, a pending flag makes OnParametersSetAsync call PopulateValue, which
 * fetches the display text for that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using LorvoVel.BlazorWasm.Api;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components
{
    /*
     * Generic Name Autocomplete using the server side
     *
     * RouteEntity
     *      The entity that is passed into the autosearch
     */
    public partial class Autocomplete : ComponentBase
    {
        /*
         * Parameters to be used on the outside
         * <Autocomplete RouteEntity="farm-company" />
         */

        [Parameter] public string RouteEntity { get; set; }


        /// <summary>
        /// Sent only with the suggestion search in ReadSuggestions; PopulateValue's lookup by id
        /// ignores it.
        /// </summary>
        [Parameter] public bool WithValidOwners { get; set; }

        [Inject] private AutocompleteService AutocompleteService { get; set; }

        [Parameter] public string Value { get; set; }

        // This must be declared == to Value to be in the bind chain.
        [Parameter] public EventCallback<string> ValueChanged { get; set; }

        [Parameter] public EventCallback<AutocompleteItemDto> SelectedItemChanged { get; set; }


        [CascadingParameter] public EditContext CascadedEditContext { get; set; }


        /// <summary>
        /// Zero means nothing is selected; SelectedId and SelectedIdNullable both read and write
        /// this field.
        /// </summary>
        private int _selectedId;

        /// <summary>
        /// Set only when SelectedId receives a different value, and consumed once by
        /// OnParametersSetAsync.
        /// </summary>
        private bool _populatePending;

        [Parameter]
        public int SelectedId
        {
            get => _selectedId;
            set
            {
                // Rebinding the same id does not schedule another lookup of its display text.
                if (_selectedId == value)
                {
                    return;
                }

                _selectedId = value;
                _populatePending = true;
            }
        }

        [Parameter]
        public int? SelectedIdNullable
        {
            // Maps 0 to null and back, so 5 reads as 5, 0 reads as null, and setting null stores
            // 0.
            get => _selectedId == 0 ? (int?) null : SelectedId;
            set => SelectedId = value ?? 0;
        }

        private int? _departmentId;

        [Parameter]
        public int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (_departmentId == value)
                {
                    return;
                }

                _departmentId = value;
                // Raised on every real change, including one pushed in by the parent, and the
                // returned task is not awaited.
                DepartmentIdChanged.InvokeAsync(value);
            }
        }

        [Parameter]
        public EventCallback<int?> DepartmentIdChanged { get; set; }

        [Parameter]
        public int? SecurityId { get; set; }


        [Parameter]
        public int? OfficerId { get; set; }

        [Parameter]
        public EventCallback<int?> OfficerIdChanged { get; set; }

        [Parameter]
        public int? FarmId { get; set; }

        [Parameter]
        public int? AccountId { get; set; }
        
        [Parameter]
        public GlAccountFilters? GlAccountFilter { get; set; }
        
        
        [Parameter]
        public int? EditingFarmOperatorId { get; set; }

        [Parameter]
        public int? EditingOwnerId { get; set; }

        [Parameter]
        public int? EditingInterestedPartyId { get; set; }


        [Parameter]
        public bool? Projected { get; set; }

        [Parameter]
        public bool? IgnoreStatus { get; set; }


        [Parameter]
        public bool? Inventory { get; set; }

        [Parameter]
        public bool? Income { get; set; }

        [Parameter]
        public int? SecurityType { get; set; }

        [Parameter]
        public bool? IsActive { get; set; }

        [Parameter]
        public bool? OnlyOpenFarms { get; set; }
        
        [Parameter]
        public bool? WithTaxableAcreage { get; set; }

        private int? _accountTypeId;

        [Parameter]
        public int? AccountTypeId
        {
            get => _accountTypeId;
            set
            {
                if (_accountTypeId == value)
                {
                    return;
                }

                _accountTypeId = value;
                // Same pattern as DepartmentId: a real change raises AccountTypeIdChanged without
                // awaiting it.
                AccountTypeIdChanged.InvokeAsync(value);
            }
            
        }

        [Parameter]
        public int? UserId { get; set; }

        [Parameter]
        public EventCallback<int?> AccountTypeIdChanged { get; set; }

        // When the user selects an item with a mouse
        [Parameter]
        public EventCallback<int> SelectedIdChanged { get; set; }

        // When the user selects an item with a mouse
        [Parameter]
        public EventCallback<int?> SelectedIdNullableChanged { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public RenderFragment<AutocompleteItemDto> ItemTemplate { get; set; }

        [Parameter]
        public bool AutopopulateValue { get; set; } = true;

        [Parameter]
        public string Placeholder { get; set; } = "Search...";

        [Parameter]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// The display text last set by PopulateValue or OnChanged; OnChanged compares the chosen
        /// text against it.
        /// </summary>
        private string _lastValue;


        /*
         * User Gestures
         */

        public async Task OnChanged(object choice)
        {
            // Also runs when no id is held, so choosing text equal to _lastValue can still resolve
            // an id.
            if (choice?.ToString() != _lastValue || _selectedId == 0)
            {
                // Matching is an exact DisplayValue comparison against the most recent
                // suggestions; a null choice compares as an empty string, and with no cached list
                // or no match the item is null.
                AutocompleteItemDto selectedItem = _lastSearchResultList?.FirstOrDefault(i => i.DisplayValue == (choice?.ToString() ?? string.Empty));
                // Writes the field directly, not the property, so a user's choice never sets
                // _populatePending.
                _selectedId = selectedItem?.Id ?? 0;
                // On a match Value stays and _lastValue takes it; with no match both become null.
                // For example, choosing text absent from the suggestions sends 0, null, null and
                // null to the four callbacks below.
                Value = _lastValue = selectedItem?.Id == null ? null : Value;
                await SelectedIdChanged.InvokeAsync(_selectedId);
                await SelectedIdNullableChanged.InvokeAsync(_selectedId != 0 ? _selectedId : null);
                await ValueChanged.InvokeAsync(Value);
                await SelectedItemChanged.InvokeAsync(selectedItem);

                // Runs only inside an EditContext; after initialization Id is always set.
                if (CascadedEditContext != null && !string.IsNullOrEmpty(Id))
                {
                    // A dotted Id cannot be used as a single field name, so the whole form is
                    // validated instead.
                    if (Id.Contains('.'))
                    {
                        CascadedEditContext.Validate();
                    }
                    else
                    {
                        CascadedEditContext.NotifyFieldChanged(CascadedEditContext.Field(Id));
                    }
                }
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Gives the component a unique identifier when the parent supplies none.
            Id ??= "fid_" + Guid.NewGuid();

            // With AutopopulateValue false, the initial Value is kept as passed and no lookup
            // runs.
            if (AutopopulateValue)
            {
                await PopulateValue();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            if (_populatePending)
            {
                // The flag is cleared before awaiting so that the same id is not fetched twice.
                _populatePending = false;
                await PopulateValue();
            }
        }

        public async Task PopulateValue()
        {
            // Lookup by id uses an empty query and passes only SecurityId and Projected as
            // filters; an id of 0 or below clears the text instead.
            if (_selectedId > 0)
            {
                var result = (await AutocompleteService.Search(RouteEntity, string.Empty, _selectedId, SecurityId, null, null, null, null, null, null,
                    Projected, null, null, null, null, null, null, null, null, null, null, null))
                    .Items.FirstOrDefault();

                // If the id finds nothing, Value and _lastValue keep their previous text.
                if (result != null)
                {
                    Value = _lastValue = result.DisplayValue;
                    await ValueChanged.InvokeAsync(Value);
                }
            }
            else
            {
                Value = "";
                await ValueChanged.InvokeAsync(Value);
            }

            // Requests a render so the fetched or cleared text shows, even when this is called
            // from outside the lifecycle methods.
            StateHasChanged();
        }

        /// <summary>
        /// Null until the first search that has a filter value; later searches replace it.
        /// </summary>
        private List<AutocompleteItemDto> _lastSearchResultList;

        private async Task ReadSuggestions(AutoCompleteReadEventArgs args)
        {
            // Only the first filter's value is used as the query; a request with no filters leaves
            // args.Data untouched.
            if (args.Request.Filters.Count > 0)
            {
                // Not encoded here: AutocompleteService.Search encodes the input for the URL.
                string query = (args.Request.Filters[0] as Telerik.DataSource.FilterDescriptor).Value?.ToString();
                if (query != null)
                {
                    ListResultDto<AutocompleteItemDto> response = await AutocompleteService.Search(RouteEntity, query, null,
                        SecurityId, OfficerId, FarmId, EditingFarmOperatorId, AccountId, EditingOwnerId,
                        EditingInterestedPartyId, Projected, DepartmentId, IgnoreStatus, AccountTypeId, Inventory,
                        Income, SecurityType, WithValidOwners, IsActive, OnlyOpenFarms, GlAccountFilter, WithTaxableAcreage);

                    args.Data = response.Items;
                    _lastSearchResultList = response.Items.ToList();
                }
                else
                {
                    // A null filter value returns no suggestions and leaves _lastSearchResultList
                    // unchanged.
                    args.Data = new List<AutocompleteItemDto>();
                }
            }
        }
    }
}
