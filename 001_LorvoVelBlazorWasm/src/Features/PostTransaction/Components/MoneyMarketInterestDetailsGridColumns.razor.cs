/*
 * Declares five fixed-width grid columns that are bound by property name instead of by template.
 * The money market interest details window uses them as the Columns content of its grid.
 */
namespace LorvoVel.BlazorWasm.Features.PostTransaction.Components
{
    public class MoneyMarketInterestDetailsGridColumns : Microsoft.AspNetCore.Components.ComponentBase
    {
      protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Each Field string must exactly match a property name on the row type. The strings aren't
        // checked at compile time, so renaming a property means updating its string here too.
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(0);
        __builder.AddAttribute(1, "Field", "Account");
        __builder.AddAttribute(2, "Title", "Account");
        // Five columns at 180px each total 900px, which fits inside the 1000px window that hosts
        // this grid.
        __builder.AddAttribute(3, "Width", "180px");
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(5);
        __builder.AddAttribute(6, "Field", "EstimatedInterest");
        __builder.AddAttribute(7, "Title", "Estimated Interest");
        __builder.AddAttribute(8, "Width", "180px");
        __builder.CloseComponent();
        __builder.AddMarkupContent(9, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(10);
        __builder.AddAttribute(11, "Field", "ActualInterest");
        __builder.AddAttribute(12, "Title", "Actual Interest");
        __builder.AddAttribute(13, "Width", "180px");
        __builder.CloseComponent();
        __builder.AddMarkupContent(14, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(15);
        __builder.AddAttribute(16, "Field", "Difference");
        __builder.AddAttribute(17, "Title", "Difference");
        __builder.AddAttribute(18, "Width", "180px");
        __builder.CloseComponent();
        __builder.AddMarkupContent(19, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(20);
        __builder.AddAttribute(21, "Field", "CheckAmount");
        __builder.AddAttribute(22, "Title", "Check Amount");
        // Only Check Amount gets a currency format; the interest and difference columns show their
        // values with default formatting.
        __builder.AddAttribute(23, "DisplayFormat", "{0:C2}");
        __builder.AddAttribute(24, "Width", "180px");
        __builder.CloseComponent();
    }
    }
}
