/*
 * Renders the column set of a Telerik grid whose rows are CheckRegisterItemViewModel instances:
 * one column each for date written, issuer, account type, check number, amount, payee, status and
 * date cleared, plus an unbound action column with a per-row context menu. OnInitializedAsync
 * loads the data the columns depend on: the print permission flag, the current processing date,
 * the yes/no items for the account type filter and the status list for the status filter.
 * GetContextMenuActions reads that state each time an action cell renders, so the menu for a row
 * depends both on its status id and on what initialization has loaded so far. The menu actions
 * only forward to the callbacks the parent supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Checks.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.Filters;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.CheckDtos;
using LorvoVel.Shared.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using ContextMenuComponent = LorvoVel.BlazorWasm.Shared.Components.ContextMenu.ContextMenu;

namespace LorvoVel.BlazorWasm.Features.Checks.Components
{
    /// <summary>
    /// Emits only GridColumn components, so it is meant to be placed inside a grid's column
    /// collection; each cell template hard-casts the row object to CheckRegisterItemViewModel.
    /// </summary>
    public class CheckRegisterGridColumns : ComponentBase
    {
        [Inject] private ProcessingDateService ProcessingDateService { get; set; }
        [Inject] public UsersService UsersService { get; set; }
        [Inject] private LookupService LookupService { get; set; }

        /// <summary>
        /// The four callbacks back the context menu items built in GetContextMenuActions; each
        /// takes an object argument.
        /// </summary>
        [Parameter, EditorRequired] public Action<object> OnClear { get; set; } = default!;
        [Parameter, EditorRequired] public Action<object> OnStopPay { get; set; } = default!;
        [Parameter, EditorRequired] public Action<object> OnRemoveClearedStatusAndDate { get; set; } = default!;
        [Parameter, EditorRequired] public Func<object, Task> OnReprint { get; set; } = default!;

        /// <summary>
        /// Public and settable, but OnInitializedAsync overwrites it with the result of
        /// CheckPermissions; until then it is false, so Reprint renders disabled.
        /// </summary>
        public bool HavePrintCheckPermission { get; set; } = default!;
        public IEnumerable<BoolAsRealEstateAggDDA> BoolAsRealEstateAggDDAs { get; set; } = new List<BoolAsRealEstateAggDDA>();
        protected List<ContextMenuItem>? ContextMenuActions { get; set; }
        /// <summary>
        /// Null until OnInitializedAsync has loaded the lookups; the status column's filter menu
        /// passes it as its data.
        /// </summary>
        public List<CheckStatusFilterItem> Statuses { get; set; } = default!;
        /// <summary>
        /// Stays at DateTime.MinValue until initialization sets it, and no written date is earlier
        /// than that, so Stop Pay is never offered before the processing date arrives.
        /// </summary>
        private DateTime _processingDate;

        /// <summary>
        /// Each column is opened, given attributes and closed before the next one starts. The
        /// integer sequence numbers must stay fixed and increasing within each builder so the
        /// render diff can match frames between renders. The "\n" markup between columns only adds
        /// whitespace.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", "PostWritten");
            builder.AddAttribute(2, "Width", "150px");
            builder.AddAttribute(3, "Title", "Date Written");
            // The filter menu template replaces the grid's default filter UI for this column with
            // a date range picker bound to the column's composite descriptor.
            builder.AddAttribute(4, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                filterBuilder.OpenComponent<FmDateRangeFilter>(5);
                filterBuilder.AddAttribute(6, "FilterDescriptor", context.FilterDescriptor);
                // Writing the edited descriptor back into context.FilterDescriptor is how the grid
                // sees the new range when the filter is applied.
                filterBuilder.AddAttribute(7, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
                filterBuilder.AddAttribute(8, "Context", context);
                filterBuilder.AddAttribute(9, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(10, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(11, "span");
                // Uses the "as" cast with a null-forgiving operator, so a row of another type
                // fails here when the dot is dereferenced. A null date renders no text. In a
                // custom format, "/" prints the current culture's date separator.
                cellBuilder.AddContent(12, (context as CheckRegisterItemViewModel)!.Dto.PostWritten?.ToString("MM/dd/yyyy"));
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\n");

            builder.OpenComponent<GridColumn>(14);
            builder.AddAttribute(15, "Field", "IssuedBy");
            builder.AddAttribute(16, "Width", "150px");
            builder.AddAttribute(17, "Title", "Issued By");
            builder.AddAttribute(18, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                filterBuilder.OpenComponent<FmNumericRangeFilter>(19);
                // An empty format, zero decimals and a minimum of 0 make the range inputs accept
                // only whole, non-negative numbers.
                filterBuilder.AddAttribute(20, "Format", "");
                filterBuilder.AddAttribute(21, "Decimals", 0);
                filterBuilder.AddAttribute(22, "Min", 0m);
                filterBuilder.AddAttribute(23, "FilterDescriptor", context.FilterDescriptor);
                filterBuilder.AddAttribute(24, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
                filterBuilder.AddAttribute(25, "Context", context);
                filterBuilder.AddAttribute(26, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(27, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(28, "span");
                // The cell shows the view model's IssuedBy value, while filtering and sorting act
                // on the "IssuedBy" field named above.
                cellBuilder.AddContent(29, ((CheckRegisterItemViewModel)context).IssuedBy);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(30, "\n");

            builder.OpenComponent<GridColumn>(31);
            builder.AddAttribute(32, "Field", "RealEstate");
            builder.AddAttribute(33, "Width", "160px");
            builder.AddAttribute(34, "Title", "Account Type");
            // The boolean filter binds to the RealEstate field, while the cell shows the view
            // model's FmBankAccount text.
            builder.AddAttribute(35, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                // The descriptor reaches FmBooleanDropDownListFilter through a cascading value
                // named "FilterDescriptor", not as an attribute, and no change callback is wired
                // back into context here.
                filterBuilder.OpenComponent<CascadingValue<CompositeFilterDescriptor>>(36);
                filterBuilder.AddAttribute(37, "Value", context.FilterDescriptor);
                filterBuilder.AddAttribute(38, "Name", "FilterDescriptor");
                filterBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(valueBuilder =>
                {
                    valueBuilder.OpenComponent<FmBooleanDropDownListFilter>(40);
                    // This explicit cast succeeds at runtime only if BoolAsRealEstateAggDDA
                    // converts by reference to BoolAsYesNo; the list holds the true and false
                    // items created in OnInitializedAsync.
                    valueBuilder.AddAttribute(41, "Data", (IEnumerable<BoolAsYesNo>)BoolAsRealEstateAggDDAs);
                    valueBuilder.CloseComponent();
                }));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(42, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(43, "span");
                cellBuilder.AddContent(44, ((CheckRegisterItemViewModel)context).FmBankAccount);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(45, "\n");

            builder.OpenComponent<GridColumn>(46);
            builder.AddAttribute(47, "Field", "CheckNumber");
            builder.AddAttribute(48, "Width", "160px");
            builder.AddAttribute(49, "Title", "Check Number");
            builder.AddAttribute(50, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                filterBuilder.OpenComponent<FmNumericRangeFilter>(51);
                filterBuilder.AddAttribute(52, "Format", "");
                filterBuilder.AddAttribute(53, "Decimals", 0);
                filterBuilder.AddAttribute(54, "Min", 0m);
                filterBuilder.AddAttribute(55, "FilterDescriptor", context.FilterDescriptor);
                filterBuilder.AddAttribute(56, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
                filterBuilder.AddAttribute(57, "Context", context);
                filterBuilder.AddAttribute(58, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(59, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(60, "span");
                // Boxing the number selects the AddContent overload that takes an object, which
                // renders it with ToString.
                cellBuilder.AddContent(61, (object)((CheckRegisterItemViewModel)context).Dto.CheckNumber);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(62, "\n");

            builder.OpenComponent<GridColumn>(63);
            builder.AddAttribute(64, "Title", "Check Amount");
            // The template below renders the cell itself, using Amount.ToString("C2") in the
            // current culture.
            builder.AddAttribute(65, "DisplayFormat", "{0:C}");
            builder.AddAttribute(66, "Field", "Amount");
            builder.AddAttribute(67, "Width", "160px");
            builder.AddAttribute(68, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                filterBuilder.OpenComponent<FmNumericRangeFilter>(69);
                // "C2" with two decimals lets the range inputs show and accept currency values,
                // with negatives blocked by Min.
                filterBuilder.AddAttribute(70, "Format", "C2");
                filterBuilder.AddAttribute(71, "Decimals", 2);
                filterBuilder.AddAttribute(72, "Min", 0m);
                filterBuilder.AddAttribute(73, "FilterDescriptor", context.FilterDescriptor);
                filterBuilder.AddAttribute(74, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
                filterBuilder.AddAttribute(75, "Context", context);
                filterBuilder.AddAttribute(76, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(77, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(78, "span");
                cellBuilder.AddContent(79, ((CheckRegisterItemViewModel)context).Dto.Amount.ToString("C2"));
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(80, "\n");

            builder.OpenComponent<GridColumn>(81);
            builder.AddAttribute(82, "Title", "Payee");
            // Filtering and sorting use the PayeeFilter property, while the cell displays the view
            // model's Payee text.
            builder.AddAttribute(83, "Field", "PayeeFilter");
            builder.AddAttribute(84, "Width", "200px");
            builder.AddAttribute(85, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                filterBuilder.OpenComponent<FmTextFieldFilter>(86);
                filterBuilder.AddAttribute(87, "FilterDescriptor", context.FilterDescriptor);
                filterBuilder.AddAttribute(88, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(89, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(90, "div");
                cellBuilder.AddContent(91, ((CheckRegisterItemViewModel)context).Payee);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(92, "\n");

            builder.OpenComponent<GridColumn>(93);
            // A nested field path, so the grid filters and sorts on the Name of the row's
            // CheckStatus.
            builder.AddAttribute(94, "Field", "CheckStatus.Name");
            builder.AddAttribute(95, "Width", "150px");
            builder.AddAttribute(96, "Title", "Status");
            builder.AddAttribute(97, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                filterBuilder.OpenComponent<FmCheckBoxListFilter>(98);
                filterBuilder.AddAttribute(99, "Data", (IEnumerable<object>)Statuses);
                filterBuilder.AddAttribute(100, "Field", "CheckStatus.Name");
                // Checked statuses are combined with OR, so a row matches when its status name
                // equals any selected item.
                filterBuilder.AddAttribute(101, "LogicalOperators", new List<FilterCompositionLogicalOperator> { FilterCompositionLogicalOperator.Or });
                filterBuilder.AddAttribute(102, "FilterDescriptor", context.FilterDescriptor);
                filterBuilder.AddAttribute(103, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(104, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(105, "span");
                // A row with no CheckStatus renders an empty cell.
                cellBuilder.AddContent(106, ((CheckRegisterItemViewModel)context).Dto.CheckStatus?.Name);
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(107, "\n");

            builder.OpenComponent<GridColumn>(108);
            builder.AddAttribute(109, "Field", "DateCleared");
            builder.AddAttribute(110, "Width", "150px");
            builder.AddAttribute(111, "Title", "Date Cleared");
            builder.AddAttribute(112, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filterBuilder =>
            {
                filterBuilder.OpenComponent<FmDateRangeFilter>(113);
                filterBuilder.AddAttribute(114, "FilterDescriptor", context.FilterDescriptor);
                filterBuilder.AddAttribute(115, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
                filterBuilder.AddAttribute(116, "Context", context);
                filterBuilder.AddAttribute(117, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(118, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(119, "span");
                // Same null and culture behavior as the date written cell.
                cellBuilder.AddContent(120, ((CheckRegisterItemViewModel)context).Dto.DateCleared?.ToString("MM/dd/yyyy"));
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(121, "\n");

            // This column has no Field, so the grid neither filters nor sorts it; it only hosts
            // the row's menu.
            builder.OpenComponent<GridColumn>(122);
            builder.AddAttribute(123, "Width", "46px");
            builder.AddAttribute(124, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                var model = (CheckRegisterItemViewModel)context;
                // The action list is rebuilt on every render of the cell, so a change in the row's
                // status id or in the loaded permission or date shows up the next time the row is
                // rendered.
                List<ContextMenuItem> menuActions = GetContextMenuActions(model.Dto);
                cellBuilder.OpenComponent<ContextMenuComponent>(125);
                cellBuilder.AddAttribute(126, "Item", context);
                cellBuilder.AddAttribute(127, "Actions", menuActions);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // The three awaits run one after another; the component can render between them, which
            // is why the menu logic tolerates default values for the permission and the date.
            HavePrintCheckPermission = await CheckPermissions();
            // This date is the cutoff for Stop Pay in GetContextMenuActions.
            _processingDate = (await ProcessingDateService.GetProcessingDateAsync()).Current.ToDateTime();

            LoadLookupsModel? lookups = await LookupService.GetLookupsAsync();

            // Only lookup statuses whose id is in this set reach the filter. Because Contains is
            // used, the order here does not matter: if the lookups hold ids 1 through 8 in order,
            // Statuses ends up with ids 2, 3, 4, 5, 6, 7 in that same lookup order.
            List<int> allowedStatusIds = new() { 7, 4, 5, 3, 6, 2 };
            // Exactly two items, true then false, back the account type dropdown filter.
            BoolAsRealEstateAggDDAs = new List<BoolAsRealEstateAggDDA>() { new BoolAsRealEstateAggDDA(true), new BoolAsRealEstateAggDDA(false) };
            List<LookupDto> filteredLookups = lookups.CheckStatuses.Where(i => allowedStatusIds.Contains(i.Id)).ToList();
            Statuses = filteredLookups!.Select(s => new CheckStatusFilterItem(s)).ToList();
        }

        public async Task<bool> CheckPermissions()
        {
            var user = await UsersService.GetCurrentUser();

            // True only when the current user's group lists a permission with id 304. A missing
            // user, group or permission list anywhere along the chain gives false, never an
            // exception.
            return user?.UserGroup?.PermissionDtos?.FirstOrDefault(x => x.Id == 304) != null;
        }

        private List<ContextMenuItem> GetContextMenuActions(CheckRegisterBaseDto item)
        {
            // Clear is always the first entry, whatever the status.
            var actions = new List<ContextMenuItem>
            {
                new() { Text = "Clear", Action = OnClear }
            };

            // For status ids 2, 4 and 5, Reprint is added. It stays visible but disabled when the
            // user lacks the print permission.
            if (new List<int> { 2, 4, 5 }.Contains(item.CheckStatusId))
            {
                // The async lambda is handed to the menu as a plain delegate, so the menu does not
                // await the reprint and cannot observe when it finishes.
                actions.Add(new ContextMenuItem() { Text = "Reprint", Action = async o => { await OnReprint(o); }, Disabled = !HavePrintCheckPermission });

                if (item.PostWritten.HasValue)
                {
                    // The comparison is strict and includes the time of day. A check written one
                    // day before the processing date gets Stop Pay; one written at exactly the
                    // processing date's value does not. A check with no written date never gets
                    // it.
                    if (item.PostWritten.Value < _processingDate)
                    {
                        actions.Add(new ContextMenuItem() { Text = "Stop Pay", Action = OnStopPay });
                    }
                }
            }

            // This test does not depend on the branch above, and 7 is not among 2, 4 and 5. So a
            // status 7 row gets Clear and Remove Cleared Status and Date; a 2, 4 or 5 row gets
            // Clear, Reprint and possibly Stop Pay; any other status gets only Clear.
            if (item.CheckStatusId == 7)
            {
                actions.Add(new ContextMenuItem() { Text = "Remove Cleared Status and Date", Action = OnRemoveClearedStatusAndDate });
            }

            return actions;
        }
    }
}
