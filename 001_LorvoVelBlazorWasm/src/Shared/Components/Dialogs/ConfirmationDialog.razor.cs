/*
 * Provides a reusable yes/no dialog. Show stores the text and callbacks, then re-renders. The
 * confirm button, the decline link or closing the dialog hides it and awaits the matching
 * callback.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;


namespace LorvoVel.BlazorWasm.Shared.Components.Dialogs
{
    public partial class ConfirmationDialog : ComponentBase
    {
        string Title { get; set; }
        string Text { get; set; }
        bool Visible { get; set; }
        string ConfirmButtonText { get; set; }
        string DeclineButtonText { get; set; }
        Func<Task> OnConfirm { get; set; }
        Func<Task> OnCancel { get; set; }
        public void Show(string title, string text, Func<Task> onConfirm, string confirmButtonText = "Delete", string declineButtonText = "Cancel")
        {
            Title = title;
            Text = text;
            ConfirmButtonText = confirmButtonText;
            DeclineButtonText = declineButtonText;
            Visible = true;
            OnConfirm = onConfirm;
            OnCancel = null;
            StateHasChanged();
        }

        public Task HandleVisibleChanged(bool isVisible)
        {
            // When the dialog reports itself hidden, this is treated as a cancel; reporting
            // visible needs no work.
            return isVisible ?
                Task.CompletedTask :
                CancelAsync();
        }
        /// <summary>
        /// Only this overload sets OnCancel; a later call to the shorter Show clears the earlier
        /// cancel callback.
        /// </summary>
        public virtual void Show(string title, string text, Func<Task> onConfirm, Func<Task> onCancel,
            string confirmButtonText = "Delete", string declineButtonText = "Cancel")
        {
            Show(title, text, onConfirm, confirmButtonText, declineButtonText);
            OnCancel = onCancel;
        }
        public async Task CancelAsync()
        {
            // Visible is cleared before the await, so the dialog can hide while the callback runs.
            Visible = false;

            if (OnCancel != null)
            {

                await OnCancel();
            }

        }
        public async Task ConfirmAsync()
        {
            Visible = false;

            await OnConfirm();


        }
    }
}
