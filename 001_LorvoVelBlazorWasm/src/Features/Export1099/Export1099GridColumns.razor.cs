/*
 * Renders a fixed row of ten grid columns for a 1099 export listing, with no grid of its own
 * around them. Its one render method opens a Telerik GridColumn, sets its title, bound field name,
 * pixel width and turns filtering and sorting off, then closes it before starting the next.
 * On-screen column order follows the order of these calls. The field names must match properties
 * on whatever row type the enclosing grid is bound to. No state is kept, so every render emits the
 * same columns.
 */
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Features.Export1099;

namespace LorvoVel.BlazorWasm.Features.Export1099;

/// <summary>
/// The component has no parameters or fields, so the parent grid sees the same column set on every
/// render.
/// </summary>
public class Export1099GridColumns : ComponentBase
{
    /// <summary>
    /// Sequence numbers run from 0 to 69 in strictly increasing order. Blazor's diffing relies on
    /// each number staying tied to its position, so inserting a column means renumbering every
    /// entry after it rather than reusing a number.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<GridColumn>(0);
        __builder.AddAttribute(1, "Title", "Rcp TIN");
        // Field holds a property name as text, and the grid looks that name up on each row object.
        // Renaming the model property without changing this string breaks the column. TypeCheck
        // only enforces the declared type and returns the value unchanged.
        __builder.AddAttribute(2, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("RcpTin"));
        __builder.AddAttribute(3, "Width", "100px");
        // Every column here sets both filtering and sorting to false. As a result, none of them
        // shows filter or sort controls or reorders the rows the grid receives.
        __builder.AddAttribute(4, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(5, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        // A newline markup entry separates the columns and takes its own sequence number. That is
        // why each column's numbers start seven after the previous one: six attribute and open
        // calls plus this separator.
        __builder.AddMarkupContent(6, "\n");
        __builder.OpenComponent<GridColumn>(7);
        __builder.AddAttribute(8, "Title", "Last Name/Company");
        __builder.AddAttribute(9, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Name"));
        __builder.AddAttribute(10, "Width", "200px");
        __builder.AddAttribute(11, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(12, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(13, "\n");
        __builder.OpenComponent<GridColumn>(14);
        __builder.AddAttribute(15, "Title", "Address Deliv/Street");
        __builder.AddAttribute(16, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("AddressLine1"));
        __builder.AddAttribute(17, "Width", "200px");
        __builder.AddAttribute(18, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(19, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(20, "\n");
        __builder.OpenComponent<GridColumn>(21);
        __builder.AddAttribute(22, "Title", "Address Apt/Suite");
        __builder.AddAttribute(23, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("AddressLine2"));
        __builder.AddAttribute(24, "Width", "200px");
        __builder.AddAttribute(25, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(26, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(27, "\n");
        __builder.OpenComponent<GridColumn>(28);
        __builder.AddAttribute(29, "Title", "City");
        __builder.AddAttribute(30, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("City"));
        __builder.AddAttribute(31, "Width", "100px");
        __builder.AddAttribute(32, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(33, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(34, "\n");
        __builder.OpenComponent<GridColumn>(35);
        __builder.AddAttribute(36, "Title", "State");
        __builder.AddAttribute(37, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("State"));
        // At 40px, this column fits only a few characters. The ten widths add up to 1220px
        // (100+200+200+200+100+40+80+100+100+100), so a container narrower than that cannot show
        // every column at full width.
        __builder.AddAttribute(38, "Width", "40px");
        __builder.AddAttribute(39, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(40, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(41, "\n");
        __builder.OpenComponent<GridColumn>(42);
        __builder.AddAttribute(43, "Title", "Zip");
        __builder.AddAttribute(44, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Zip"));
        __builder.AddAttribute(45, "Width", "80px");
        __builder.AddAttribute(46, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(47, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(48, "\n");
        __builder.OpenComponent<GridColumn>(49);
        __builder.AddAttribute(50, "Title", "Country");
        __builder.AddAttribute(51, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Country"));
        __builder.AddAttribute(52, "Width", "100px");
        __builder.AddAttribute(53, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(54, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(55, "\n");
        __builder.OpenComponent<GridColumn>(56);
        __builder.AddAttribute(57, "Title", "Rcp Account");
        __builder.AddAttribute(58, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("RcpAccount"));
        __builder.AddAttribute(59, "Width", "100px");
        __builder.AddAttribute(60, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(61, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.CloseComponent();
        
        __builder.AddMarkupContent(62, "\n");
        __builder.OpenComponent<GridColumn>(63);
        // DisplayFormat takes a .NET composite format string. C formats the value as currency in
        // the current culture, so 1234.5 shows as $1,234.50 under en-US and in other forms
        // elsewhere. The format only changes a numeric value; a string value passes through as it
        // is.
        __builder.AddAttribute(64, "DisplayFormat", "{0:C}");
        __builder.AddAttribute(65, "Title", "Box 1 Amount");
        // Amount is checked as a string like the other fields, because Field always takes the
        // property's name, whatever type the value has.
        __builder.AddAttribute(66, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Amount"));
        __builder.AddAttribute(67, "Width", "100px");
        __builder.AddAttribute(68, "Filterable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        __builder.AddAttribute(69, "Sortable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
        // The last column gets no trailing newline entry. A column added after it must first emit
        // its own separator with a new sequence number.
        __builder.CloseComponent();
    }
}
