/*
 * Turns the three row callbacks supplied by the parent into the View, Edit and Remove entries of
 * each row's context menu, and on initialization loads the lists that the column filters bind to.
 * Users fetched with the argument "Manager" fill OfficersFilterList, and a single lookup call
 * supplies both the account statuses for the status dropdown filter and the states for the
 * checkbox filter.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using FilterCompositionLogicalOperator = Telerik.DataSource.FilterCompositionLogicalOperator;

namespace LorvoVel.BlazorWasm.Features.Farms.Components
{
    public partial class FarmsGridColumns
    {
        [Parameter, EditorRequired]
        public Action<object> OnItemEdit { get; set; }
        [Parameter, EditorRequired]
        public Action<object> OnItemView { get; set; }
        [Parameter, EditorRequired]
        public Action<object> OnItemDeleteAsync { get; set; }

        /// <summary>
        /// Built in OnInitializedAsync rather than here, because the callback parameters are not
        /// yet assigned when field initializers run.
        /// </summary>
        protected List<ContextMenuItem> ContextMenuActions { get; set; } = new();

        /// <summary>
        /// Starts as an empty list so the status filter has non-null data before the lookups
        /// return.
        /// </summary>
        public IEnumerable<LookupDto> Statuses { get; set; } = new List<LookupDto>();

        public List<OfficerFilterListItem> OfficersFilterList { get; set; }
        public class OfficerFilterListItem
        {
            public OfficerFilterListItem(UserOutDto officer)
            {
                Officer = officer;
            }

            public UserOutDto Officer { get; }
        }
        public List<StatesFilterListItem> StatesFilterList { get; set; }
        /// <summary>
        /// Wraps each state so the checkbox filter can reach its name through the path State.Name,
        /// the Field that filter declares.
        /// </summary>
        public class StatesFilterListItem
        {
            public StatesFilterListItem(LookupDto state)
            {
                State = state;
            }
            public LookupDto State { get; }
        }

        [Inject] private UsersService UsersService { get; set; }
        [Inject] private LookupService LookupService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Each entry captures the callback values held at this moment, so later changes to the
            // parameters do not reach the menu.
            ContextMenuActions = new()
            {
                new ContextMenuItem{Text = "View", Action = OnItemView },
                new ContextMenuItem{Text = "Edit", Action = OnItemEdit },
                new ContextMenuItem{Text = "Remove", Action = OnItemDeleteAsync },
            };

            var officers = await UsersService.GetUsersAsync("Manager");
            OfficersFilterList = officers.Select(x => new OfficerFilterListItem(x)).ToList();

            var model = await LookupService.GetLookupsAsync();
            // Statuses are taken from the account statuses in the lookup result.
            Statuses = model.AccountStatuses;
            StatesFilterList = model.States.Select(x => new StatesFilterListItem(x)).ToList();
        }
    }
}
