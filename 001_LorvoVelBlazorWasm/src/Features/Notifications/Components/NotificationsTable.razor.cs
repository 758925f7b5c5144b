/*
 * Loads the user's notifications once at initialization, sorted by SentDate descending, and
 * renders them as a clickable table whose rows carry a read or unread class. Clicking a row calls
 * OpenAsync, which selects that notification so a DetailedModal renders for it. For an unread
 * notification, OpenAsync also asks the server to mark it read. The modal's VisibleChanged
 * callback clears the selection when it reports false, which removes the modal from the render
 * tree.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Services.State;
using LorvoVel.Shared.Dtos.NotificationDtos;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace LorvoVel.BlazorWasm.Features.Notifications.Components
{
    /// <summary>
    /// The signed-in user's notifications, newest first; opening one shows it in DetailedModal and
    /// marks it read, which updates the unread count the badge shows.
    /// </summary>
    [Route("/notifications")]
    [Authorize(Policy = "CydeNexUser")]
    public class NotificationsTable : ComponentBase
    {
        [Inject] private NotificationService NotificationService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }

        /// <summary>
        /// Starts empty, so the first render, which happens before the search completes, draws an
        /// empty table.
        /// </summary>
        private List<NotificationOutDto> _notifications = new();
        private NotificationOutDto _selected;

        public NotificationsTable()
        {

        }

        protected override async Task OnInitializedAsync()
        {
            var result = await NotificationService.SearchAsync(new SearchRequest(sorts: new List<QuerySort> { new("SentDate", "desc") }));
            // A null result or null Items yields an empty list, so the render loop always has a
            // list to iterate.
            _notifications = result?.Items ?? new List<NotificationOutDto>();
        }

        private async Task OpenAsync(NotificationOutDto notification)
        {
            _selected = notification;
            // The local flag and the unread count change only when the server reports success.
            // Already-read notifications skip the call but still open.
            if (!notification.IsRead && await NotificationService.MarkAsRead(notification.Id))
            {
                notification.IsRead = true;
                // The count is refetched from the server rather than decremented locally, and the
                // shared StateContainer carries it to other components.
                StateContainer.UnreadNotificationAmount = await NotificationService.GetUnreadAmount();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "notifications-table");
            foreach (var notification in _notifications)
            {
                builder.OpenElement(2, "tr");
                builder.AddAttribute(3, "class", notification.IsRead ? "read" : "unread");
                // Each row's handler captures its own notification. Creating the handler with this
                // as receiver re-renders the table after OpenAsync finishes, which refreshes the
                // row class and the "New" cell.
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAsync(notification)));
                builder.OpenElement(5, "td");
                builder.AddContent(6, notification.SentDate.ToString("MM/dd/yyyy"));
                builder.CloseElement();
                builder.OpenElement(7, "td");
                builder.AddContent(8, notification.ShortName);
                builder.CloseElement();
                builder.OpenElement(9, "td");
                builder.AddContent(10, notification.Description);
                builder.CloseElement();
                builder.OpenElement(11, "td");
                builder.AddContent(12, notification.IsRead ? "" : "New");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            if (_selected != null)
            {
                builder.OpenComponent<DetailedModal>(13);
                builder.AddAttribute(14, "IsModalVisible", true);
                builder.AddAttribute(15, "Notification", _selected);
                // On close the selection is cleared, so the next render omits the modal. A true
                // value leaves the notification selected.
                builder.AddAttribute(16, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => { if (!visible) _selected = null; }));
                builder.CloseComponent();
            }
        }
    }
}
