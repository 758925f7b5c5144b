/*
 * Defines the columns of an owner grid, where each row is expected to be an
 * OwnerGridItemViewModel. Owner ID and Ownership % are bound by a property path. Owner Type has a
 * path and also a template. The other columns render cells from templates that cast the row
 * context to OwnerGridItemViewModel and read its Dto or lookup properties. The sequence numbers
 * passed to the builder are fixed literals, so each call site keeps the same number on every
 * render, which Blazor's diffing relies on.
 */
using LorvoVel.BlazorWasm.ViewModels.Shared.Grids;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Parties.Components
{
    public class OwnerGridColumns : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Field is a property path resolved against each row, so "Dto.InternalId" reads the
            // row's Dto and then its InternalId.
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Title", "Owner ID");
            builder.AddAttribute(2, "Field", "Dto.InternalId");
            builder.AddAttribute(3, "Width", "220px");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(4);
            builder.AddAttribute(5, "Width", "220px");
            // The header template stacks two labels with a line break because the cells below show
            // two values in the same layout.
            builder.AddAttribute(6, "HeaderTemplate", (RenderFragment)(header =>
            {
                header.AddMarkupContent(7, "<span>Account Name</span>\n<br>\n<span>Account #</span>");
            }));
            // A row that is not an OwnerGridItemViewModel makes the cast yield null, and reading
            // Dto then throws.
            builder.AddAttribute(8, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = (context as OwnerGridItemViewModel).Dto;
                // The href has no leading slash, so NavLink resolves it against the app's base
                // address.
                var href = $"account/{item.AccountId}/edit/review";

                cell.OpenComponent<NavLink>(9);
                cell.AddAttribute(10, "href", href);
                cell.AddAttribute(11, "class", "link");
                cell.AddAttribute(12, "ChildContent", (RenderFragment)(link =>
                {
                    link.AddContent(13, item.Account.ShortName);
                }));
                cell.CloseComponent();
                cell.AddMarkupContent(14, "<br>");
                cell.OpenElement(15, "span");
                cell.AddContent(16, item.Account.InternalId);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(17);
            builder.AddAttribute(18, "Title", "Owner Type");
            // Field and FieldType give the grid a string property path for this column, while the
            // template below does the actual display.
            builder.AddAttribute(19, "Field", "Type.Name");
            builder.AddAttribute(20, "FieldType", typeof(string));
            builder.AddAttribute(21, "Width", "200px");
            builder.AddAttribute(22, "Template", (RenderFragment<object>)(context => cell =>
            {
                var row = context as OwnerGridItemViewModel;
                cell.OpenElement(23, "span");
                // The null-conditional leaves the cell empty when the row has no Type, rather than
                // throwing.
                cell.AddContent(24, row.Type?.Name);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(25);
            builder.AddAttribute(26, "Title", "Ownership %");
            // The format keeps five decimal places, so 12.5 displays as 12.50000.
            builder.AddAttribute(27, "DisplayFormat", "{0:0.00000}");
            builder.AddAttribute(28, "Field", "Ownership");
            builder.AddAttribute(29, "FieldType", typeof(decimal));
            builder.AddAttribute(30, "Width", "200px");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(31);
            builder.AddAttribute(32, "Title", "Management Capacity");
            builder.AddAttribute(33, "Width", "220px");
            builder.AddAttribute(34, "Template", (RenderFragment<object>)(context => cell =>
            {
                var row = context as OwnerGridItemViewModel;
                cell.OpenElement(35, "span");
                cell.AddContent(36, row.ManagementCapacity?.Name);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(37);
            builder.AddAttribute(38, "Title", "W-9 Received Date");
            builder.AddAttribute(39, "Width", "150px");
            builder.AddAttribute(40, "Template", (RenderFragment<object>)(context => cell =>
            {
                var row = context as OwnerGridItemViewModel;
                cell.OpenElement(41, "span");
                cell.AddContent(42, row.DateW9Recorded);
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(43);
            builder.AddAttribute(44, "Title", "Grain Sale Report");
            builder.AddAttribute(45, "Width", "150px");
            builder.AddAttribute(46, "Template", (RenderFragment<object>)(context => cell =>
            {
                var row = context as OwnerGridItemViewModel;
                cell.OpenElement(47, "span");
                cell.AddContent(48, row.Dto.GrainSaleReport.ToYesNo());
                cell.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
