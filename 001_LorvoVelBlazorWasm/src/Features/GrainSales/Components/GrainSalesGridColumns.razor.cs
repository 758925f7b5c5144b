/*
 * Defines the columns, header labels, cell templates and filter menus of a grain sales grid as a
 * component whose content is the column set, with one extra column holding a per-row view/edit
 * menu. Each row arrives in the templates as an object that is cast to GrainSaleItemViewModel, and
 * values are read from its Dto. Initialization loads the sale type lookups and builds the shared
 * menu actions. The private helpers return render fragments reused across columns for two-line
 * headers, single-span cells, text filters and numeric range filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.GrainSales.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using ContextMenuComponent = LorvoVel.BlazorWasm.Shared.Components.ContextMenu.ContextMenu;

namespace LorvoVel.BlazorWasm.Features.GrainSales.Components;

public class GrainSalesGridColumns : ComponentBase
{
    /// <summary>
    /// Source of the sale type lookups; it is read once during initialization.
    /// </summary>
    [Inject] private LookupService LookupService { get; set; }
    /// <summary>
    /// Options for the Projected / Actual filter dropdown. It starts as an empty list so the
    /// dropdown has data before the lookup call returns.
    /// </summary>
    public IEnumerable<LookupDto> Types { get; set; } = new List<LookupDto>();

    /// <summary>
    /// One list shared by every row's menu. It stays unassigned until the lookup await in
    /// OnInitializedAsync has finished.
    /// </summary>
    protected List<ContextMenuItem> ContextMenuActions { get; set; }

    /// <summary>
    /// Receives the row object when View is chosen from the row menu.
    /// </summary>
    [Parameter, EditorRequired]
    public Action<object> OnItemView { get; set; }

    [Parameter, EditorRequired]
    public Action<object> OnItemEdit { get; set; }

    /// <summary>
    /// Lookups are awaited first and the menu list is built afterwards, so the actions exist only
    /// once the lookups are loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Types = (await LookupService.GetLookupsAsync()).GrainSaleTypes;

        ContextMenuActions = new List<ContextMenuItem>
        {
            new() {Text = "View", Action = OnItemView},
            new() {Text = "Edit", Action = OnItemEdit}
        };
    }

    /// <summary>
    /// Sequence numbers go up in blocks of ten per column (10, 20, …, 120) so each column's
    /// attributes keep fixed positions for render diffing. Fragments nested inside templates start
    /// again at 0, because each fragment has its own sequence scope.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Shows a hover tooltip below any element that matches the account-notes id selector.
        builder.OpenComponent<TelerikTooltip>(0);
        builder.AddAttribute(1, "TargetSelector", "#account-notes");
        builder.AddAttribute(2, "Position", TooltipPosition.Bottom);
        builder.AddAttribute(3, "ShowOn", TooltipShowEvent.Hover);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(10);
        builder.AddAttribute(11, "Field", "AccountShortName");
        builder.AddAttribute(12, "Width", "250px");
        builder.AddAttribute(13, "HeaderTemplate", Header("Account Name", "Account #"));
        builder.AddAttribute(14, "FilterMenuTemplate", TextFilter());
        builder.AddAttribute(15, "Template", (RenderFragment<object>)(context => cell =>
        {
            // Assumes every row is a GrainSaleItemViewModel. Any other row type makes the cast
            // yield null, and reading Dto then throws.
            var item = (context as GrainSaleItemViewModel).Dto;
            cell.OpenComponent<NavLink>(0);
            // Links to the account's review page; for example, AccountId 42 gives
            // /account/42/edit/review. The internal id is shown on a second line under the link.
            cell.AddAttribute(1, "href", $"/account/{item.AccountId}/edit/review");
            cell.AddAttribute(2, "class", "link");
            cell.AddAttribute(3, "ChildContent", (RenderFragment)(link => link.AddContent(0, item.AccountShortName)));
            cell.CloseComponent();
            cell.AddMarkupContent(4, "<br>");
            cell.OpenElement(5, "span");
            cell.AddContent(6, item.AccountInternalId);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(20);
        builder.AddAttribute(21, "Field", "FarmShortName");
        builder.AddAttribute(22, "Width", "200px");
        builder.AddAttribute(23, "HeaderTemplate", Header("Farm Name", "Farm #"));
        builder.AddAttribute(24, "FilterMenuTemplate", TextFilter());
        builder.AddAttribute(25, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = (context as GrainSaleItemViewModel).Dto;
            cell.OpenElement(0, "div");
            cell.AddContent(1, item.FarmShortName);
            cell.CloseElement();
            cell.OpenElement(2, "div");
            cell.AddContent(3, item.FarmInternalId);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(30);
        builder.AddAttribute(31, "Field", "BeginningInventory");
        builder.AddAttribute(32, "Width", "170px");
        builder.AddAttribute(33, "HeaderTemplate", Header("Beginning", "Inventory"));
        builder.AddAttribute(34, "FilterMenuTemplate", NumericFilter("#,##0.000", 3));
        builder.AddAttribute(35, "Template", SpanTemplate(item => $"{item.Dto.BeginningInventory:#,##0.000}"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(40);
        // Sorting and filtering work on the nested path Type.Name. FieldType is set to string
        // because the grid is told that type explicitly for this nested field.
        builder.AddAttribute(41, "Field", "Type.Name");
        builder.AddAttribute(42, "FieldType", typeof(string));
        builder.AddAttribute(43, "Width", "170px");
        builder.AddAttribute(44, "HeaderTemplate", Header("Projected /", "Actual"));
        builder.AddAttribute(45, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filter =>
        {
            // Cascades the grid's filter descriptor under the name FilterDescriptor, so the
            // dropdown filter nested inside can pick it up without an explicit attribute.
            filter.OpenComponent<CascadingValue<CompositeFilterDescriptor>>(0);
            filter.AddAttribute(1, "Value", context.FilterDescriptor);
            filter.AddAttribute(2, "Name", "FilterDescriptor");
            filter.AddAttribute(3, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenComponent<FmLookupDropDownListFilter>(0);
                // Types is read when the filter menu renders, so the menu shows whatever lookups
                // have loaded by then.
                inner.AddAttribute(1, "Data", Types);
                inner.CloseComponent();
            }));
            filter.CloseComponent();
        }));
        builder.AddAttribute(46, "Template", SpanTemplate(item => item.Dto.Type));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(50);
        builder.AddAttribute(51, "Field", "PercentageSold");
        builder.AddAttribute(52, "Title", "% Sold");
        builder.AddAttribute(53, "Filterable", true);
        builder.AddAttribute(54, "Sortable", true);
        builder.AddAttribute(55, "Width", "150px");
        // Limits the filter range to 0–100 with two decimals. The cell shows two fixed decimals,
        // so 37.5 is displayed as 37.50.
        builder.AddAttribute(56, "FilterMenuTemplate", NumericFilter("0.00", 2, 100m));
        builder.AddAttribute(57, "Template", SpanTemplate(item => $"{item.Dto.PercentageSold:F2}"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(60);
        builder.AddAttribute(61, "Field", "AvgPrice");
        builder.AddAttribute(62, "Width", "180px");
        builder.AddAttribute(63, "HeaderTemplate", Header("Avg", "Price"));
        // C2 formats with the current culture's currency symbol. Under en-US, 5.1234 shows as
        // $5.12.
        builder.AddAttribute(64, "FilterMenuTemplate", NumericFilter("C2", 2));
        builder.AddAttribute(65, "Template", SpanTemplate(item => $"{item.Dto.AvgPrice:C2}"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(70);
        builder.AddAttribute(71, "Field", "BushelsSold");
        builder.AddAttribute(72, "Width", "170px");
        builder.AddAttribute(73, "HeaderTemplate", Header("Bushels", "Sold"));
        builder.AddAttribute(74, "FilterMenuTemplate", NumericFilter("#,##0.000", 3));
        builder.AddAttribute(75, "Template", SpanTemplate(item => $"{item.Dto.BushelsSold:#,##0.000}"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(80);
        builder.AddAttribute(81, "Field", "GrossSold");
        builder.AddAttribute(82, "Title", "Gross Sold");
        builder.AddAttribute(83, "Width", "180px");
        builder.AddAttribute(84, "FilterMenuTemplate", NumericFilter("C2", 2));
        builder.AddAttribute(85, "Template", SpanTemplate(item => $"{item.Dto.GrossSold:C2}"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(90);
        builder.AddAttribute(91, "Field", "FreeBushels");
        builder.AddAttribute(92, "Title", "Free Bushels");
        builder.AddAttribute(93, "Width", "180px");
        builder.AddAttribute(94, "FilterMenuTemplate", NumericFilter("#,##0.000", 3));
        builder.AddAttribute(95, "Template", SpanTemplate(item => $"{item.Dto.FreeBushels:#,##0.000}"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(100);
        // Sorting and filtering use BushelsToSellForSorting, while the cell displays
        // BushelsToSell.
        builder.AddAttribute(101, "Field", "BushelsToSellForSorting");
        builder.AddAttribute(102, "Width", "170px");
        builder.AddAttribute(103, "Filterable", true);
        builder.AddAttribute(104, "Sortable", true);
        builder.AddAttribute(105, "HeaderTemplate", Header("Bushels to Sell", "(For Target %)"));
        builder.AddAttribute(106, "FilterMenuTemplate", NumericFilter("#,##0.000", 3));
        builder.AddAttribute(107, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as GrainSaleItemViewModel;
            // A value is shown with grouping and three decimals, so 12345.6 becomes 12,345.600.
            // Null renders a dash instead. Each branch uses its own sequence numbers so they stay
            // distinct across renders.
            if (item.Dto.BushelsToSell.HasValue)
            {
                cell.OpenElement(0, "span");
                cell.AddContent(1, $"{item.Dto.BushelsToSell:#,##0.000}");
                cell.CloseElement();
                return;
            }
            cell.AddMarkupContent(2, "<span>-</span>");
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(110);
        builder.AddAttribute(111, "Field", "DiscrMktg");
        // FieldType bool and no FilterMenuTemplate leave this column to the grid's own boolean
        // filter, shown without its filter buttons.
        builder.AddAttribute(112, "FieldType", typeof(bool));
        builder.AddAttribute(113, "Filterable", true);
        builder.AddAttribute(114, "ShowFilterCellButtons", false);
        builder.AddAttribute(115, "Width", "125px");
        builder.AddAttribute(116, "HeaderTemplate", Header("Discr", "Mktg"));
        // The flag is displayed as text through ToYesNo.
        builder.AddAttribute(117, "Template", SpanTemplate(item => item.Dto.DiscrMktg.ToYesNo()));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(120);
        // With no Field set, this column only hosts the row menu and gives the grid no field to
        // sort or filter on.
        builder.AddAttribute(121, "Width", "46px");
        builder.AddAttribute(122, "Template", (RenderFragment<object>)(context => cell =>
        {
            cell.OpenComponent<ContextMenuComponent>(0);
            // The row object is passed with the shared action list, so the same View and Edit
            // handlers serve every row.
            cell.AddAttribute(1, "Item", context);
            cell.AddAttribute(2, "Actions", ContextMenuActions);
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Inserts the two labels as raw markup, so any HTML in them is rendered rather than escaped.
    /// Every caller here passes constant labels.
    /// </summary>
    private static RenderFragment Header(string firstLine, string secondLine) =>
        builder => builder.AddMarkupContent(0, $"<span>{firstLine}</span>\n<br>\n<span>{secondLine}</span>");

    /// <summary>
    /// Turns a selector over the row view model into a cell template. The grid supplies the row as
    /// an object, so it is cast before the selector runs.
    /// </summary>
    private static RenderFragment<object> SpanTemplate(Func<GrainSaleItemViewModel, object> getContent) => context => builder =>
    {
        var item = context as GrainSaleItemViewModel;
        builder.OpenElement(0, "span");
        builder.AddContent(1, getContent(item));
        builder.CloseElement();
    };

    /// <summary>
    /// Two-way binds the text filter by writing each changed descriptor back onto the grid's filter
    /// menu context.
    /// </summary>
    private static RenderFragment<FilterMenuTemplateContext> TextFilter() => context => builder =>
    {
        builder.OpenComponent<FmTextFieldFilter>(0);
        builder.AddAttribute(1, "FilterDescriptor", context.FilterDescriptor);
        builder.AddAttribute(2, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
        builder.CloseComponent();
    };

    /// <summary>
    /// The lower bound is always 0. Max is added only when given, so it is skipped for every column
    /// except % Sold. Each call builds a new fragment, so the format and decimals are captured for
    /// each column.
    /// </summary>
    private static RenderFragment<FilterMenuTemplateContext> NumericFilter(string format, int decimals, decimal? max = null) => context => builder =>
    {
        builder.OpenComponent<FmNumericRangeFilter>(0);
        builder.AddAttribute(1, "Format", format);
        builder.AddAttribute(2, "Decimals", decimals);
        builder.AddAttribute(3, "Min", 0m);
        if (max.HasValue)
        {
            builder.AddAttribute(4, "Max", max.Value);
        }
        builder.AddAttribute(5, "FilterDescriptor", context.FilterDescriptor);
        builder.AddAttribute(6, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
        builder.AddAttribute(7, "Context", context);
        // Hands the filter component the whole menu context along with a change callback.
        builder.AddAttribute(8, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
        builder.CloseComponent();
    };
}
