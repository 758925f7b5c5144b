/*
 * Confirmation window: Show stores the callback and opens the window, and Submit hides it, clears
 * the checkbox, awaits the callback's Task and then re-renders.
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

        public async Task Submit()
        {
            IsVisible = false;

            IsSelected = false;

            await OnConfirm();

            StateHasChanged();
        }
    }
}
