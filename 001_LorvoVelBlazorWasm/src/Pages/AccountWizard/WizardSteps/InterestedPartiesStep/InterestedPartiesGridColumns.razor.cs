/*
 * Builds the interested-party grid's columns as a Blazor component whose render tree holds only
 * Telerik GridColumn components, so it is meant to sit inside a grid's column area. On
 * initialization it makes one Edit/Remove context menu from the parent's two callbacks and loads
 * lookup lists through LookupService. Those lists later feed the dropdown filter menus of the type
 * and status columns. BuildRenderTree then emits seven columns in a fixed order. Each cell
 * template casts the row object to InterestedPartyGridItemViewModel, and the text columns share
 * the TextFilter fragment while the lookup columns use LookupFilter.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.InterestedPartiesStep;

public class InterestedPartiesGridColumns : ComponentBase
{
    /// <summary>
    /// Built once in OnInitializedAsync and handed to every row's ContextMenu in the last column,
    /// so all rows share the same two actions.
    /// </summary>
    private List<ContextMenuItem> ContextMenuActions { get; set; }

    [Parameter, EditorRequired]
    public Action<object> OnItemEdit { get; set; }

    [Parameter, EditorRequired]
    public Action<object> OnItemDelete { get; set; }

    [Inject] private LookupService LookupService { get; set; }

    /// <summary>
    /// Both lists start empty so a filter menu rendered before the lookups arrive gets an empty
    /// list rather than null; they are replaced, not filled in, once loading ends.
    /// </summary>
    private ICollection<LookupWithEnableDto> _interestedPartyTypes = new List<LookupWithEnableDto>();
    private ICollection<LookupDto> _partyStatuses = new List<LookupDto>();

    protected override async Task OnInitializedAsync()
    {
        // Set before the await because Blazor can render while the lookup call is still pending,
        // and the action column would otherwise see a null list.
        ContextMenuActions = new List<ContextMenuItem>()
        {
            new()
            {
                Text = "Edit",
                Action = OnItemEdit
            },
            new()
            {
                Text = "Remove",
                Action = OnItemDelete
            }
        };
        // After this await finishes, Blazor re-renders; the filter lambdas read the fields when
        // they run, so they pick up the new lists.
        var lookups = await LookupService.GetLookupsAsync();

        _interestedPartyTypes = lookups.InterestedPartyTypes.ToList();
        _partyStatuses = lookups.PartyStatuses.ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers go in blocks of ten per column (0, 10, 20 … 60) so each column's
        // attributes keep their own stable range; keep new numbers constant and rising inside a
        // block.
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Title", "Name Mobile Number");
        // Sorting and filtering act on this Field path, while the Template below shows
        // NamedPartyName and MobilePhone instead.
        builder.AddAttribute(2, "Field", "NamedParty.PartyContactSearchValue");
        builder.AddAttribute(3, "Width", "320px");
        // Replaces the Title text with a two-line header; Title still gives the column a plain
        // name.
        builder.AddAttribute(4, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(0, "<span>Name</span>\n<br>\n<span>Mobile Number</span>");
        }));
        builder.AddAttribute(5, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)TextFilter);
        builder.AddAttribute(6, "Template", (RenderFragment<object>)(context => cell =>
        {
            // The template expects every row to be this view model; `as` gives null for any other
            // type.
            var item = context as InterestedPartyGridItemViewModel;
            cell.OpenElement(0, "div");
            cell.AddContent(1, item.NamedPartyName.OrganizationAndNameWithCommaInParentheses);
            cell.CloseElement();
            cell.OpenElement(2, "div");
            cell.AddContent(3, item.MobilePhone);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(10);
        builder.AddAttribute(11, "Title", "Email");
        builder.AddAttribute(12, "Field", "NamedParty.Email");
        builder.AddAttribute(13, "FieldType", typeof(string));
        builder.AddAttribute(14, "Filterable", true);
        builder.AddAttribute(15, "ShowFilterCellButtons", false);
        builder.AddAttribute(16, "Width", "320px");
        builder.AddAttribute(17, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)TextFilter);
        builder.AddAttribute(18, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as InterestedPartyGridItemViewModel;
            cell.OpenElement(0, "span");
            // With a null NamedParty, the null-conditional yields null and the span renders empty.
            cell.AddContent(1, item.NamedParty?.Email);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(20);
        builder.AddAttribute(21, "Field", "NamedParty.Address.GridCellSearchValue");
        builder.AddAttribute(22, "Title", "Address");
        builder.AddAttribute(23, "Width", "320px");
        builder.AddAttribute(24, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)TextFilter);
        builder.AddAttribute(25, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as InterestedPartyGridItemViewModel;
            cell.OpenElement(0, "div");
            // Address is dereferenced directly, so each row must carry one; each of the three
            // lines gets its own div.
            cell.AddContent(1, item.Address.AddressLine1);
            cell.CloseElement();
            cell.OpenElement(2, "div");
            cell.AddContent(3, item.Address.AddressLine2);
            cell.CloseElement();
            cell.OpenElement(4, "div");
            cell.AddContent(5, item.Address.AddressLine3);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(30);
        builder.AddAttribute(31, "Title", "Interested Party Type");
        builder.AddAttribute(32, "Field", "Type.Name");
        builder.AddAttribute(33, "FieldType", typeof(string));
        builder.AddAttribute(34, "Width", "320px");
        // The lambda runs when the filter menu renders, so it reads whatever list the field holds
        // at that moment, including the one loaded after initialization.
        builder.AddAttribute(35, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context =>
            LookupFilter(context, (IEnumerable<LookupDto>)_interestedPartyTypes)));
        builder.AddAttribute(36, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as InterestedPartyGridItemViewModel;
            cell.OpenElement(0, "span");
            // With a null Type, the null-conditional leaves the cell empty.
            cell.AddContent(1, ((LookupDto)item.Type)?.Name);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(40);
        builder.AddAttribute(41, "Title", "1099 Required?");
        builder.AddAttribute(42, "Field", "NamedParty.M1099");
        // A bool column with no FilterMenuTemplate uses the grid's own filter menu.
        builder.AddAttribute(43, "FieldType", typeof(bool));
        builder.AddAttribute(44, "Filterable", true);
        builder.AddAttribute(45, "ShowFilterCellButtons", false);
        builder.AddAttribute(46, "Width", "300px");
        builder.AddAttribute(47, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as InterestedPartyGridItemViewModel;
            cell.OpenElement(0, "span");
            // Shows the row's M1099 value, while filtering and sorting use NamedParty.M1099.
            cell.AddContent(1, item.M1099);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(50);
        builder.AddAttribute(51, "Title", "Status");
        builder.AddAttribute(52, "Field", "NamedParty.Status.Name");
        builder.AddAttribute(53, "FieldType", typeof(string));
        builder.AddAttribute(54, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context =>
            LookupFilter(context, _partyStatuses)));
        builder.AddAttribute(55, "Template", (RenderFragment<object>)(context => cell =>
        {
            var item = context as InterestedPartyGridItemViewModel;
            cell.OpenElement(0, "span");
            // Status is dereferenced directly, so each row needs a non-null Status.
            cell.AddContent(1, item.Status.Name);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Action column with no Field or Title, so the grid has nothing to sort or filter on here.
        builder.OpenComponent<GridColumn>(60);
        builder.AddAttribute(61, "Width", "46px");
        builder.AddAttribute(62, "Template", (RenderFragment<object>)(context => cell =>
        {
            cell.OpenComponent<ContextMenu>(0);
            // Passes the row and the shared action list, so each menu can hand the row to
            // OnItemEdit or OnItemDelete.
            cell.AddAttribute(1, "Item", context);
            cell.AddAttribute(2, "Actions", ContextMenuActions);
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Passes the menu's current descriptor down, and its change callback writes the new descriptor
    /// back onto the context, which the grid reads when applying the filter.
    /// </summary>
    private static RenderFragment TextFilter(FilterMenuTemplateContext context) => filter =>
    {
        filter.OpenComponent<FmTextFieldFilter>(0);
        filter.AddAttribute(1, "FilterDescriptor", context.FilterDescriptor);
        filter.AddAttribute(2, "FilterDescriptorChanged",
            (Action<CompositeFilterDescriptor>)(value => context.FilterDescriptor = value));
        filter.CloseComponent();
    };

    /// <summary>
    /// Unlike TextFilter, the descriptor goes down as a cascading value named "FilterDescriptor"
    /// and no change callback is wired, so the dropdown works on the same descriptor instance the
    /// context holds.
    /// </summary>
    private static RenderFragment LookupFilter(FilterMenuTemplateContext context, IEnumerable<LookupDto> data) => filter =>
    {
        filter.OpenComponent<CascadingValue<CompositeFilterDescriptor>>(0);
        filter.AddAttribute(1, "Value", context.FilterDescriptor);
        filter.AddAttribute(2, "Name", "FilterDescriptor");
        filter.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<FmLookupDropDownListFilter>(0);
            content.AddAttribute(1, "Data", data);
            content.CloseComponent();
        }));
        filter.CloseComponent();
    };
}
