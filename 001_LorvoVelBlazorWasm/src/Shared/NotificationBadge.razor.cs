/*
 * Bell icon with the unread count from StateContainer. It re-renders whenever StateContainer
 * raises OnChange, and keeps NotificationScheduler polling the count while it is shown.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Services.State;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Shared
{
    public partial class NotificationBadge : IDisposable
    {
        [Inject] private StateContainer StateContainer { get; set; } = null!;
        [Inject] private NotificationScheduler NotificationScheduler { get; set; } = null!;
        public string notificationsUrl = "/notifications";

        protected override Task OnInitializedAsync()
        {
            StateContainer.OnChange += OnStateChanged;
            return NotificationScheduler.Run();
        }

        // The count is set from the scheduler's timer, outside the renderer's dispatcher.
        private void OnStateChanged() => InvokeAsync(StateHasChanged);

        public void Dispose()
        {
            // Unsubscribes so the container stops calling a disposed component.
            StateContainer.OnChange -= OnStateChanged;
            NotificationScheduler.Dispose();
        }
    }
}
