/*
 * Builds the column set of a Telerik grid of taxable acreage rows as a child component that writes
 * its columns straight into the render tree instead of using markup. The output is one tooltip and
 * eleven GridColumn components, each emitted through AddColumn with header, filter-menu and cell
 * templates from small factory methods. SetParametersAsync checks the four required parameters
 * before the lifecycle runs. OnInitializedAsync then turns the three callbacks into the
 * context-menu action list, which the last column hands to every row. Cell templates receive the
 * grid's row as object and cast it to TaxableAcreageGridItemViewModel.
 */
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Features.TaxableAcreages.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Features.TaxableAcreages.Components;

public class TaxableAcreageGridColumns : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public Action<object> OnItemEdit { get; set; }

    [Parameter]
    [EditorRequired]
    public Action<object> OnItemDelete { get; set; }
    
    [Parameter]
    [EditorRequired]
    public Action<object> OnAddTaxBill { get; set; }
    
    [Parameter]
    [EditorRequired]
    public ObservableCollection<TaxableAcreageListViewModel.StatesFilterListItem> States { get; set; }
    
    /// <summary>
    /// Built once in OnInitializedAsync from the callback delegates held at that moment, and shared
    /// by every row's context menu.
    /// </summary>
    List<ContextMenuItem> ContextMenuActions { get; set; }

    /// <summary>
    /// Parameters are copied onto the properties here, so the base call gets ParameterView.Empty
    /// and assigns nothing again. It still runs initialization, OnParametersSet and rendering. The
    /// checks repeat on every parameter update from the parent.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if(OnItemEdit == null)
        {
            throw new InvalidOperationException($"TaxableAcreageGridColumns requires a OnItemEdit parameter.");
        }
        
        if(OnItemDelete == null)
        {
            throw new InvalidOperationException($"TaxableAcreageGridColumns requires a OnItemDelete parameter.");
        }

        if(OnAddTaxBill == null)
        {
            throw new InvalidOperationException($"TaxableAcreageGridColumns requires a OnAddTaxBill parameter.");
        }
        
        if(States == null)
        {
            throw new InvalidOperationException($"TaxableAcreageGridColumns requires a States parameter.");
        }

        return base.SetParametersAsync(ParameterView.Empty);
    }
    
    protected override async Task OnInitializedAsync ( )
    {
        // List order sets the menu order, and each entry's Action receives the row object the menu
        // was opened for.
        ContextMenuActions = new()
        {
            new()
            {
                Text = "Edit", Action = OnItemEdit
            },
            new()
            {
                Text = "Add Tax Bill", Action = OnAddTaxBill
            },
            new()
            {
                Text = "Remove", Action = OnItemDelete
            }
        };


        // Awaiting a completed task finishes synchronously, so the list exists before the first
        // render reaches the context-menu column.
        await Task.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 3 are used here, and the columns start at 10. One tooltip serves
        // every icon whose id matches the selector, so each row's legal-description icon shares
        // it.
        builder.OpenComponent<TelerikTooltip>(0);
        builder.AddAttribute(1, "TargetSelector", "#ta-legal-description");
        builder.AddAttribute(2, "Position", TooltipPosition.Bottom);
        builder.AddAttribute(3, "ShowOn", TooltipShowEvent.Hover);
        builder.CloseComponent();

        // Field drives sorting and filtering on the account short name, while the cell shows two
        // values: a link to the row's review URL above the account's InternalId.
        AddColumn(builder, 10, "Account.ShortName", null, "417px",
            TwoLineHeader("Account Name", "Account #"),
            TextFilter(),
            ItemTemplate((b, item) =>
            {
                b.OpenComponent<NavLink>(0);
                b.AddAttribute(1, "href", item.AccountReviewUrl);
                b.AddAttribute(2, "class", "link");
                b.AddAttribute(3, "ChildContent", (RenderFragment)(link => link.AddContent(0, item.Dto.Account.ShortName)));
                b.CloseComponent();
                b.AddMarkupContent(4, "<br>");
                b.OpenElement(5, "span");
                b.AddContent(6, item.Dto.Account.InternalId);
                b.CloseElement();
            }));

        AddColumn(builder, 20, "Farm.ShortName", null, "160px",
            TwoLineHeader("Farm Name", "Farm #"),
            TextFilter(),
            TwoLineTemplate(a => a.Farm.ShortName, a => a.Farm.InternalId));

        AddColumn(builder, 30, "ParcelNumber", "Parcel #", "160px",
            null,
            TextFilter(),
            SpanTemplate(a => a.Dto.ParcelNumber));

        // Three decimals with this format show a value of 1234.5 as 1,234.500 in the range inputs.
        AddColumn(builder, 40, "NumberOfAcres", "# of Acres", "160px",
            null,
            NumericRangeFilter("#,##0.000", 3),
            SpanTemplate(a => a.Dto.NumberOfAcres));

        // A null format means AddColumn-style omission: no Format attribute is set, leaving the
        // filter's default, and Decimals 0 restricts the range to whole numbers.
        AddColumn(builder, 50, "Section", "Section", "160px",
            null,
            NumericRangeFilter(null, 0),
            SpanTemplate(a => a.Dto.Section));

        AddColumn(builder, 60, "TownshipName", null, "220px",
            TwoLineHeader("Township Name", "Township #"),
            TextFilter(),
            TwoLineTemplate(a => a.Dto.TownshipName, a => a.Dto.TownshipNumber));

        AddColumn(builder, 70, "Range", "Range", "160px",
            null,
            TextFilter(),
            SpanTemplate(a => a.Dto.Range));

        AddColumn(builder, 80, "CountyParty.OrgName", "County", "220px",
            null,
            TextFilter(),
            SpanTemplate(a => a.CountyParty?.OrgName));

        // StatesFilter is the only filter factory that reads instance state, because its choices
        // come from the States parameter.
        AddColumn(builder, 90, "State.Name", "State", "115px",
            null,
            StatesFilter(),
            SpanTemplate(a => a.Dto.State?.Name));

        // This column has no Field and no filter menu, so it is not bound to data. It renders the
        // info icon only when the row has a non-empty legal description, whose text goes into the
        // title the tooltip reads.
        AddColumn(builder, 100, null, null, "42px",
            null,
            null,
            ItemTemplate((b, a) =>
            {
                if (!string.IsNullOrEmpty(a.Dto.LegalDescription))
                {
                    b.OpenElement(0, "div");
                    b.AddAttribute(1, "class", "circle");
                    b.OpenElement(2, "i");
                    b.AddAttribute(3, "id", "ta-legal-description");
                    b.AddAttribute(4, "class", "fa fa-info");
                    b.AddAttribute(5, "aria-hidden", "true");
                    b.AddAttribute(6, "title", a.Dto.LegalDescription);
                    b.CloseElement();
                    b.CloseElement();
                }
            }));

        // The template passes the raw row object to ContextMenu without casting, and the menu
        // invokes the chosen action with it.
        AddColumn(builder, 110, null, null, "46px",
            null,
            null,
            context => b =>
            {
                b.OpenComponent<Shared.Components.ContextMenu.ContextMenu>(0);
                b.AddAttribute(1, "Item", context);
                b.AddAttribute(2, "Actions", ContextMenuActions);
                b.CloseComponent();
            });
    }

    /// <summary>
    /// OpenRegion gives each column its own sequence space, so the inner numbers 0 to 6 can repeat
    /// across columns without clashing in the diff. Null field, title, header or filter arguments
    /// simply leave that attribute unset.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string field, string title, string width,
        RenderFragment headerTemplate, RenderFragment<FilterMenuTemplateContext> filterMenuTemplate, RenderFragment<object> template)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        if (field != null)
        {
            builder.AddAttribute(1, "Field", field);
        }
        if (title != null)
        {
            builder.AddAttribute(2, "Title", title);
        }
        builder.AddAttribute(3, "Width", width);
        if (headerTemplate != null)
        {
            builder.AddAttribute(4, "HeaderTemplate", headerTemplate);
        }
        if (filterMenuTemplate != null)
        {
            builder.AddAttribute(5, "FilterMenuTemplate", filterMenuTemplate);
        }
        builder.AddAttribute(6, "Template", template);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the two header lines as separate spans divided by a line break.
    /// </summary>
    private static RenderFragment TwoLineHeader(string firstLine, string secondLine) => builder =>
    {
        builder.OpenElement(0, "span");
        builder.AddContent(1, firstLine);
        builder.CloseElement();
        builder.AddMarkupContent(2, "<br>");
        builder.OpenElement(3, "span");
        builder.AddContent(4, secondLine);
        builder.CloseElement();
    };

    /// <summary>
    /// Writing the changed descriptor back into the context is what lets the grid's filter menu
    /// apply the user's text filter.
    /// </summary>
    private static RenderFragment<FilterMenuTemplateContext> TextFilter() => context => builder =>
    {
        builder.OpenComponent<FmTextFieldFilter>(0);
        builder.AddAttribute(1, "FilterDescriptor", context.FilterDescriptor);
        builder.AddAttribute(2, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
        builder.CloseComponent();
    };

    private static RenderFragment<FilterMenuTemplateContext> NumericRangeFilter(string format, int decimals) => context => builder =>
    {
        builder.OpenComponent<FmNumericRangeFilter>(0);
        if (format != null)
        {
            builder.AddAttribute(1, "Format", format);
        }
        builder.AddAttribute(2, "Decimals", decimals);
        // Min of zero keeps the range filter from accepting negative bounds.
        builder.AddAttribute(3, "Min", decimal.Zero);
        builder.AddAttribute(4, "FilterDescriptor", context.FilterDescriptor);
        builder.AddAttribute(5, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
        builder.AddAttribute(6, "Context", context);
        builder.AddAttribute(7, "ContextChanged", (Action<FilterMenuTemplateContext>)(value => context = value));
        builder.CloseComponent();
    };

    /// <summary>
    /// Field matches the column's own "State.Name" path, and the single Or operator makes several
    /// checked states combine as any-of.
    /// </summary>
    private RenderFragment<FilterMenuTemplateContext> StatesFilter() => context => builder =>
    {
        builder.OpenComponent<FmCheckBoxListFilter>(0);
        builder.AddAttribute(1, "Data", (IEnumerable<object>)States);
        builder.AddAttribute(2, "Field", "State.Name");
        builder.AddAttribute(3, "LogicalOperators", new List<FilterCompositionLogicalOperator> { FilterCompositionLogicalOperator.Or });
        builder.AddAttribute(4, "FilterDescriptor", context.FilterDescriptor);
        builder.AddAttribute(5, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
        builder.CloseComponent();
    };

    /// <summary>
    /// The as cast gives null for a row of another type, and the render delegates passed here
    /// dereference the item without checking.
    /// </summary>
    private static RenderFragment<object> ItemTemplate(Action<RenderTreeBuilder, TaxableAcreageGridItemViewModel> render) =>
        context => builder => render(builder, context as TaxableAcreageGridItemViewModel);

    /// <summary>
    /// Wraps one value from the row in a span; AddContent takes the object as is, so a null such as
    /// a missing county renders as empty.
    /// </summary>
    private static RenderFragment<object> SpanTemplate(Func<TaxableAcreageGridItemViewModel, object> value) =>
        ItemTemplate((builder, item) =>
        {
            builder.OpenElement(0, "span");
            builder.AddContent(1, value(item));
            builder.CloseElement();
        });

    /// <summary>
    /// Stacks two row values in separate divs, unlike the header, which uses spans and a line
    /// break.
    /// </summary>
    private static RenderFragment<object> TwoLineTemplate(Func<TaxableAcreageGridItemViewModel, object> firstLine, Func<TaxableAcreageGridItemViewModel, object> secondLine) =>
        ItemTemplate((builder, item) =>
        {
            builder.OpenElement(0, "div");
            builder.AddContent(1, firstLine(item));
            builder.CloseElement();
            builder.OpenElement(2, "div");
            builder.AddContent(3, secondLine(item));
            builder.CloseElement();
        });
}
