/*
 * Shows money market interest details in a fixed-size modal window whose state and handlers all
 * live on MoneyMarketInterestDetailsViewModel. Visibility comes in from ViewModel.IsVisible and
 * goes back out through ViewModel.OnVisibleChanged, and both the title-bar Close action and the
 * footer button call ViewModel.Close. Inside, a Telerik form bound to the view model with
 * FluentValidation wraps a date-range label and a NorroLin grid. That grid gets rows through
 * ViewModel.ReadItemsAsync and its columns from MoneyMarketInterestDetailsGridColumns. The grid
 * instance is handed back to the view model through ViewModel.Grid.
 */
namespace LorvoVel.BlazorWasm.Features.PostTransaction.Components
{
    public class MoneyMarketInterestDetailsWindow : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The Visible attribute reads this property on the very first render, so it must be set
        /// before the component renders at all.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter] public LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.MoneyMarketInterestDetailsViewModel ViewModel { get; set; }

      protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Telerik.Blazor.Components.TelerikWindow>(0);
        // The window is fixed at 1000px by 725px and can be neither dragged nor resized. The five
        // 180px grid columns, 900px in total, fit within that width.
        __builder.AddAttribute(1, "Width", "1000px");
        __builder.AddAttribute(2, "Centered", true);
        __builder.AddAttribute(3, "Modal", true);
        __builder.AddAttribute(4, "Draggable", false);
        __builder.AddAttribute(5, "Resizable", false);
        __builder.AddAttribute(6, "Height", "725px");
        // Visible flows one way from the view model. When the window asks to change it,
        // OnVisibleChanged receives the new value and must update IsVisible itself, or the next
        // render restores the old value.
        __builder.AddAttribute(7, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ViewModel.IsVisible));
        // Callbacks created with this component as receiver make Blazor re-render this component
        // after the handler runs. Changes the view model makes there then show without an explicit
        // refresh.
        __builder.AddAttribute<System.Boolean>(8, "VisibleChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, ViewModel.OnVisibleChanged)));
        __builder.AddAttribute(9, "WindowTitle", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(10, ViewModel.Title);
        }));
        __builder.AddAttribute(11, "WindowActions", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::Telerik.Blazor.Components.WindowAction>(12);
            __builder2.AddAttribute(13, "Name", "Close");
            // The title-bar close runs the same ViewModel.Close as the footer button, so both ways
            // out of the window share one handler.
            __builder2.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(14, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.Close)));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(15, "WindowContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::Telerik.Blazor.Components.TelerikForm>(16);
            // Stretch only affects how the footer buttons are laid out; here that is the single
            // Close button.
            __builder2.AddAttribute(17, "ButtonsLayout", (Telerik.Blazor.FormButtonsLayout?)(Telerik.Blazor.FormButtonsLayout.Stretch));
            // The form's model is the view model itself, so the FluentValidation validator below
            // checks the view model's properties, not the grid rows.
            __builder2.AddAttribute(18, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(ViewModel));
            __builder2.AddAttribute(19, "FormValidation", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::Blazored.FluentValidation.FluentValidationValidator>(20);
                __builder3.CloseComponent();
            }));
            __builder2.AddAttribute(21, "FormItems", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(22, "div");
                __builder3.AddAttribute(23, "class", "modal-form-content");
                __builder3.OpenElement(24, "label");
                __builder3.AddAttribute(25, "class", "k-label k-form-label");
                __builder3.AddContent(26, ViewModel.DateRangeLabel);
                __builder3.CloseElement();
                __builder3.AddMarkupContent(27, "\n                    ");
                __builder3.OpenComponent<global::Telerik.Blazor.Components.FormGroup>(28);
                __builder3.AddAttribute(29, "ColumnSpacing", "15px");
                __builder3.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.OpenElement(31, "div");
                    __builder4.AddAttribute(32, "class", "k-form-field");
                    __builder4.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Grids.NorroLin<LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.MoneyMarketInterestDetailItemViewModel>>(33);
                    __builder4.AddAttribute(34, "HasEmptyStateTemplate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                    // The grid is given ViewModel.ReadItemsAsync as its OnReadItems handler rather
                    // than a data collection, and that handler receives the GridReadEventArgs.
                    // Paging and filtering are off, and multiple rows can be selected.
                    __builder4.AddAttribute(35, "OnReadItems", (System.Func<global::Telerik.Blazor.Components.GridReadEventArgs, System.Threading.Tasks.Task>)(ViewModel.ReadItemsAsync));
                    __builder4.AddAttribute(36, "Pageable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                    __builder4.AddAttribute(37, "FilterMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridFilterMode>(Telerik.Blazor.GridFilterMode.None));
                    __builder4.AddAttribute(38, "GridSelectionMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.GridSelectionMode>(Telerik.Blazor.GridSelectionMode.Multiple));
                    __builder4.AddAttribute(39, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        // Columns come from MoneyMarketInterestDetailsGridColumns, whose Field
                        // names must match MoneyMarketInterestDetailItemViewModel properties.
                        __builder5.OpenComponent<LorvoVel.BlazorWasm.Features.PostTransaction.Components.MoneyMarketInterestDetailsGridColumns>(40);
                        __builder5.CloseComponent();
                    }));
                    // Blazor assigns ViewModel.Grid only after this grid has rendered. The
                    // reference is therefore null before the first render and is reassigned if the
                    // grid is created anew.
                    __builder4.AddComponentReferenceCapture(41, (__value) => {
                        ViewModel.Grid = (LorvoVel.BlazorWasm.Features.Components.Grids.NorroLin<LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels.MoneyMarketInterestDetailItemViewModel>)__value;
                    });
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                }));
                __builder3.CloseComponent();
                __builder3.CloseElement();
            }));
            __builder2.AddAttribute(42, "FormButtons", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(43, "div");
                __builder3.AddAttribute(44, "class", "modal-form-footer");
                __builder3.OpenComponent<global::Telerik.Blazor.Components.TelerikButton>(45);
                __builder3.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(46, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.Close)));
                __builder3.AddAttribute(47, "Class", "primary-link");
                __builder3.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(49, "Close");
                }));
                __builder3.CloseComponent();
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
    }
}
