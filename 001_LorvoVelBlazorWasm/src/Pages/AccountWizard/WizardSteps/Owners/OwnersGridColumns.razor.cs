/*
 * Supplies the columns of an owners grid as a Blazor component that builds its render tree in code
 * instead of markup. OnInitializedAsync turns the callback parameters into context menu items and
 * loads owner type and management capacity lookups through LookupService. BuildRenderTree then
 * emits one tooltip and eight GridColumn components, whose cell templates cast each row to
 * OwnerGridItemViewModel. Filter menus come from two static helpers, a text filter and a lookup
 * drop-down filter fed with the loaded lists. Each owner's OFAC info decides both the status icon
 * in the first column and the menu entries in the last one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using LorvoVel.BlazorWasm.ViewModels.Shared.Grids;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Owners;

public class OwnersGridColumns : ComponentBase
{
    /// <summary>
    /// Actions shared by every row, currently only Edit; the two OFAC items are kept apart so the
    /// action column can add them per row.
    /// </summary>
    private List<ContextMenuItem> ContextMenuActions { get; set; }
    private ContextMenuItem ViewOfacDetails { get; set; }
    private ContextMenuItem OverrideOfac { get; set; }
    [Inject] private LookupService LookupService { init; get; }
    [Inject] private OwnerService OwnerService { init; get; }

    /// <summary>
    /// Edit, View OFAC Details and Override OFAC copy these delegates once, in OnInitializedAsync,
    /// so a later change to those three parameters does not reach the menu; Remove reads
    /// OnItemDelete on every render.
    /// </summary>
    [Parameter, EditorRequired] public Action<object> OnItemEdit { get; set; } = default!;
    [Parameter, EditorRequired] public Action<object> OnItemDelete { get; set; } = default!;
    [Parameter, EditorRequired] public Action<object> OnViewOFACResults { get; set; } = default!;
    [Parameter, EditorRequired] public Action<object> OnOverrideOFAC { get; set; } = default!;

    /// <summary>
    /// Both lists start empty so the lookup filter templates get non-null data when a render runs
    /// before the lookups arrive.
    /// </summary>
    private IEnumerable<LookupWithEnableDto> _ownerTypes = new List<LookupWithEnableDto>();
    private IEnumerable<ManagementCapacityDto> _managementCapacities = new List<ManagementCapacityDto>();

    protected override async Task OnInitializedAsync()
    {
        ViewOfacDetails = new ContextMenuItem() { Text = "View OFAC Details", Action = OnViewOFACResults! };
        OverrideOfac = new ContextMenuItem() { Text = "Override OFAC", Action = OnOverrideOFAC! };
        ContextMenuActions = new List<ContextMenuItem> {
            new () { Text = "Edit", Action = OnItemEdit! },
        };
        // Awaiting lets the first render run with the empty lists; Blazor renders again once this
        // task completes, and that pass hands the loaded lists to the filter templates.
        var lookups = await LookupService.GetLookupsAsync();
        _ownerTypes = lookups.OwnerTypes;
        _managementCapacities = lookups.ManagementCapacities;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // One tooltip serves the status icons through the #ofac-status selector; the not-checked
        // and overridden icons carry that id and a title, and the error and passed icons carry
        // neither.
        builder.OpenComponent<TelerikTooltip>(0);
        builder.AddAttribute(1, "TargetSelector", "#ofac-status");
        builder.AddAttribute(2, "Position", TooltipPosition.Bottom);
        builder.AddAttribute(3, "ShowOn", TooltipShowEvent.Hover);
        builder.CloseComponent();

        // Filtering and sorting use the combined PartyContactSearchValue, while the cell shows
        // name and mobile on separate lines and the header template splits the title to match.
        builder.OpenComponent<GridColumn>(10);
        builder.AddAttribute(11, "Title", "Owner Name Mobile Number");
        builder.AddAttribute(12, "Field", "OwnerParty.PartyContactSearchValue");
        builder.AddAttribute(13, "Width", "225px");
        builder.AddAttribute(14, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(0, "<span>Owner Name</span>\n        <br>\n        ");
            header.AddMarkupContent(1, "<span>Mobile Number</span>");
        }));
        builder.AddAttribute(15, "FilterMenuTemplate", TextFilterTemplate());
        builder.AddAttribute(16, "Template", (RenderFragment<object>)(context => cell =>
        {
            var owner = context as OwnerGridItemViewModel;
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "owners-icon-container");
            // The OFAC state is tested in order: no info means not checked; IsOverridden is tested
            // before IsError, so an overridden owner that also has IsError set shows the rotate
            // icon, not the error icon; otherwise a check icon.
            if (owner.Dto.OFACAccountInfo == null)
            {
                cell.AddMarkupContent(2, "<i id=\"ofac-status\" class=\"fa fa-circle-minus\" title=\"Not yet checked against OFAC, press ‘Next’ to start query.\"></i>");
            }
            else if (owner.Dto.OFACAccountInfo.IsOverridden)
            {
                cell.OpenElement(3, "i");
                cell.AddAttribute(4, "id", "ofac-status");
                cell.AddAttribute(5, "class", "fa fa-rotate-right");
                // The title text, override prefix plus OverrideMessage, is what the hover tooltip
                // shows for this icon.
                cell.AddAttribute(6, "title", "Overriden: " + owner.Dto.OFACAccountInfo.OverrideMessage);
                cell.CloseElement();
            }
            else if (owner.Dto.OFACAccountInfo.IsError)
            {
                cell.AddMarkupContent(7, "<i class=\"far fa-times-circle\"></i>");
            }
            else
            {
                cell.AddMarkupContent(8, "<i class=\"far fa-check-circle\"></i>");
            }
            // Name and mobile number sit in two stacked divs inside an inner div after the icon,
            // all wrapped by the outer container div.
            cell.OpenElement(9, "div");
            cell.OpenElement(10, "div");
            cell.AddContent(11, owner.OwnerName.OrganizationAndNameWithCommaInParentheses);
            cell.CloseElement();
            cell.OpenElement(12, "div");
            cell.AddContent(13, owner.MobilePhone);
            cell.CloseElement();
            cell.CloseElement();
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // The null-conditional on OwnerParty renders an empty span when the owner has no party.
        builder.OpenComponent<GridColumn>(20);
        builder.AddAttribute(21, "Title", "Email");
        builder.AddAttribute(22, "Field", "OwnerParty.Email");
        builder.AddAttribute(23, "FieldType", typeof(string));
        builder.AddAttribute(24, "Filterable", true);
        builder.AddAttribute(25, "ShowFilterCellButtons", false);
        builder.AddAttribute(26, "Width", "220px");
        builder.AddAttribute(27, "FilterMenuTemplate", TextFilterTemplate());
        builder.AddAttribute(28, "Template", (RenderFragment<object>)(context => cell =>
        {
            var owner = context as OwnerGridItemViewModel;
            cell.OpenElement(0, "span");
            cell.AddContent(1, owner.OwnerParty?.Email);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Filtering uses GridCellSearchValue, while the cell shows the three address lines, each
        // in its own div, so empty lines still take a div.
        builder.OpenComponent<GridColumn>(30);
        builder.AddAttribute(31, "Title", "Address");
        builder.AddAttribute(32, "Field", "OwnerParty.Address.GridCellSearchValue");
        builder.AddAttribute(33, "Width", "267px");
        builder.AddAttribute(34, "FilterMenuTemplate", TextFilterTemplate());
        builder.AddAttribute(35, "Template", (RenderFragment<object>)(context => cell =>
        {
            var owner = context as OwnerGridItemViewModel;
            cell.OpenElement(0, "div");
            cell.AddContent(1, owner.Address.AddressLine1);
            cell.CloseElement();
            cell.OpenElement(2, "div");
            cell.AddContent(3, owner.Address.AddressLine2);
            cell.CloseElement();
            cell.OpenElement(4, "div");
            cell.AddContent(5, owner.Address.AddressLine3);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // The filter reads _ownerTypes when BuildRenderTree runs, so it lists the loaded owner
        // types from the render after the lookups complete; the LookupWithEnableDto list passes to
        // the LookupDto parameter through IEnumerable covariance.
        builder.OpenComponent<GridColumn>(40);
        builder.AddAttribute(41, "Title", "Owner Type");
        builder.AddAttribute(42, "Field", "Type.Name");
        builder.AddAttribute(43, "FieldType", typeof(string));
        builder.AddAttribute(44, "Width", "220px");
        builder.AddAttribute(45, "FilterMenuTemplate", LookupFilterTemplate(_ownerTypes));
        builder.AddAttribute(46, "Template", (RenderFragment<object>)(context => cell =>
        {
            var owner = context as OwnerGridItemViewModel;
            cell.OpenElement(0, "span");
            cell.AddContent(1, owner.Type?.Name);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // No FilterMenuTemplate is set for this boolean column, unlike the text, lookup and
        // numeric columns.
        builder.OpenComponent<GridColumn>(50);
        builder.AddAttribute(51, "Title", "1099 Required?");
        builder.AddAttribute(52, "Field", "OwnerParty.M1099");
        builder.AddAttribute(53, "FieldType", typeof(bool));
        builder.AddAttribute(54, "Filterable", true);
        builder.AddAttribute(55, "ShowFilterCellButtons", false);
        builder.AddAttribute(56, "Width", "220px");
        builder.AddAttribute(57, "Template", (RenderFragment<object>)(context => cell =>
        {
            var owner = context as OwnerGridItemViewModel;
            cell.OpenElement(0, "span");
            cell.AddContent(1, owner.M1099);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Uses the management capacity lookup list with the same render-time timing as the Owner
        // Type filter.
        builder.OpenComponent<GridColumn>(60);
        builder.AddAttribute(61, "Title", "Management Capacity");
        builder.AddAttribute(62, "Field", "ManagementCapacity.Name");
        builder.AddAttribute(63, "FieldType", typeof(string));
        builder.AddAttribute(64, "Filterable", true);
        builder.AddAttribute(65, "ShowFilterCellButtons", false);
        builder.AddAttribute(66, "Width", "240px");
        builder.AddAttribute(67, "FilterMenuTemplate", LookupFilterTemplate(_managementCapacities));
        builder.AddAttribute(68, "Template", (RenderFragment<object>)(context => cell =>
        {
            var owner = context as OwnerGridItemViewModel;
            cell.OpenElement(0, "span");
            cell.AddContent(1, owner.ManagementCapacity?.Name);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // Display and filter treat Ownership as a percentage value, not a fraction: 12.5 displays
        // as 12.50000, and the filter format's escaped percent sign appends a literal % without
        // multiplying by 100, giving 12.50000%.
        builder.OpenComponent<GridColumn>(70);
        builder.AddAttribute(71, "Title", "Ownership %");
        builder.AddAttribute(72, "DisplayFormat", "{0:0.00000}");
        builder.AddAttribute(73, "Field", "Ownership");
        builder.AddAttribute(74, "FieldType", typeof(decimal));
        builder.AddAttribute(75, "Width", "200px");
        builder.AddAttribute(76, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)(context => filter =>
        {
            filter.OpenComponent<FmNumericRangeFilter>(0);
            filter.AddAttribute(1, "Format", "0.00000\\%");
            filter.AddAttribute(2, "Decimals", 5);
            // The filter range is limited to 0 through 100 with five decimals, matching the
            // display format.
            filter.AddAttribute(3, "Min", 0m);
            filter.AddAttribute(4, "Max", 100m);
            filter.AddAttribute(5, "FilterDescriptor", context.FilterDescriptor);
            // Writing the new descriptor back to the template context is what lets the grid apply
            // the chosen range.
            filter.AddAttribute(6, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value => context.FilterDescriptor = value));
            filter.AddAttribute(7, "Context", context);
            filter.AddAttribute(8, "ContextChanged", new Action<FilterMenuTemplateContext>(value => context = value));
            filter.CloseComponent();
        }));
        builder.CloseComponent();

        // Untitled narrow column that holds only the per-row context menu.
        builder.OpenComponent<GridColumn>(80);
        builder.AddAttribute(81, "Width", "46px");
        builder.AddAttribute(82, "Template", (RenderFragment<object>)(context => cell =>
        {
            var owner = context as OwnerGridItemViewModel;
            // A new list per row, in menu order: View OFAC Details when OFAC info exists, Override
            // OFAC when that info has IsError or IsOverridden, then the shared actions, then
            // Remove. An errored owner gets four entries; an unchecked owner gets just Edit and
            // Remove.
            var actions = new List<ContextMenuItem>();
            if (owner.Dto.OFACAccountInfo != null)
            {
                actions.Add(ViewOfacDetails);
                if (owner.Dto.OFACAccountInfo.IsError || owner.Dto.OFACAccountInfo.IsOverridden)
                {
                    actions.Add(OverrideOfac);
                }
            }
            actions.AddRange(ContextMenuActions);
            // Created on every render, so it always uses the current OnItemDelete.
            actions.Add(new ContextMenuItem() { Text = "Remove", Action = OnItemDelete! });
            cell.OpenComponent<ContextMenu>(0);
            // The raw row object goes to the menu as Item, alongside the list built above.
            cell.AddAttribute(1, "Item", context);
            cell.AddAttribute(2, "Actions", actions);
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Binds the text filter to the template context's FilterDescriptor and assigns changes back to
    /// the context, so edits reach the grid's filter.
    /// </summary>
    private static RenderFragment<FilterMenuTemplateContext> TextFilterTemplate() => context => filter =>
    {
        filter.OpenComponent<FmTextFieldFilter>(0);
        filter.AddAttribute(1, "FilterDescriptor", context.FilterDescriptor);
        filter.AddAttribute(2, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value => context.FilterDescriptor = value));
        filter.CloseComponent();
    };

    /// <summary>
    /// Hands the descriptor to the drop-down through a cascading value named FilterDescriptor
    /// instead of a parameter, with no change callback, so the drop-down receives the context's
    /// descriptor instance itself.
    /// </summary>
    private static RenderFragment<FilterMenuTemplateContext> LookupFilterTemplate(IEnumerable<LookupDto> data) => context => filter =>
    {
        filter.OpenComponent<CascadingValue<CompositeFilterDescriptor>>(0);
        filter.AddAttribute(1, "Value", context.FilterDescriptor);
        filter.AddAttribute(2, "Name", "FilterDescriptor");
        filter.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<FmLookupDropDownListFilter>(0);
            // The lookup list captured when the template was built becomes the drop-down's
            // options.
            content.AddAttribute(1, "Data", data);
            content.CloseComponent();
        }));
        filter.CloseComponent();
    };
}
