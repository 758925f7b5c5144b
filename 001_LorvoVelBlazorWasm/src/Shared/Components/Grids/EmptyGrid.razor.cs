/*
 * Shows an empty-state panel: a description line and a rounded button that calls the parent's
 * OnClick action.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Shared.Components.Grids
{
    public class EmptyGrid : ComponentBase
    {
        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public string ButtonTitle { get; set; }

        [Parameter]
        public Action OnClick { get; set; }

        /// <summary>
        /// OnClick is a plain Action, so a null value is ignored. The parent is not re-rendered
        /// automatically after the action runs.
        /// </summary>
        public void OnButtonClick()
        {
            OnClick?.Invoke();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "empty-grid");

            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "empty-grid-description");
            builder.AddContent(4, Description);
            builder.CloseElement();

            builder.OpenComponent<TelerikButton>(5);
            builder.AddAttribute(6, "Rounded", "full");
            builder.AddAttribute(7, "Class", "primary-transparent");
            // The callback is created with this component as receiver, so after a click Blazor
            // re-renders EmptyGrid rather than the parent.
            builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonClick));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(10, ButtonTitle);
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
