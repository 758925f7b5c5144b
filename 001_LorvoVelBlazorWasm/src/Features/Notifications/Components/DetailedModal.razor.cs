/*
 * Renders a fixed-size modal Telerik window that shows one notification's description, either as
 * plain text or as a link to the page the notification concerns. BuildRenderTree builds the window
 * by hand and calls BuildLink each time the content renders. BuildLink picks a route from the
 * notification's subtype, type, department and account ids. The window's VisibleChanged and the
 * footer Close button both go through OnVisibleChanged, which updates the local flag and reports
 * the new visibility to the parent.
 */
using LorvoVel.Shared.Dtos.NotificationDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Notifications.Components
{
    public class DetailedModal : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every element this component renders, so that style
        /// rules scoped to that attribute match them. Keep it identical on each element.
        /// </summary>
        private const string CssScope = "b-xyob99dtx2";

        [Parameter]
        public bool IsModalVisible { get; set; }
        [Parameter]
        public NotificationOutDto Notification { get; set; }
        [Parameter]
        public EventCallback<bool> VisibleChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Modal", true);
            builder.AddAttribute(2, "CloseOnOverlayClick", true);
            builder.AddAttribute(3, "Width", "500px");
            builder.AddAttribute(4, "Centered", true);
            builder.AddAttribute(5, "Draggable", false);
            builder.AddAttribute(6, "Resizable", false);
            builder.AddAttribute(7, "Height", "300px");
            // Visible follows IsModalVisible as passed in by the parent, and the window reports
            // changes back through the callback on the next attribute.
            builder.AddAttribute(8, "Visible", IsModalVisible);
            builder.AddAttribute(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnVisibleChanged));
            builder.AddAttribute(10, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddMarkupContent(11, $"<span {CssScope}>Detailed View</span>");
            }));
            builder.AddAttribute(12, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(13);
                actions.AddAttribute(14, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.AddAttribute(15, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenElement(16, "div");
                content.AddAttribute(17, CssScope);
                // An empty link means there is no target page, so the description renders as a
                // plain div instead of an anchor.
                string link = BuildLink();
                if (link == string.Empty)
                {
                    content.OpenElement(18, "div");
                    content.AddAttribute(19, "class", "description");
                    content.AddAttribute(20, CssScope);
                    content.AddContent(21, Notification.Description);
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(22, "a");
                    content.AddAttribute(23, "href", link);
                    content.AddAttribute(24, "class", "link description");
                    content.AddAttribute(25, CssScope);
                    content.AddContent(26, Notification.Description);
                    content.CloseElement();
                }
                content.CloseElement();
                content.AddMarkupContent(27, "\n        ");
                content.OpenElement(28, "div");
                content.AddAttribute(29, "class", "modal-form-footer");
                content.AddAttribute(30, CssScope);
                content.OpenComponent<TelerikButton>(31);
                // The footer button closes the window the same way the window's own close does, by
                // passing false to OnVisibleChanged.
                content.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnVisibleChanged(false)));
                content.AddAttribute(33, "Rounded", "full");
                content.AddAttribute(34, "ThemeColor", "primary");
                content.AddAttribute(35, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(36, "Close");
                }));
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets the local flag and re-renders this component with the new visibility, and also
        /// notifies the parent, which may remove the modal entirely.
        /// </summary>
        public void OnVisibleChanged(bool isVisible)
        {
            IsModalVisible = isVisible;
            VisibleChanged.InvokeAsync(isVisible);
            StateHasChanged();
        }

        private string GetLink(int departmentId)
        {
            // A department id of 0 sends the user to division-level balancing. Any other id, for
            // example 7, gives "/DepartmentBalancing/7".
            return departmentId != 0 ? $"/DepartmentBalancing/{departmentId}" : $"/DivisionBalancing";
        }

        private string BuildLink()
        {
            // Without a subtype, only type 2 gets a link. Subtypes 1 and 4 fall back to
            // "/accounts" when AccountId is null. For example, subtype 1 with AccountId 42 gives
            // "/account/42/edit/review", while subtype 5 gives an empty string and so plain text.
            if (Notification.NotificationSubTypeId == null)
                return Notification.NotificationTypeId == 2 ? GetLink(Notification.DepartmentId) : string.Empty;
            else if (Notification.NotificationSubTypeId == 1)
                return Notification.AccountId != null ? $"/account/{Notification.AccountId}/edit/review" : "/accounts";
            else if (Notification.NotificationSubTypeId == 2)
                return GetLink(Notification.DepartmentId);
            else if (Notification.NotificationSubTypeId == 3)
                return "/system-information";
            else if (Notification.NotificationSubTypeId == 4)
                return Notification.AccountId != null ? $"/account/{Notification.AccountId}/edit/farms" : "/accounts";
            else
                return string.Empty;
        }
    }
}
