/*
 * Shows a modal dialog in which the user picks an account through an autocomplete, then passes the
 * chosen account id to a callback. A caller invokes Show with a title and a callback. Show clears
 * the previous choice, opens the dialog and requests a rerender. The autocomplete writes the name
 * and id back into this component's properties through change callbacks. Ok hands the stored id to
 * the callback, while Cancel only closes the dialog.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.Dialogs
{
    public class ChooseAccountDialog : ComponentBase
    {
        /// <summary>
        /// Added without a value to both wrapper divs, so the content and the footer carry the same
        /// extra attribute.
        /// </summary>
        private const string ScopeAttribute = "b-1i9tfjarl4";

        private string Title { get; set; }

        private bool Visible { get; set; }

        /// <summary>
        /// Nothing in this class changes it, so the autocomplete always receives true.
        /// </summary>
        private bool WithValidOwners { get; set; } = true;

        private Action<int> OnOk { get; set; }

        private int SelectedAccountId { get; set; }

        private string SelectedAccountName { get; set; } = string.Empty;

        /// <summary>
        /// Ok invokes the callback stored here. StateHasChanged is needed because a call from
        /// outside the component's own event handling does not trigger a rerender by itself.
        /// </summary>
        public void Show(string title, Action<int> onConfirm)
        {
            ResetValues();

            Title = title;
            Visible = true;
            OnOk = onConfirm;

            StateHasChanged();
        }

        /// <summary>
        /// Clearing both values keeps a reopened dialog from showing or returning the previous
        /// pick, so an untouched dialog confirms with id 0.
        /// </summary>
        private void ResetValues()
        {
            SelectedAccountId = 0;
            SelectedAccountName = string.Empty;
        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// The fragments are rebuilt on each render from the current property values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikDialog>(0);
            builder.AddAttribute(1, "Visible", Visible);
            builder.AddAttribute(2, "Title", Title);
            builder.AddAttribute(3, "ButtonsLayout", DialogButtonsLayout.End);
            builder.AddAttribute(4, "DialogContent", (RenderFragment)BuildDialogContent);
            builder.AddAttribute(16, "DialogButtons", (RenderFragment)BuildDialogButtons);
            builder.CloseComponent();
        }

        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "choose-acc-dialog-content");
            builder.AddAttribute(7, ScopeAttribute);
            builder.OpenComponent<Autocomplete>(8);
            builder.AddAttribute(9, "RouteEntity", "account");
            builder.AddAttribute(10, "Id", "account");
            builder.AddAttribute(11, "WithValidOwners", WithValidOwners);
            builder.AddAttribute(12, "Value", SelectedAccountName);
            // Each callback is created with this component as receiver, so a change from the
            // autocomplete stores the value and then rerenders the dialog.
            builder.AddAttribute(13, "ValueChanged",
                EventCallback.Factory.Create<string>(this, (Action<string>)(value => SelectedAccountName = value)));
            builder.AddAttribute(14, "SelectedId", SelectedAccountId);
            builder.AddAttribute(15, "SelectedIdChanged",
                EventCallback.Factory.Create<int>(this, (Action<int>)(value => SelectedAccountId = value)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildDialogButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "choose-acc-dialog-footer");
            builder.AddAttribute(19, ScopeAttribute);

            builder.OpenComponent<NavLink>(20);
            // Cancel only hides the dialog. The callback is not called, and the selection stays
            // until the next Show resets it.
            builder.AddAttribute(21, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => Visible = false));
            builder.AddAttribute(22, "class", "btn btn-link primary-link");
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content => content.AddContent(24, "Cancel")));
            builder.CloseComponent();

            builder.AddMarkupContent(25, "\n            ");

            builder.OpenComponent<TelerikButton>(26);
            builder.AddAttribute(27, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    // The dialog is hidden first, then the callback receives the id, so picking an
                    // account with id 42 calls onConfirm(42).
                    Visible = false;
                    OnOk.Invoke(SelectedAccountId);
                }));
            builder.AddAttribute(28, "ThemeColor", "primary");
            builder.AddAttribute(29, "class", "k-rounded-full primary-button");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(content => content.AddContent(31, "Ok")));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
