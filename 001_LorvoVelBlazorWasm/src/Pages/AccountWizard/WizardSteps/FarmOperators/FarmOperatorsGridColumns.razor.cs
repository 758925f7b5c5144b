/*
 * Builds the column set of a Telerik grid of farm operator rows in code inside BuildRenderTree,
 * not in markup. OnInitializedAsync builds the yes/no filter options, creates the context menu
 * items from the callback parameters and then loads the arrangement code lookups. BuildRenderTree reads
 * those fields later, when column filters and action menus render. Each row is cast to
 * FarmOperatorItemViewModel, and its OFAC account info decides both the status icon in the farm
 * cell and which extra menu entries appear. Filter menus hand the grid's filter descriptor to
 * shared filter components, either as a parameter or through a cascading value.
 */
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public class FarmOperatorsGridColumns : ComponentBase
{
    /// <summary>
    /// These are kept as fields so ActionsTemplate can add the same instances to a row only when
    /// its OFAC state calls for them. Both stay null until OnInitializedAsync runs.
    /// </summary>
    private ContextMenuItem ViewOfacDetails;
    private ContextMenuItem OverrideOFAC;

    [Inject]
    private LookupService LookupService { get; set; }

    /// <summary>
    /// Each callback is copied into a ContextMenuItem once, in OnInitializedAsync, so a delegate
    /// passed in a later parameter update never reaches the menu.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public Action<object> OnItemEdit { get; set; }

    [Parameter]
    [EditorRequired]
    public Action<object> OnItemDeleteAsync { get; set; }

    [Parameter]
    [EditorRequired]
    public Action<object> OnViewOFACResults { get; set; }

    [Parameter]
    [EditorRequired]
    public Action<object> OnOverrideOFAC { get; set; }

    /// <summary>
    /// Holds two entries, true then false, passed as Data to the boolean drop-down filters of the
    /// Primary Operator and 1099 columns.
    /// </summary>
    private IEnumerable<BoolAsYesNo> BoolAsYesNos { get; set; } = new List<BoolAsYesNo>();

    /// <summary>
    /// Starts empty and is replaced by the lookup result. The Arrangement Code filter gets whatever
    /// this holds when the render tree is built.
    /// </summary>
    private IEnumerable<LookupWithEnableDto> ArrangementCodes { get; set; } = new List<LookupWithEnableDto>();

    /// <summary>
    /// The Edit and Remove entries appended to every row's menu. It is assigned in
    /// OnInitializedAsync.
    /// </summary>
    private List<ContextMenuItem> ContextMenuActions { get; set; } = default;

    protected override async Task OnInitializedAsync()
    {
        BoolAsYesNos = new List<BoolAsYesNo>()
        {
            new BoolAsYesNo(true),
            new BoolAsYesNo(false)
        };

        // Parameters are already set before OnInitializedAsync runs, so these items capture the
        // callbacks the parent supplied.
        ViewOfacDetails = new ContextMenuItem() { Text = "View OFAC Details", Action = OnViewOFACResults };
        OverrideOFAC = new ContextMenuItem() { Text = "Override OFAC", Action = OnOverrideOFAC };
        ContextMenuActions = new List<ContextMenuItem>()
        {
            new ContextMenuItem() { Text = "Edit", Action = OnItemEdit },
            new ContextMenuItem() { Text = "Remove", Action = OnItemDeleteAsync }
        };

        // Blazor can render once while this await is pending and renders again after the method
        // completes. Until then the arrangement filter sees the empty list, while the rows already
        // have their menu items.
        ArrangementCodes = (await LookupService.GetLookupsAsync()).ArrangementCodes;
    }

    /// <summary>
    /// Each column owns a block of ten sequence numbers, so its attributes keep stable numbers for
    /// Blazor's diffing. Nested templates restart at zero because each is its own fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // One tooltip serves every element matching #ofac-status and shows its title text below it
        // on hover. FarmTemplate gives that id only to the not-checked and overridden icons.
        builder.OpenComponent<TelerikTooltip>(0);
        builder.AddAttribute(1, "TargetSelector", "#ofac-status");
        builder.AddAttribute(2, "Position", TooltipPosition.Bottom);
        builder.AddAttribute(3, "ShowOn", TooltipShowEvent.Hover);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(10);
        // Field is the path the grid filters on, while Template draws the cell, so the two can
        // differ. Here the header stacks the farm name over the farm number.
        builder.AddAttribute(11, "Field", "Farm.ShortName");
        builder.AddAttribute(12, "Width", "240px");
        builder.AddAttribute(13, "HeaderTemplate", TwoLineHeader("Farm Name", "Farm #"));
        builder.AddAttribute(14, "FilterMenuTemplate", TextFilter());
        builder.AddAttribute(15, "Template", (RenderFragment<object>)(context => FarmTemplate(context as FarmOperatorItemViewModel)));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(20);
        builder.AddAttribute(21, "Title", "Name Mobile Phone");
        // Filtering runs on Party.PartyContactSearchValue, while the cell shows the formatted name
        // above the mobile phone.
        builder.AddAttribute(22, "Field", "Party.PartyContactSearchValue");
        builder.AddAttribute(23, "Width", "225px");
        builder.AddAttribute(24, "HeaderTemplate", TwoLineHeader("Name", "Mobile Phone"));
        builder.AddAttribute(25, "FilterMenuTemplate", TextFilter());
        builder.AddAttribute(26, "Template", (RenderFragment<object>)(context => content =>
        {
            var item = context as FarmOperatorItemViewModel;
            content.OpenElement(0, "div");
            content.AddContent(1, item.PartyName.OrganizationAndNameWithCommaInParentheses);
            content.CloseElement();
            content.OpenElement(2, "div");
            content.AddContent(3, item.Dto.Party.MobilePhone);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(30);
        builder.AddAttribute(31, "Title", "Email");
        builder.AddAttribute(32, "Field", "Party.Email");
        // The explicit string FieldType tells the grid which filter operators apply to this path.
        builder.AddAttribute(33, "FieldType", typeof(string));
        builder.AddAttribute(34, "Filterable", true);
        builder.AddAttribute(35, "ShowFilterCellButtons", false);
        builder.AddAttribute(36, "Width", "220px");
        builder.AddAttribute(37, "FilterMenuTemplate", TextFilter());
        builder.AddAttribute(38, "Template", (RenderFragment<object>)(context => content =>
        {
            var item = context as FarmOperatorItemViewModel;
            content.OpenElement(0, "span");
            content.AddContent(1, item.Dto.Party.Email);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(40);
        // Filtering runs on GridCellSearchValue, while the cell prints three address lines. The
        // null-conditional reads leave a div empty when the party, the address or a line is
        // missing.
        builder.AddAttribute(41, "Field", "Party.Address.GridCellSearchValue");
        builder.AddAttribute(42, "Title", "Address");
        builder.AddAttribute(43, "Width", "267px");
        builder.AddAttribute(44, "FilterMenuTemplate", TextFilter());
        builder.AddAttribute(45, "Template", (RenderFragment<object>)(context => content =>
        {
            var item = context as FarmOperatorItemViewModel;
            content.OpenElement(0, "div");
            content.AddContent(1, item.Dto.Party?.Address?.AddressLine1);
            content.CloseElement();
            content.OpenElement(2, "div");
            content.AddContent(3, item.Dto.Party?.Address?.AddressLine2);
            content.CloseElement();
            content.OpenElement(4, "div");
            content.AddContent(5, item.Dto.Party?.Address?.AddressLine3);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(50);
        builder.AddAttribute(51, "Title", "Primary Operator");
        builder.AddAttribute(52, "Field", "PrimaryOperator");
        builder.AddAttribute(53, "Width", "220px");
        // This filter gets the yes/no options and receives the column's descriptor through the
        // cascading value built in CascadingFilter.
        builder.AddAttribute(54, "FilterMenuTemplate", CascadingFilter<FmBooleanDropDownListFilter>(BoolAsYesNos));
        builder.AddAttribute(55, "Template", (RenderFragment<object>)(context => content =>
        {
            var item = context as FarmOperatorItemViewModel;
            content.OpenElement(0, "span");
            content.AddContent(1, item.PrimaryOperator);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(60);
        builder.AddAttribute(61, "Title", "Operator %");
        builder.AddAttribute(62, "DisplayFormat", "{0:0.00000}");
        builder.AddAttribute(63, "Field", "OperatorPercent");
        builder.AddAttribute(64, "FieldType", typeof(decimal));
        builder.AddAttribute(65, "Width", "200px");
        // The range filter allows 0 to 100 with five decimals. It writes each new descriptor back
        // onto the context, which is how the grid applies it.
        builder.AddAttribute(66, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => content =>
        {
            content.OpenComponent<FmNumericRangeFilter>(0);
            // The backslash makes % a literal character, so 12.5 shows as 12.50000% instead of
            // being multiplied by 100.
            content.AddAttribute(1, "Format", "0.00000\\%");
            content.AddAttribute(2, "Decimals", 5);
            content.AddAttribute(3, "Min", 0m);
            content.AddAttribute(4, "Max", 100m);
            content.AddAttribute(5, "FilterDescriptor", context.FilterDescriptor);
            content.AddAttribute(6, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
            content.AddAttribute(7, "Context", context);
            content.AddAttribute(8, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
            content.CloseComponent();
        }));
        builder.AddAttribute(67, "Template", (RenderFragment<object>)(context => content =>
        {
            var item = context as FarmOperatorItemViewModel;
            content.OpenElement(0, "span");
            content.AddContent(1, item.Dto.OperatorPercent);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(70);
        builder.AddAttribute(71, "Title", "Arrangement Code");
        builder.AddAttribute(72, "Field", "ArrangementCode.Name");
        builder.AddAttribute(73, "FieldType", typeof(string));
        builder.AddAttribute(74, "Width", "220px");
        // The codes are passed as IEnumerable<LookupDto> for the lookup filter. Filtering uses
        // ArrangementCode.Name, while the cell shows the name above the code.
        builder.AddAttribute(75, "FilterMenuTemplate", CascadingFilter<FmLookupDropDownListFilter>((IEnumerable<LookupDto>)ArrangementCodes));
        builder.AddAttribute(76, "Template", (RenderFragment<object>)(context => content =>
        {
            var item = context as FarmOperatorItemViewModel;
            content.OpenElement(0, "span");
            content.AddContent(1, item.Dto.ArrangementCode.Name);
            content.CloseElement();
            content.AddMarkupContent(2, "<br>");
            content.OpenElement(3, "span");
            content.AddContent(4, item.Dto.ArrangementCode.Code);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(80);
        builder.AddAttribute(81, "Title", "1099 Required?");
        // Filtering uses Party.M1099, while the cell shows the view model's M1099 value.
        builder.AddAttribute(82, "Field", "Party.M1099");
        builder.AddAttribute(83, "Width", "150px");
        builder.AddAttribute(84, "FilterMenuTemplate", CascadingFilter<FmBooleanDropDownListFilter>(BoolAsYesNos));
        builder.AddAttribute(85, "Template", (RenderFragment<object>)(context => content =>
        {
            var item = context as FarmOperatorItemViewModel;
            content.OpenElement(0, "span");
            content.AddContent(1, item.M1099);
            content.CloseElement();
        }));
        builder.CloseComponent();

        // An untitled narrow column with no Field. It holds only each row's action menu.
        builder.OpenComponent<GridColumn>(90);
        builder.AddAttribute(91, "Width", "40px");
        // ActionsTemplate already has the shape of RenderFragment<object>, so the method group
        // converts directly.
        builder.AddAttribute(92, "Template", (RenderFragment<object>)ActionsTemplate);
        builder.CloseComponent();
    }

    /// <summary>
    /// Puts two labels in separate spans divided by a line break, matching the cells that stack two
    /// values.
    /// </summary>
    private static RenderFragment TwoLineHeader(string top, string bottom) => builder =>
    {
        builder.OpenElement(0, "span");
        builder.AddContent(1, top);
        builder.CloseElement();
        builder.AddMarkupContent(2, "<br>");
        builder.OpenElement(3, "span");
        builder.AddContent(4, bottom);
        builder.CloseElement();
    };

    /// <summary>
    /// Each call returns a new template. The text filter gets the current descriptor and sets its
    /// replacement back on the context.
    /// </summary>
    private static RenderFragment<FilterMenuTemplateContext> TextFilter() => context => builder =>
    {
        builder.OpenComponent<FmTextFieldFilter>(0);
        builder.AddAttribute(1, "FilterDescriptor", context.FilterDescriptor);
        builder.AddAttribute(2, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
        builder.CloseComponent();
    };

    /// <summary>
    /// The descriptor is cascaded under the name FilterDescriptor rather than passed as a
    /// parameter, so TFilter only receives it through a cascading parameter with that name. Data is
    /// typed object, so a mismatch with the filter's Data type appears only when it renders.
    /// </summary>
    private static RenderFragment<FilterMenuTemplateContext> CascadingFilter<TFilter>(object data) where TFilter : IComponent => context => builder =>
    {
        builder.OpenComponent<CascadingValue<CompositeFilterDescriptor>>(0);
        builder.AddAttribute(1, "Value", context.FilterDescriptor);
        builder.AddAttribute(2, "Name", "FilterDescriptor");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(inner =>
        {
            inner.OpenComponent<TFilter>(0);
            inner.AddAttribute(1, "Data", data);
            inner.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// The icon is picked in priority order: no OFAC info, then overridden, then error, then
    /// passed. A result that was an error and was then overridden shows the overridden icon.
    /// </summary>
    private static RenderFragment FarmTemplate(FarmOperatorItemViewModel item) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "operators-icon-container");
        var ofacInfo = item.Dto.OFACAccountInfo;
        if (ofacInfo == null)
        {
            builder.AddMarkupContent(2, "<i id=\"ofac-status\" class=\"fa fa-circle-minus\" title=\"Not yet checked against OFAC, press ‘Next’ to start query.\"></i>");
        }
        else if (ofacInfo.IsOverridden)
        {
            // Building this element in code sets the override message as an attribute value
            // instead of parsing it as markup.
            builder.OpenElement(3, "i");
            builder.AddAttribute(4, "id", "ofac-status");
            builder.AddAttribute(5, "class", "fa fa-rotate-right");
            builder.AddAttribute(6, "title", "Overriden: " + ofacInfo.OverrideMessage);
            builder.CloseElement();
        }
        else if (ofacInfo.IsError)
        {
            builder.AddMarkupContent(7, "<i class=\"far fa-times-circle\"></i>");
        }
        else
        {
            builder.AddMarkupContent(8, "<i class=\"far fa-check-circle\"></i>");
        }
        builder.OpenElement(9, "div");
        // The farm short name goes above the internal farm id.
        builder.AddContent(10, item.Dto.Farm.ShortName);
        builder.AddMarkupContent(11, " <br> ");
        builder.AddContent(12, item.Dto.Farm.InternalId);
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Builds a new action list for each row on every render. View OFAC Details appears whenever
    /// OFAC info exists, and Override OFAC only when that info is an error or overridden. Edit and
    /// Remove always come last. For example, a passed row gets View, Edit and Remove, an error row
    /// gets all four, and an unchecked row gets only Edit and Remove.
    /// </summary>
    private RenderFragment ActionsTemplate(object context) => builder =>
    {
        var item = context as FarmOperatorItemViewModel;
        var actions = new List<ContextMenuItem>();
        if (item.Dto.OFACAccountInfo != null)
        {
            actions.Add(ViewOfacDetails);
            if (item.Dto.OFACAccountInfo.IsError || item.Dto.OFACAccountInfo.IsOverridden)
            {
                actions.Add(OverrideOFAC);
            }
        }
        actions.AddRange(ContextMenuActions);
        builder.OpenComponent<ContextMenu>(0);
        builder.AddAttribute(1, "Item", context);
        builder.AddAttribute(2, "Actions", actions);
        builder.CloseComponent();
    };
}
