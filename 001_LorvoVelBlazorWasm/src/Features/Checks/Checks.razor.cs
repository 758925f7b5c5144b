/*
 * Shows a modal OFAC check window that lists the checks waiting to be printed in a Telerik grid,
 * with Cancel and Print Checks buttons below it. The component gets a CheckViewModel as a
 * parameter and, on initialization, hands that view model a callback for re-rendering before
 * asking it to load its data. The window's visibility comes from ViewModel.isModalVisible. The
 * window's close paths and the Cancel link write false back to that flag. The grid and footer are
 * built by helper methods. A separate OFACResultsModal is rendered beside the window and driven by
 * its own view model.
 */
using LorvoVel.BlazorWasm.Features.Checks.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.OFAC;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.Shared.Dtos.CheckDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Services;

namespace LorvoVel.BlazorWasm.Features.Checks;

public class Checks : ComponentBase
{
    /// <summary>
    /// Added as a value-less attribute to every element and markup span emitted here, so they all
    /// carry the same styling scope.
    /// </summary>
    private const string Scope = "b-4gw4qv8w27";

    /// <summary>
    /// Must be set before initialization, because OnInitializedAsync and every render dereference
    /// it with no null check.
    /// </summary>
    [Parameter]
    public CheckViewModel ViewModel { get; set; }
    protected override async Task OnInitializedAsync()
    {
        // Assigned before InitializeAsync so the view model can ask for a re-render while it is
        // still loading; if the order were swapped, updates made during initialization would have
        // no callback to invoke.
        ViewModel.StateHasChanged = () => StateHasChanged();
        await ViewModel.InitializeAsync();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed per call site and must stay constant between renders so the
    /// diffing can match frames. The window uses 0–15, the helper methods 16–105, and the results
    /// modal continues at 106.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddAttribute(1, "Modal", true);
        builder.AddAttribute(2, "CloseOnOverlayClick", true);
        builder.AddAttribute(3, "Width", "900px");
        builder.AddAttribute(4, "Centered", true);
        builder.AddAttribute(5, "Draggable", false);
        builder.AddAttribute(6, "Resizable", false);
        builder.AddAttribute(7, "Height", "470px");
        builder.AddAttribute(8, "Visible", ViewModel.isModalVisible);
        // Together with Visible this forms a two-way binding: when the window closes itself
        // (overlay click or Close action), it reports false here and the view model flag follows.
        builder.AddAttribute(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value =>
        {
            ViewModel.isModalVisible = value;
        }));
        builder.AddAttribute(10, "WindowTitle", (RenderFragment)(title =>
        {
            title.AddMarkupContent(11, "<span b-4gw4qv8w27>OFAC Check</span>");
        }));
        builder.AddAttribute(12, "WindowActions", (RenderFragment)(actions =>
        {
            // The built-in Close action hides the window, which then raises VisibleChanged with
            // false.
            actions.OpenComponent<WindowAction>(13);
            actions.AddAttribute(14, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddAttribute(15, "WindowContent", (RenderFragment)BuildWindowContent);
        builder.CloseComponent();
        builder.AddMarkupContent(106, "\n\n");
        // Rendered outside the window, so the results modal's visibility does not depend on
        // whether the check window is open.
        builder.OpenComponent<OFACResultsModal>(107);
        builder.AddAttribute(108, "ViewModel", ViewModel.OFACResultsViewModel);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the window body: the grid of ChecksToPrint, then a footer holding the Cancel link and
    /// the Print Checks button.
    /// </summary>
    private void BuildWindowContent(RenderTreeBuilder content)
    {
        content.OpenComponent<TelerikGrid<CheckOutDto>>(16);
        // ChecksToPrint must be non-null here and at the Enabled check below, which reads its
        // Count.
        content.AddAttribute(17, "Data", (IEnumerable<CheckOutDto>)ViewModel.ChecksToPrint);
        content.AddAttribute(18, "Sortable", false);
        content.AddAttribute(19, "Pageable", false);
        content.AddAttribute(20, "ScrollMode", GridScrollMode.Scrollable);
        content.AddAttribute(21, "Resizable", true);
        content.AddAttribute(22, "Height", "280px");
        content.AddAttribute(23, "GridColumns", (RenderFragment)BuildGridColumns);
        content.CloseComponent();
        content.AddMarkupContent(89, "\n        ");
        content.OpenElement(90, "div");
        content.AddAttribute(91, "class", "modal-form-footer");
        content.AddAttribute(92, Scope);
        content.OpenComponent<NavLink>(93);
        // Because the callback is created with this component as receiver, the component
        // re-renders after the handler runs, and the window picks up the false flag and hides.
        content.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ =>
        {
            ViewModel.isModalVisible = false;
        }));
        content.AddAttribute(95, "class", "btn btn-link primary-link");
        content.AddAttribute(96, "ChildContent", (RenderFragment)(link =>
        {
            link.AddContent(97, "Cancel");
        }));
        content.CloseComponent();
        content.AddMarkupContent(98, "\n            ");
        content.OpenComponent<TelerikButton>(99);
        // PrintChecks is passed as a Func<Task>, so the event callback awaits it and re-renders
        // this component once it completes.
        content.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.PrintChecks)));
        content.AddAttribute(101, "Rounded", "full");
        content.AddAttribute(102, "ThemeColor", "primary");
        // The button is enabled only when at least one check is listed; an empty list gives Count
        // 0 and a disabled button.
        content.AddAttribute(103, "Enabled", ViewModel.ChecksToPrint.Count > 0);
        content.AddAttribute(104, "ChildContent", (RenderFragment)(button =>
        {
            button.AddMarkupContent(105, "\n                Print Checks\n            ");
        }));
        content.CloseComponent();
        content.CloseElement();
    }

    /// <summary>
    /// Defines four columns whose widths are 15%, 35%, 25% and 10%. Each column uses a template
    /// that casts the row item through AsCheck and shows two stacked values, except Amount, which
    /// shows one.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<GridColumn>(24);
        columns.AddAttribute(25, "Width", "15%");
        columns.AddAttribute(26, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(27, "<span b-4gw4qv8w27>Vendor Name</span>\n                    <br b-4gw4qv8w27>\n                    ");
            header.AddMarkupContent(28, "<span b-4gw4qv8w27>Vendor #</span>");
        }));
        // Telerik passes each row item as object, so every template must convert it before reading
        // fields.
        columns.AddAttribute(29, "Template", (RenderFragment<object>)(context => cell =>
        {
            cell.OpenElement(30, "div");
            cell.AddAttribute(31, "class", "vendors-icon-container");
            cell.AddAttribute(32, Scope);
            var check = AsCheck(context);
            // Icon priority is override first, then failure, then pass. For example, a check with
            // OFACOverriden true and OFACPassed false gets the rotate icon, not the failure icon.
            if (check.OFACOverriden)
            {
                cell.OpenElement(33, "i");
                cell.AddAttribute(34, "id", "ofac-status");
                cell.AddAttribute(35, "class", "fa fa-rotate-right");
                // If OverrideMessage is null, the concatenation still yields "Overridden: " with
                // nothing after it.
                cell.AddAttribute(36, "title", "Overridden: " + check.OverrideMessage);
                cell.AddAttribute(37, Scope);
                cell.CloseElement();
            }
            else if (!check.OFACPassed)
            {
                cell.AddMarkupContent(38, "<i class=\"far fa-times-circle\" b-4gw4qv8w27></i>");
            }
            else
            {
                cell.AddMarkupContent(39, "<i class=\"far fa-check-circle\" b-4gw4qv8w27></i>");
            }
            cell.OpenElement(40, "div");
            cell.AddAttribute(41, "class", "flex flex-directions-column");
            cell.AddAttribute(42, Scope);
            cell.OpenElement(43, "div");
            cell.AddAttribute(44, Scope);
            cell.AddContent(45, check.VendorShortName);
            cell.CloseElement();
            cell.AddMarkupContent(46, "\n                                ");
            cell.OpenElement(47, "div");
            cell.AddAttribute(48, Scope);
            cell.AddContent(49, check.VendorNumber);
            cell.CloseElement();
            cell.CloseElement();
            cell.CloseElement();
        }));
        columns.CloseComponent();
        columns.AddMarkupContent(50, "\n                ");

        columns.OpenComponent<GridColumn>(51);
        // Field names the bound property for the column, while the Template decides what is
        // displayed. The first column sets no Field.
        columns.AddAttribute(52, "Field", "AccountShortName");
        columns.AddAttribute(53, "Width", "35%");
        columns.AddAttribute(54, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(55, "<span b-4gw4qv8w27>Account Name</span>\n                        <br b-4gw4qv8w27>\n                        ");
            header.AddMarkupContent(56, "<span b-4gw4qv8w27>Account #</span>");
        }));
        columns.AddAttribute(57, "Template", (RenderFragment<object>)(context => cell =>
        {
            var check = AsCheck(context);
            cell.OpenElement(58, "div");
            cell.AddAttribute(59, Scope);
            cell.AddContent(60, check.AccountShortName);
            cell.CloseElement();
            cell.AddMarkupContent(61, "\n                            ");
            cell.OpenElement(62, "div");
            cell.AddAttribute(63, Scope);
            cell.AddContent(64, check.AccountNumber);
            cell.CloseElement();
        }));
        columns.CloseComponent();
        columns.AddMarkupContent(65, "\n                ");

        columns.OpenComponent<GridColumn>(66);
        columns.AddAttribute(67, "Field", "FarmShortName");
        columns.AddAttribute(68, "Width", "25%");
        columns.AddAttribute(69, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(70, "<span b-4gw4qv8w27>Farm Name</span>\n                        <br b-4gw4qv8w27>\n                        ");
            header.AddMarkupContent(71, "<span b-4gw4qv8w27>Farm #</span>");
        }));
        columns.AddAttribute(72, "Template", (RenderFragment<object>)(context => cell =>
        {
            var check = AsCheck(context);
            cell.OpenElement(73, "div");
            cell.AddAttribute(74, Scope);
            cell.AddContent(75, check.FarmShortName);
            cell.CloseElement();
            cell.AddMarkupContent(76, "\n                            ");
            cell.OpenElement(77, "div");
            cell.AddAttribute(78, Scope);
            cell.AddContent(79, check.FarmNumber);
            cell.CloseElement();
        }));
        columns.CloseComponent();
        columns.AddMarkupContent(80, "\n                ");

        columns.OpenComponent<GridColumn>(81);
        columns.AddAttribute(82, "Field", "Amount");
        columns.AddAttribute(83, "Title", "Amount");
        columns.AddAttribute(84, "Width", "10%");
        columns.AddAttribute(85, "Template", (RenderFragment<object>)(context => cell =>
        {
            var check = AsCheck(context);
            cell.OpenElement(86, "div");
            cell.AddAttribute(87, Scope);
            // The "C" format uses the current culture's currency symbol and decimal rules.
            cell.AddContent(88, check.Amount.ToString("C"));
            cell.CloseElement();
        }));
        columns.CloseComponent();
    }

    /// <summary>
    /// Throws ArgumentException for a null row item or one of any other type, so a grid bound to
    /// the wrong item type fails when rendering the first cell.
    /// </summary>
    private static CheckOutDto AsCheck(object context)
    {
        return context as CheckOutDto
            ?? throw new ArgumentException("Checks requires CheckOutDto as an item");
    }
}
