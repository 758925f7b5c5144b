// Stand-in for Telerik UI for Blazor: TelerikWindow, TelerikDialog, TelerikRootComponent and DialogFactory.
// A window or dialog shows its content while Visible; closing sets Visible false through VisibleChanged.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Telerik.Blazor.Components
{
    public abstract class PopupBase : ComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }

        internal async Task CloseAsync()
        {
            Visible = false;
            await VisibleChanged.InvokeAsync(false);
            StateHasChanged();
        }

        protected void RenderOverlay(RenderTreeBuilder b, bool closeOnClick)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-overlay");
            if (closeOnClick) b.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            b.CloseElement();
        }

        // Centred by margins, not by a transform: a transform would make the window the frame that the fixed
        // context menus inside it are placed in, away from the click that opened them.
        protected string Style(string maxHeight, bool centered) =>
            (centered ? "position:fixed;inset:0;margin:auto;width:fit-content;height:fit-content;" : "")
            + (Width != null ? $"width:{Width};" : "") + (Height != null ? $"height:{Height};" : "") + (maxHeight != null ? $"max-height:{maxHeight};" : "");
    }

    public class TelerikWindow : PopupBase
    {
        [Parameter] public string MaxHeight { get; set; }
        [Parameter] public bool Centered { get; set; }
        [Parameter] public bool Modal { get; set; }
        /// <summary>
        /// Draggable and Resizable are accepted but never read in this stub, so the window stays
        /// where its style puts it; in Telerik, when they are true, the window can be dragged by
        /// its title bar and resized by its edges.
        /// </summary>
        [Parameter] public bool Draggable { get; set; }
        [Parameter] public bool Resizable { get; set; }
        [Parameter] public bool CloseOnOverlayClick { get; set; }
        [Parameter] public RenderFragment WindowTitle { get; set; }
        [Parameter] public RenderFragment WindowActions { get; set; }
        [Parameter] public RenderFragment WindowContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            if (Modal) RenderOverlay(b, CloseOnOverlayClick);
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "k-window");
            b.AddAttribute(5, "style", Style(MaxHeight, Centered));
            b.OpenElement(6, "div");
            b.AddAttribute(7, "class", "k-window-titlebar");
            b.OpenElement(8, "span");
            b.AddAttribute(9, "class", "k-window-title");
            b.AddContent(10, WindowTitle);
            b.CloseElement();
            b.OpenElement(11, "div");
            b.AddAttribute(12, "class", "k-window-actions");
            b.OpenComponent<CascadingValue<TelerikWindow>>(13);
            b.AddAttribute(14, "Value", this);
            b.AddAttribute(15, "IsFixed", true);
            b.AddAttribute(16, "ChildContent", WindowActions);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(17, "div");
            b.AddAttribute(18, "class", "k-window-content");
            b.AddContent(19, WindowContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    // A title-bar button; Name="Close" closes the window unless OnClick handles the click.
    public class WindowAction : ComponentBase
    {
        [CascadingParameter] public TelerikWindow Window { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        /// <summary>
        /// Close is the only name with a built-in action here; Telerik also minimizes and maximizes
        /// the window for Name Minimize and Maximize, while in this stub any other name without
        /// OnClick renders a button that does nothing.
        /// </summary>
        private Task ClickAsync(MouseEventArgs e) =>
            OnClick.HasDelegate ? OnClick.InvokeAsync(e) : Name == "Close" && Window != null ? Window.CloseAsync() : Task.CompletedTask;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", $"k-button k-window-action k-window-action-{Name?.ToLowerInvariant()}");
            b.AddAttribute(3, "title", Name);
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
            b.AddContent(5, Name == "Close" ? "×" : Name);
            b.CloseElement();
        }
    }

    public class TelerikDialog : PopupBase
    {
        [Parameter] public string Title { get; set; }
        [Parameter] public DialogButtonsLayout ButtonsLayout { get; set; }
        [Parameter] public RenderFragment DialogContent { get; set; }
        [Parameter] public RenderFragment DialogButtons { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            RenderOverlay(b, false);
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "k-dialog k-window");
            b.AddAttribute(5, "role", "dialog");
            b.AddAttribute(6, "style", Style(null, true));
            b.OpenElement(7, "div");
            b.AddAttribute(8, "class", "k-window-titlebar");
            b.OpenElement(9, "span");
            b.AddAttribute(10, "class", "k-window-title");
            b.AddContent(11, Title);
            b.CloseElement();
            b.OpenElement(12, "button");
            b.AddAttribute(13, "type", "button");
            b.AddAttribute(14, "class", "k-button k-window-action");
            b.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            b.AddContent(16, "×");
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(17, "div");
            b.AddAttribute(18, "class", "k-window-content k-dialog-content");
            b.AddContent(19, DialogContent);
            b.CloseElement();
            b.OpenElement(20, "div");
            b.AddAttribute(21, "class", $"k-dialog-actions k-actions-{ButtonsLayout.ToString().ToLowerInvariant()}");
            b.AddContent(22, DialogButtons);
            b.CloseElement();
            b.CloseElement();
        }
    }

    // Cascaded by TelerikRootComponent; the app only receives it.
    public class DialogFactory { }

    public class TelerikRootComponent : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// This DialogFactory has no members, unlike Telerik's, which offers AlertAsync,
        /// ConfirmAsync and PromptAsync, so no predefined dialog can be opened through it in this
        /// stub.
        /// </summary>
        private readonly DialogFactory _dialogs = new();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-root");
            b.OpenComponent<CascadingValue<DialogFactory>>(2);
            b.AddAttribute(3, "Value", _dialogs);
            b.AddAttribute(4, "IsFixed", true);
            b.AddAttribute(5, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }
}
