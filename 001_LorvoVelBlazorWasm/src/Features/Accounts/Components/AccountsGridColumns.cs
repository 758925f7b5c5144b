/*
 * Blazor component that emits the Telerik grid columns for the accounts list, built by hand in
 * BuildRenderTree rather than in Razor markup. It must sit inside a grid whose rows are
 * AccountsGridItemViewModel, because each cell template casts the row to that type.
 * OnInitializedAsync loads the account statuses for the status filter and builds the context menu
 * from the three callback parameters, and the column templates read these fields when they render.
 * Each helper wraps its column in a region keyed by the sequence number BuildRenderTree passes in,
 * so inner sequence numbers can restart at 0 without clashing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using LorvoVel.BlazorWasm.Features.Accounts.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Features.Accounts.Components;

public class AccountsGridColumns : ComponentBase
{
    [Inject]
    LookupService LookupService { get; set; }

    /// <summary>
    /// Starts as an empty list so the status filter has data to bind to before OnInitializedAsync
    /// finishes.
    /// </summary>
    public IEnumerable<LookupDto> Statuses { get; set; } = new List<LookupDto>();
    /// <summary>
    /// Null until OnInitializedAsync sets it. It captures the callback values present at
    /// initialization, so later changes to those parameters are not reflected in the menu.
    /// </summary>
    protected List<ContextMenuItem> ContextMenuActions { get; set; }

    [Parameter]
    [EditorRequired]
    public Action<object> OnItemView { get; set; }

    [Parameter]
    [EditorRequired]
    public Action<object> OnItemEdit { get; set; }

    [Parameter]
    [EditorRequired]
    public Action<object> OnAddFarm { get; set; }

    protected override async Task OnInitializedAsync()
    {
        var lookups = await LookupService.GetLookupsAsync();
        Statuses = lookups.AccountStatuses;

        // Entries appear in this order, and each action is one of the callback parameters, called
        // with the row passed to the ContextMenu in AddContextMenuColumn.
        ContextMenuActions = new List<ContextMenuItem>()
        {
            new ContextMenuItem() {Text = "View", Action = OnItemView},
            new ContextMenuItem() {Text = "Edit", Action = OnItemEdit},
            new ContextMenuItem() {Text = "Add Farm", Action = OnAddFarm}
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // One tooltip serves every element with id account-notes, which are the info icons the
        // notes column renders, each carrying its note in the title attribute.
        builder.OpenComponent<TelerikTooltip>(0);
        builder.AddAttribute(1, "TargetSelector", "#account-notes");
        builder.AddAttribute(2, "Position", TooltipPosition.Right);
        builder.AddAttribute(3, "ShowOn", TooltipShowEvent.Hover);
        builder.CloseComponent();

        // These region sequence numbers must stay constant and distinct per call site so the
        // renderer matches each column across renders.
        AddAccountNameColumn(builder, 10);
        AddCurrencyColumn(builder, 20, "Cash", "Cash");
        AddCurrencyColumn(builder, 21, "Invested Cash", "InvestedCash");
        AddCurrencyColumn(builder, 22, "Total Cash", "TotalCash");
        AddCurrencyColumn(builder, 23, "Future Dated", "FutureDated");
        AddStatusColumn(builder, 30);
        AddNotesColumn(builder, 40);
        AddContextMenuColumn(builder, 50);
    }

    private static void AddAccountNameColumn(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Field", "ShortName");
        builder.AddAttribute(2, "Width", "417px");
        // The two-line header matches the two-line cell below it: short name on top, internal id
        // underneath.
        builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(0, "<span>Account Name</span>\n<br>\n<span>Account #</span>");
        }));
        // The text filter edits a CompositeFilterDescriptor, and assigning the new value back to
        // context.FilterDescriptor is how the grid's filter menu receives the change.
        builder.AddAttribute(4, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filter =>
        {
            filter.OpenComponent<FmTextFieldFilter>(0);
            filter.AddAttribute(1, "FilterDescriptor", context.FilterDescriptor);
            filter.AddAttribute(2, "FilterDescriptorChanged", (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
            filter.CloseComponent();
        }));
        builder.AddAttribute(5, "Template", (RenderFragment<object>)(item => cell =>
        {
            // The cast is forced with !, so a row of any other type throws NullReferenceException
            // here.
            AccountOutDto dto = (item as AccountsGridItemViewModel)!.Dto;
            // For an account with Id 42 the name links to /account/42/edit/review, the same page
            // the View action opens.
            string relativeUri = $"/account/{dto.Id}/edit/review";

            cell.OpenComponent<NavLink>(0);
            cell.AddAttribute(1, "href", relativeUri);
            cell.AddAttribute(2, "class", "link");
            cell.AddAttribute(3, "ChildContent", (RenderFragment)(link => link.AddContent(0, dto.ShortName)));
            cell.CloseComponent();
            cell.AddMarkupContent(4, "\n<br>\n");
            cell.OpenElement(5, "span");
            cell.AddContent(6, dto.InternalId);
            cell.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Used for all four cash columns. Each field name matches an AccountsGridItemViewModel
    /// property that yields 0 when the balance is missing. Values use the {0:C} currency format of
    /// the current culture, and these columns cannot be filtered or sorted.
    /// </summary>
    private static void AddCurrencyColumn(RenderTreeBuilder builder, int sequence, string title, string field)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "DisplayFormat", "{0:C}");
        builder.AddAttribute(2, "Title", title);
        builder.AddAttribute(3, "Field", field);
        builder.AddAttribute(4, "Width", "247px");
        builder.AddAttribute(5, "Filterable", false);
        builder.AddAttribute(6, "Sortable", false);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Not static, because the filter template reads the instance's Statuses list.
    /// </summary>
    private void AddStatusColumn(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Title", "Status");
        // Field is the nested AccountStatus.Name path, so filtering and sorting act on the status
        // name. FieldType states explicitly that the column holds strings.
        builder.AddAttribute(2, "Field", "AccountStatus.Name");
        builder.AddAttribute(3, "FieldType", typeof(string));
        builder.AddAttribute(4, "Width", "247px");
        builder.AddAttribute(5, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filter =>
        {
            // The dropdown receives the descriptor as a cascading value named FilterDescriptor,
            // not as a direct parameter. Statuses is read when the menu renders, so it shows
            // whatever OnInitializedAsync loaded.
            filter.OpenComponent<CascadingValue<CompositeFilterDescriptor>>(0);
            filter.AddAttribute(1, "Value", context.FilterDescriptor);
            filter.AddAttribute(2, "Name", "FilterDescriptor");
            filter.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<FmLookupDropDownListFilter>(0);
                content.AddAttribute(1, "Data", Statuses);
                content.CloseComponent();
            }));
            filter.CloseComponent();
        }));
        builder.AddAttribute(6, "Template", (RenderFragment<object>)(item => cell =>
        {
            AccountOutDto dto = (item as AccountsGridItemViewModel)!.Dto;

            cell.OpenElement(0, "span");
            // The ?. leaves the span empty when an account has no status.
            cell.AddContent(1, dto.AccountStatus?.Name);
            cell.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddNotesColumn(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Filterable", false);
        builder.AddAttribute(2, "Sortable", false);
        builder.AddAttribute(3, "Width", "42px");
        builder.AddAttribute(4, "Template", (RenderFragment<object>)(item => cell =>
        {
            AccountsGridItemViewModel account = (item as AccountsGridItemViewModel)!;

            // Accounts without notes get an empty cell, so only rows that have notes show an icon
            // for the tooltip to attach to.
            if (!string.IsNullOrEmpty(account.Dto.Notes))
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "circle");
                cell.OpenElement(2, "i");
                cell.AddAttribute(3, "id", "account-notes");
                cell.AddAttribute(4, "class", "fa fa-info");
                cell.AddAttribute(5, "aria-hidden", "true");
                cell.AddAttribute(6, "title", account.Dto.Notes);
                cell.CloseElement();
                cell.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Not static, because every row shares the ContextMenuActions list. The row item is passed
    /// separately so each action knows which account it applies to.
    /// </summary>
    private void AddContextMenuColumn(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Width", "46px");
        builder.AddAttribute(2, "Template", (RenderFragment<object>)(item => cell =>
        {
            cell.OpenComponent<ContextMenu>(0);
            cell.AddAttribute(1, "Item", item);
            cell.AddAttribute(2, "Actions", ContextMenuActions);
            cell.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
