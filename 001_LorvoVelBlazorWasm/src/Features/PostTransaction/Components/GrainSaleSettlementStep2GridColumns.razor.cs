/*
 * Supplies the column set for a Telerik grid of grain sale settlement rows, taking the owning view
 * model as a parameter. Each of the eight columns renders its cell through a template that casts
 * the row context to GrainSaleSettlementItemViewModel and prints one formatted property. The Sale
 * # cells and the two total footers read ViewModel.SelectedGrainSaleSettlementItems directly, so
 * that list decides both the numbering and the totals and must be set before the grid renders. The
 * Price and Premium footers hold only captions, which places each caption in the column just left
 * of the figure it names.
 */
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using Microsoft.AspNetCore.Components;
using System.Linq;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Components
{
    public class GrainSaleSettlementStep2GridColumns : ComponentBase
    {
        /// <summary>
        /// Read only by the Sale # template and the Bushels and Gross Sale footers; the other cells
        /// use just the row item, but the ViewModel must be non-null whenever those three render.
        /// </summary>
        [Parameter] public GrainSaleSettlementTransactionViewModel ViewModel { get; set; }
        
      /// <summary>
      /// The first argument of each builder call is a fixed sequence number that Blazor uses to
      /// match nodes between renders. Any new call needs its own unique, unchanging literal, never
      /// a computed value.
      /// </summary>
      protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(0);
        __builder.AddAttribute(1, "Title", "Sale #");
        __builder.AddAttribute(2, "Width", "65px");
        __builder.AddAttribute(3, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
// Rows must be GrainSaleSettlementItemViewModel instances: the as-cast yields null for any other
// type, and the property read below would then dereference null.
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(4, "span");
            // The number is the item's 1-based position in the view model's selected list, not its
            // row position in the grid. For example, the item at index 2 shows 3.
            __builder2.AddContent(5, (ViewModel.SelectedGrainSaleSettlementItems.IndexOf(item) + 1));
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(6, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(7);
        __builder.AddAttribute(8, "Title", "Elevator");
        __builder.AddAttribute(9, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(10, "span");
            __builder2.AddContent(11, item.Elevator);
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(12, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(13);
        __builder.AddAttribute(14, "Title", "Location");
        __builder.AddAttribute(15, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(16, "span");
            __builder2.AddContent(17, item.Location);
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(18, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(19);
        __builder.AddAttribute(20, "Title", "Price");
        __builder.AddAttribute(21, "Width", "120px");
        __builder.AddAttribute(22, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(23, "span");
            // C4 formats the value as currency with four decimals in the current culture, so 5.25
            // shows as $5.2500 under en-US.
            __builder2.AddContent(24, $"{item.Price:C4}");
            __builder2.CloseElement();
        }));
        // This footer holds only a caption. The figure it names sits in the Bushels footer one
        // column to the right.
        __builder.AddAttribute(25, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment<global::Telerik.Blazor.Components.FooterTemplateContext>)((context) => (__builder2) => {
            __builder2.AddMarkupContent(26, "\n        Total Bushels\n    ");
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(27, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(28);
        __builder.AddAttribute(29, "Title", "Bushels");
        __builder.AddAttribute(30, "Width", "140px");
        __builder.AddAttribute(31, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(32, "span");
            // Shows thousands separators and exactly three decimals: 1234.5 shows as 1,234.500 and
            // 0 as 0.000.
            __builder2.AddContent(33, $"{item.Bushels:#,##0.000}");
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(34, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment<global::Telerik.Blazor.Components.FooterTemplateContext>)((context) => (__builder2) => {
            // Totals every item in the selected list, not just the rows on screen. An empty list
            // gives Sum 0 and shows 0.000, and two items of 1000.25 and 500.5 show 1,500.750.
            __builder2.AddContent(35, $"{ViewModel.SelectedGrainSaleSettlementItems.Sum(item => item.Bushels):#,##0.000}");
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(36, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(37);
        __builder.AddAttribute(38, "Title", "Discount");
        __builder.AddAttribute(39, "Width", "150px");
        __builder.AddAttribute(40, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(41, "span");
            // Discount, Premium and Gross Sale use two-decimal currency, unlike Price's four, so a
            // 0.126 discount displays as $0.13 under en-US.
            __builder2.AddContent(42, $"{item.Discount:C2}");
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(43, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(44);
        __builder.AddAttribute(45, "Title", "Premium");
        __builder.AddAttribute(46, "Width", "150px");
        __builder.AddAttribute(47, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(48, "span");
            __builder2.AddContent(49, $"{item.Premium:C2}");
            __builder2.CloseElement();
        }));
        // This is the second caption-only footer; it labels the Gross Sale total in the next
        // column.
        __builder.AddAttribute(50, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment<global::Telerik.Blazor.Components.FooterTemplateContext>)((context) => (__builder2) => {
            __builder2.AddMarkupContent(51, "\n        Total Gross Sales\n    ");
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(52, "\n");
        __builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(53);
        __builder.AddAttribute(54, "Title", "Gross Sale");
        __builder.AddAttribute(55, "Width", "180px");
        __builder.AddAttribute(56, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder2) => {
LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel item = context as LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.GrainSaleSettlementItemViewModel;
            __builder2.OpenElement(57, "span");
            __builder2.AddContent(58, $"{item.GrossSale:C2}");
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(59, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment<global::Telerik.Blazor.Components.FooterTemplateContext>)((context) => (__builder2) => {
            // Follows the same rule as the bushel total: it sums GrossSale over the whole selected
            // list and shows $0.00 when the list is empty. Items of 1200.00 and 300.50 total
            // $1,500.50.
            __builder2.AddContent(60, $"{ViewModel.SelectedGrainSaleSettlementItems.Sum(item => item.GrossSale):C2}");
        }));
        __builder.CloseComponent();
    }
    }
}
