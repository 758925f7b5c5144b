/*
 * Shows pop-up notices for API errors and for plain error and success messages, and registers
 * itself in IErrorHandlerAccessor so code outside the component tree can reach it. Every notice
 * goes through NotificationComponent, which @ref assigns only after the component renders. Any
 * method called before that has no component to show the notice with.
 */
using LorvoVel.Shared.Api;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Shared
{
    public partial class ErrorHandler
    {
        [Inject] private ILoaderAccessor LoaderAccessor { get; set; } = null!;
        [Inject] private IErrorHandlerAccessor ErrorHandlerAccessor { get; set; } = null!;

        private string? Message { get; set; }
        private bool ShowMessage { get; set; }
        private TelerikNotification NotificationComponent { get; set; } = null!;

        /// <summary>
        /// Starts at the earliest possible time, so the first "not permitted" notice always shows.
        /// </summary>
        private long _authorizeExceptionLastTimeShown = DateTime.MinValue.Ticks;

        [Parameter] public RenderFragment? ChildContent { get; set; }

        public void ProcessApiError(ApiResponse response)
        {
            // An API error ends any loading overlay before its notices appear.
            LoaderAccessor.Loader.Hide();

            if (response.Code == 20)
            {
                var notification = new NotificationModel { Text = "Action is not permitted", ThemeColor = "error" };

                // Shows the notice at most once per 2 × (AnimationDuration + CloseAfter) ms. For
                // example, 300 and 5000 give a 10,600 ms window.
                if (_authorizeExceptionLastTimeShown < DateTime.Now.AddMilliseconds(-(NotificationComponent.AnimationDuration + notification.CloseAfter) * 2).Ticks)
                {
                    NotificationComponent.Show(notification);
                    _authorizeExceptionLastTimeShown = DateTime.Now.Ticks;
                }

                return;
            }

            // Every other response gets one notice per message, coloured by the message's Type.
            foreach (var message in response.Messages)
            {
                NotificationComponent.Show(new NotificationModel {Text = message.Message, ThemeColor = message.Type});
            }
        }

        public void ShowErrorMessage(string message)
        {
            NotificationComponent.Show(new NotificationModel { Text = message, ThemeColor = "error" });
        }

        public void ShowErrorMessages(ICollection<string> messages)
        {
            // Joins all messages into one notice, so ["a", "b"] shows "a; b".
            var allMessages = string.Join("; ", messages);
            NotificationComponent.Show(new NotificationModel { Text = allMessages, ThemeColor = "error" });
        }

        public void ShowSuccessMessage(string message)
        {
            NotificationComponent.Show(new NotificationModel { Text = message, ThemeColor = "success" });
        }

        protected override void OnInitialized()
        {
            // Publishes this instance to the accessor, which is how other code calls these
            // methods.
            ErrorHandlerAccessor.ErrorHandler = this;
            base.OnInitialized();
        }
    }
}
