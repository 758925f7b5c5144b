/*
 * Builds the column set of a Telerik transaction grid in code. It emits one GridColumn per field,
 * each with a cell template that casts the row to TransactionItemViewModel and a filter-menu
 * fragment made by shared static factories. OnInitializedAsync caches a fixed menu for pending
 * rows and loads lookup lists and department balancing statuses from injected services. The
 * drop-down filters read those lists through delegates when their menu renders, so they see the
 * loaded values, not the empty defaults present on the first render. The last column shows a
 * context menu built by GetContextMenuActions, whose items invoke callbacks supplied by the
 * parent.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Features.Components.Filters;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using LorvoVel.Shared.Dtos.TransactionDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.DataSource;
using ContextMenuComponent = LorvoVel.BlazorWasm.Shared.Components.ContextMenu.ContextMenu;
using FilterMenuTemplateContext = Telerik.Blazor.Components.FilterMenuTemplateContext;
using GridColumn = Telerik.Blazor.Components.GridColumn;
using TelerikTooltip = Telerik.Blazor.Components.TelerikTooltip;

namespace LorvoVel.BlazorWasm.Features.Transactions.Components
{
    /// <summary>
    /// Grid columns are produced by BuildRenderTree rather than markup, so it must be placed inside
    /// a Telerik grid's column collection whose rows are TransactionItemViewModel instances.
    /// </summary>
    public class TransactionGridColumns : ComponentBase
    {
        /// <summary>
        /// Transaction status ids that GetContextMenuActions compares against TransactionStatus.Id;
        /// a match with either one returns the shared pending menu instead of the per-row menu.
        /// </summary>
        private const int PendingStatusId = 2;
        private const int PendingAfterDbBalStatusId = 3;

        /// <summary>
        /// Supplies the per-department submission flags held in Statuses, which decide whether
        /// Reverse and Suppress/Unsuppress items are disabled.
        /// </summary>
        [Inject]
        private DepartmentBalancingService _departmentBalancingService { get; set; }
        /// <summary>
        /// Answers the row-level questions in GetContextMenuActions: whether a transaction can be
        /// reversed or edited, and which statement flag it carries.
        /// </summary>
        [Inject]
        private TransactionsService _transactionsService { get; set; }
        /// <summary>
        /// Source of the transaction type, reversal flag and status lists loaded once in
        /// OnInitializedAsync.
        /// </summary>
        [Inject]
        private LookupService LookupService { get; set; }

        /// <summary>
        /// Row-action callbacks are not called here; they are stored as ContextMenuItem.Action
        /// values, and the menu component is handed the row view model as its Item.
        /// </summary>
        [Parameter][EditorRequired]
        public Action<object> OnEdit { get; set; }
        [EditorRequired]
        [Parameter]
        public Action<object> OnDelete { get; set; }
        [Parameter]
        [EditorRequired]
        public Action<object> OnView { get; set; }
        [Parameter]
        [EditorRequired]
        public Action<object> OnReverse { get; set; }
        [EditorRequired]
        [Parameter]
        public Action<object> OnSuppressUnSuppress { get; set; }
        [EditorRequired]
        [Parameter]
        public Action<object> OnPost { get; set; }
        /// <summary>
        /// Data for the Posting Type checkbox-list filter; it is passed on unchanged.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public List<OperationTypeFilterItem> OperationTypes { get; set; }
        /// <summary>
        /// Starts as an empty list so a filter opened before loading finishes shows no options
        /// rather than failing; OnInitializedAsync replaces it.
        /// </summary>
        public IEnumerable<LookupDto> TransactionTypes { get; set; } = new List<LookupDto>();
        public IEnumerable<LookupDto> ReversalFlags { get; set; } = new List<LookupDto>();
        public IEnumerable<LookupDto> TransactionStatuses { get; set; } = new List<LookupDto>();
        /// <summary>
        /// While empty, the department lookup in GetContextMenuActions yields false, so Reverse and
        /// Suppress items start enabled.
        /// </summary>
        public IEnumerable<DepartmentBalancingStatusDto> Statuses { get; set; } = new List<DepartmentBalancingStatusDto>();
        /// <summary>
        /// Built once during initialization and returned as the same instance for every pending
        /// row, so it keeps the callback values the parent supplied at that time.
        /// </summary>
        private List<ContextMenuItem> PendingStatusMenuActions { get; set; }

        /// <summary>
        /// Sequence numbers are constant literals that rise through the method so the renderer can
        /// diff frames by position. Each nested fragment gets its own builder and restarts at 0,
        /// and changing or reusing numbers inside one builder alters how updates are matched.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", "PostDate");
            builder.AddAttribute(2, "Width", "150px");
            builder.AddAttribute(3, "Title", "Post Date");
            // Each call creates a separate fragment, so every date column has its own filter-menu
            // delegate.
            builder.AddAttribute(4, "FilterMenuTemplate", DateRangeFilter());
            // The template casts with "as", so it relies on every grid row being a
            // TransactionItemViewModel; any other row type leaves item null.
            builder.AddAttribute(5, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenElement(0, "span");
                b.AddContent(1, item.PostDate);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\n\n");

            builder.OpenComponent<GridColumn>(7);
            // The grid sorts and filters on the nested Account.ShortName path, while the template
            // shows the short name as a link to the account review page with the internal id below
            // it.
            builder.AddAttribute(8, "Field", "Account.ShortName");
            builder.AddAttribute(9, "Width", "250px");
            builder.AddAttribute(10, "HeaderTemplate", TwoLineHeader("Account Name", "Account #"));
            builder.AddAttribute(11, "FilterMenuTemplate", TextFieldFilter());
            builder.AddAttribute(12, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenComponent<NavLink>(0);
                b.AddAttribute(1, "href", item.AccountReviewUrl);
                b.AddAttribute(2, "class", "link");
                b.AddAttribute(3, "ChildContent", (RenderFragment)(link =>
                {
                    // A null Account produces null content, which renders as an empty link.
                    link.AddContent(4, ((AccountBaseDto)item.Dto.Account)?.ShortName);
                }));
                b.CloseComponent();
                b.AddMarkupContent(5, "\n            <br>\n            ");
                b.OpenElement(6, "span");
                // The null-conditional read renders nothing when the row has no account.
                b.AddContent(7, item.Dto.Account?.InternalId);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\n\n");

            builder.OpenComponent<GridColumn>(14);
            // Farm rows show the short name and internal id in two stacked divs; both reads use
            // "?." so a missing farm gives empty cells.
            builder.AddAttribute(15, "Field", "Farm.ShortName");
            builder.AddAttribute(16, "Width", "250px");
            builder.AddAttribute(17, "HeaderTemplate", TwoLineHeader("Farm Name", "Farm #"));
            builder.AddAttribute(18, "FilterMenuTemplate", TextFieldFilter());
            builder.AddAttribute(19, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenElement(0, "div");
                b.AddContent(1, item.Dto.Farm?.ShortName);
                b.CloseElement();
                b.AddMarkupContent(2, "\n            ");
                b.OpenElement(3, "div");
                b.AddContent(4, item.Dto.Farm?.InternalId);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\n\n");

            builder.OpenComponent<GridColumn>(21);
            builder.AddAttribute(22, "Field", "Sequence");
            builder.AddAttribute(23, "Width", "170px");
            builder.AddAttribute(24, "Title", "Sequence #");
            // An empty format and 0 decimals make this a whole-number range filter, and the helper
            // fixes the lower bound at zero.
            builder.AddAttribute(25, "FilterMenuTemplate", NumericRangeFilter("", 0));
            builder.AddAttribute(26, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenElement(0, "span");
                b.AddContent(1, (object)item.Dto.Sequence);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(27, "\n\n");

            builder.OpenComponent<GridColumn>(28);
            builder.AddAttribute(29, "Field", "EffectiveDate");
            builder.AddAttribute(30, "Width", "180px");
            builder.AddAttribute(31, "Title", "Effective Date");
            builder.AddAttribute(32, "FilterMenuTemplate", DateRangeFilter());
            builder.AddAttribute(33, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenElement(0, "span");
                // Formats the date as two-digit month and day with a four-digit year, separated by
                // slashes.
                b.AddContent(1, item.EffectiveDate.ToString("MM/dd/yyyy"));
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(34, "\n\n");

            builder.OpenComponent<GridColumn>(35);
            builder.AddAttribute(36, "Title", "Posting Type");
            builder.AddAttribute(37, "Field", "OperationType.Name");
            builder.AddAttribute(38, "Width", "190px");
            // Posting Type uses a checkbox list instead of a shared helper, because its options
            // come from the OperationTypes parameter rather than a lookup list.
            builder.AddAttribute(39, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(filterContext => b =>
            {
                b.OpenComponent<FmCheckBoxListFilter>(0);
                b.AddAttribute(1, "Data", (IEnumerable<object>)OperationTypes);
                b.AddAttribute(2, "Field", "OperationType.Name");
                // Only the Or operator is offered, so ticking several posting types matches rows
                // with any one of them.
                b.AddAttribute(3, "LogicalOperators", new List<FilterCompositionLogicalOperator>() { FilterCompositionLogicalOperator.Or });
                b.AddAttribute(4, "FilterDescriptor", filterContext.FilterDescriptor);
                // Writing the edited descriptor back onto the template context is how the grid
                // receives and applies the filter.
                b.AddAttribute(5, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => filterContext.FilterDescriptor = value));
                b.CloseComponent();
            }));
            builder.AddAttribute(40, "Template", (RenderFragment<object>)(context => b =>
            {
                TransactionOutDto dto = (context as TransactionItemViewModel).Dto;
                b.OpenElement(0, "span");
                b.AddContent(1, dto.OperationType?.Name);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(41, "\n\n");

            builder.OpenComponent<GridColumn>(42);
            builder.AddAttribute(43, "Title", "Credit or Debit");
            builder.AddAttribute(44, "Field", "TransactionType.Name");
            // Declares the nested Name path as a string so the grid builds string comparisons for
            // this lookup filter.
            builder.AddAttribute(45, "FieldType", typeof(string));
            builder.AddAttribute(46, "Width", "150px");
            builder.AddAttribute(47, "HeaderTemplate", TwoLineHeader("Credit or", "Debit"));
            // The lambda defers reading TransactionTypes until the filter menu renders, so the
            // list loaded in OnInitializedAsync is used.
            builder.AddAttribute(48, "FilterMenuTemplate", LookupDropDownFilter(() => TransactionTypes));
            builder.AddAttribute(49, "Template", (RenderFragment<object>)(context => b =>
            {
                TransactionOutDto dto = (context as TransactionItemViewModel).Dto;
                b.OpenElement(0, "span");
                b.AddContent(1, dto.TransactionType?.Name);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(50, "\n\n");

            builder.OpenComponent<GridColumn>(51);
            builder.AddAttribute(52, "Field", "GLAccount.Number");
            builder.AddAttribute(53, "Width", "200px");
            builder.AddAttribute(54, "HeaderTemplate", TwoLineHeader("GL", "Account"));
            builder.AddAttribute(55, "FilterMenuTemplate", TextFieldFilter());
            builder.AddAttribute(56, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenElement(0, "span");
                b.AddContent(1, item.GlAccount);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(57, "\n\n");

            builder.OpenComponent<GridColumn>(58);
            builder.AddAttribute(59, "Title", "Amount");
            // The template below writes its own text, so the displayed value comes from
            // ToString("C2"), not this format.
            builder.AddAttribute(60, "DisplayFormat", "{0:C}");
            builder.AddAttribute(61, "Field", "Amount");
            builder.AddAttribute(62, "Width", "160px");
            builder.AddAttribute(63, "FilterMenuTemplate", NumericRangeFilter("C2", 2));
            builder.AddAttribute(64, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                // The id is set only when the transaction has a description, so only those spans
                // match the tooltip's "#amount-description" selector; others get an empty id.
                string tooltipId = string.IsNullOrEmpty(item.Dto.Description) ? string.Empty : "amount-description";
                b.OpenElement(0, "span");
                b.AddAttribute(1, "id", tooltipId);
                b.AddAttribute(2, "title", item.Dto.Description);
                // "C2" uses the current culture's currency format with two decimals; under en-US,
                // 1234.5 renders as "$1,234.50".
                b.AddContent(3, item.Dto.Amount.ToString("C2"));
                b.CloseElement();
                // The tooltip takes its text from the title attribute of the element its selector
                // matches, so hovering shows the description.
                b.OpenComponent<TelerikTooltip>(4);
                b.AddAttribute(5, "TargetSelector", "#amount-description");
                b.AddAttribute(6, "Position", TooltipPosition.Bottom);
                b.AddAttribute(7, "ShowOn", TooltipShowEvent.Hover);
                b.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(65, "\n\n");

            builder.OpenComponent<GridColumn>(66);
            builder.AddAttribute(67, "Title", "Vendor");
            builder.AddAttribute(68, "Field", "Vendor.PartyContactSearchValue");
            builder.AddAttribute(69, "Width", "225px");
            builder.AddAttribute(70, "FilterMenuTemplate", TextFieldFilter());
            builder.AddAttribute(71, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenElement(0, "div");
                b.AddAttribute(1, "id", "VendorId");
                // VendorToolTip goes into the title attribute, which the tooltip below shows on
                // hover over the "#VendorId" element.
                b.AddAttribute(2, "title", item.VendorToolTip);
                b.AddContent(3, item.Vendor);
                b.CloseElement();
                b.OpenComponent<TelerikTooltip>(4);
                b.AddAttribute(5, "TargetSelector", "#VendorId");
                b.AddAttribute(6, "Position", TooltipPosition.Bottom);
                b.AddAttribute(7, "ShowOn", TooltipShowEvent.Hover);
                b.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(72, "\n\n");

            builder.OpenComponent<GridColumn>(73);
            builder.AddAttribute(74, "Field", "CheckNumber");
            builder.AddAttribute(75, "Width", "140px");
            builder.AddAttribute(76, "Title", "Check #");
            // Uses the same whole-number, minimum-zero range filter as the Sequence column.
            builder.AddAttribute(77, "FilterMenuTemplate", NumericRangeFilter("", 0));
            builder.AddAttribute(78, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                b.OpenElement(0, "span");
                b.AddContent(1, (object)item.Dto.CheckNumber);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(79, "\n\n");

            builder.OpenComponent<GridColumn>(80);
            builder.AddAttribute(81, "Title", "Status");
            builder.AddAttribute(82, "Field", "TransactionStatus.Name");
            builder.AddAttribute(83, "FieldType", typeof(string));
            builder.AddAttribute(84, "Width", "140px");
            // The filter options are bound by delegate, like the Credit or Debit column, so loaded
            // statuses appear once initialization finishes.
            builder.AddAttribute(85, "FilterMenuTemplate", LookupDropDownFilter(() => TransactionStatuses));
            builder.AddAttribute(86, "Template", (RenderFragment<object>)(context => b =>
            {
                TransactionOutDto dto = (context as TransactionItemViewModel).Dto;
                b.OpenElement(0, "div");
                b.AddContent(1, dto.TransactionStatus?.Name);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(87, "\n\n");

            builder.OpenComponent<GridColumn>(88);
            builder.AddAttribute(89, "Title", "Reversal Flag");
            builder.AddAttribute(90, "Field", "ReversalFlag.Name");
            builder.AddAttribute(91, "FieldType", typeof(string));
            builder.AddAttribute(92, "Width", "150px");
            builder.AddAttribute(93, "FilterMenuTemplate", LookupDropDownFilter(() => ReversalFlags));
            builder.AddAttribute(94, "Template", (RenderFragment<object>)(context => b =>
            {
                TransactionOutDto dto = (context as TransactionItemViewModel).Dto;
                b.OpenElement(0, "span");
                // Unlike the other lookup columns, ReversalFlag is read without "?.", so this
                // template requires every row to carry a reversal flag.
                b.AddContent(1, dto.ReversalFlag.Name);
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(95, "\n\n");

            builder.OpenComponent<GridColumn>(96);
            // The action column has no Field or Title; it exists only to host the per-row context
            // menu.
            builder.AddAttribute(97, "Width", "46px");
            builder.AddAttribute(98, "Template", (RenderFragment<object>)(context => b =>
            {
                var item = context as TransactionItemViewModel;
                // Rows whose OperationTypeId is 8 get an empty cell with no menu; all other rows
                // get one.
                if (item.Dto.OperationTypeId != 8)
                {
                    // The menu list is computed each time the cell renders, so changes to Statuses
                    // or the row's status show up on the next render.
                    List<ContextMenuItem> actions = GetContextMenuActions(item.Dto);
                    b.OpenComponent<ContextMenuComponent>(0);
                    b.AddAttribute(1, "Item", context);
                    b.AddAttribute(2, "Actions", actions);
                    b.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The two strings are inserted as raw markup inside spans, so callers here pass only fixed
        /// literal text.
        /// </summary>
        private static RenderFragment TwoLineHeader(string firstLine, string secondLine) => builder =>
        {
            builder.AddMarkupContent(0, $"<span>{firstLine}</span>\n        <br>\n        ");
            builder.AddMarkupContent(1, $"<span>{secondLine}</span>");
        };

        /// <summary>
        /// Binds both the filter descriptor and the template context two-way, so the date range
        /// component can read and replace either one.
        /// </summary>
        private static RenderFragment<FilterMenuTemplateContext> DateRangeFilter() => filterContext => builder =>
        {
            builder.OpenComponent<FmDateRangeFilter>(0);
            builder.AddAttribute(1, "FilterDescriptor", filterContext.FilterDescriptor);
            builder.AddAttribute(2, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => filterContext.FilterDescriptor = value));
            builder.AddAttribute(3, "Context", filterContext);
            builder.AddAttribute(4, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => filterContext = value));
            builder.CloseComponent();
        };

        /// <summary>
        /// The plain text filter binds only the descriptor; it takes no context or formatting
        /// options.
        /// </summary>
        private static RenderFragment<FilterMenuTemplateContext> TextFieldFilter() => filterContext => builder =>
        {
            builder.OpenComponent<FmTextFieldFilter>(0);
            builder.AddAttribute(1, "FilterDescriptor", filterContext.FilterDescriptor);
            builder.AddAttribute(2, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => filterContext.FilterDescriptor = value));
            builder.CloseComponent();
        };

        /// <summary>
        /// format and decimals are forwarded to the numeric inputs: "C2" with 2 for currency
        /// amounts, "" with 0 for whole numbers. Min is always zero, so negative bounds cannot be
        /// entered.
        /// </summary>
        private static RenderFragment<FilterMenuTemplateContext> NumericRangeFilter(string format, int decimals) => filterContext => builder =>
        {
            builder.OpenComponent<FmNumericRangeFilter>(0);
            builder.AddAttribute(1, "Format", format);
            builder.AddAttribute(2, "Decimals", decimals);
            builder.AddAttribute(3, "Min", decimal.Zero);
            builder.AddAttribute(4, "FilterDescriptor", filterContext.FilterDescriptor);
            builder.AddAttribute(5, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => filterContext.FilterDescriptor = value));
            builder.AddAttribute(6, "Context", filterContext);
            builder.AddAttribute(7, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => filterContext = value));
            builder.CloseComponent();
        };

        /// <summary>
        /// The descriptor reaches the drop-down through a cascading value named "FilterDescriptor"
        /// rather than a parameter. data() is called each time this fragment renders, so it
        /// reflects whatever the delegate's source holds at that moment.
        /// </summary>
        private static RenderFragment<FilterMenuTemplateContext> LookupDropDownFilter(Func<IEnumerable<LookupDto>> data) => filterContext => builder =>
        {
            builder.OpenComponent<CascadingValue<CompositeFilterDescriptor>>(0);
            builder.AddAttribute(1, "Value", filterContext.FilterDescriptor);
            builder.AddAttribute(2, "Name", "FilterDescriptor");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenComponent<FmLookupDropDownListFilter>(4);
                inner.AddAttribute(5, "Data", data());
                inner.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// The pending menu is built before the first await, so it already exists if the component
        /// renders while the lookups are still loading.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            PendingStatusMenuActions = new List<ContextMenuItem>()
            {
                new ContextMenuItem(){ Text = "Post", Action = OnPost },
                new ContextMenuItem(){ Text = "Edit", Action = OnEdit },
                new ContextMenuItem(){ Text = "View", Action = OnView },
                new ContextMenuItem(){ Text = "Delete", Action = OnDelete }
            };
            // The two loads run one after the other, lookups first. If either call throws, the
            // later assignments are skipped and those lists keep their empty defaults.
            var lookups = await LookupService.GetLookupsAsync();
            Statuses = await _departmentBalancingService.GetBalancingStatusesAsync();
            TransactionTypes = lookups.TransactionTypes;
            ReversalFlags = lookups.ReversalFlags;
            TransactionStatuses = lookups.TransactionStatuses;
        }
        /// <summary>
        /// Builds the action items for one row. Example: a row with status Id 2 gets the shared
        /// Post/Edit/View/Delete list. Otherwise, take a row in a submitted department that can be
        /// reversed, has a false statement flag and is editable. It gets View, Reverse (disabled),
        /// Unsuppress (disabled) and Edit, in that order.
        /// </summary>
        private List<ContextMenuItem> GetContextMenuActions(TransactionOutDto dto)
        {
            // "?." makes a row without a status skip this branch and fall through to the per-row
            // menu.
            if(dto.TransactionStatus?.Id == PendingStatusId
                || dto.TransactionStatus?.Id == PendingAfterDbBalStatusId)
            {
                return PendingStatusMenuActions;
            }
            // Uses the first status entry for the row's department; when no entry matches,
            // FirstOrDefault returns false and the items stay enabled.
            bool disable = Statuses.Where(d => d.DepartmentId == dto.DepartmentId).Select(d => d.IsSubmitted).FirstOrDefault();
            // View is always present and always first, so every non-pending row has at least one
            // action.
            List<ContextMenuItem> actions = new List<ContextMenuItem>() 
            {
                new ContextMenuItem(){ Text = "View", Action = OnView },
            };
            if(_transactionsService.CanReverseTransaction(dto))
            {
                actions.Add(new ContextMenuItem() { Text = "Reverse", Action = OnReverse, Disabled = disable });
            }
            // A null flag means neither Suppress nor Unsuppress is offered; true offers Suppress
            // and false offers Unsuppress.
            bool? statementFlag = _transactionsService.GetStatementFlag(dto);
            if (statementFlag is not null)
            {
                string action = (bool)statementFlag ? "Suppress" : "Unsuppress";
                actions.Add(new ContextMenuItem() { Text = action, Action = OnSuppressUnSuppress, Disabled = disable });
            }
            // Edit is added last and is never disabled by the department's submission state,
            // unlike Reverse and Suppress/Unsuppress.
            if (_transactionsService.CanEditTransaction(dto))
            {
                actions.Add(new ContextMenuItem() { Text = "Edit", Action = OnEdit });
            }
            return actions;
        }
    }
}
