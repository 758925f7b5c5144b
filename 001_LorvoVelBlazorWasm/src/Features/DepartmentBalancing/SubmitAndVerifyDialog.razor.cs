/*
 * Confirmation window: Show stores the callback and opens the window, and Submit hides it, clears
 * the checkbox and calls the callback without awaiting its Task.
 */
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.DepartmentBalancing
{
    public partial class SubmitAndVerifyDialog : ComponentBase
    {
        [Parameter] public bool IsSelected { get; set; }
        [Parameter] public bool IsVisible { get; set; }
        private Func<Task> OnConfirm { get; set; }
        public void Show(Func<Task> onConfirm)
        {
            IsVisible = true;

            OnConfirm = onConfirm;

            StateHasChanged();
        }

        public void Submit()
        {
            IsVisible = false;

            IsSelected = false;

            OnConfirm();
        }
    }
}
