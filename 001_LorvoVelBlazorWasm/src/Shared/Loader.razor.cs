/*
 * Modal loading overlay that wraps the page content and registers itself in ILoaderAccessor so any
 * code can show, update or hide it. Each change re-renders both this component and the parent
 * through OnStateHasChanged.
 */
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Shared
{
    public partial class Loader
    {
        [Inject] private ILoaderAccessor LoaderAccessor { get; set; } = null!;

        private bool IsLoading { get; set; }
        private string Message{ get; set; } = _defaultMessageText;
        private const string _defaultMessageText = "Processing your request...";

        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public Action OnStateHasChanged { get; set; } = null!;

        public virtual void Show(string? message = "")
        {
            // A null or empty message keeps the current text, which is the default after Hide.
            if (!string.IsNullOrEmpty(message))
            {
                Message = message;
            }

            IsLoading = true;
            StateHasChanged();
            // Required parameter: it is called without a null check, so the parent must supply it.
            OnStateHasChanged();
        }

        public void UpdateMessage(string message)
        {
            Message = message;
            StateHasChanged();
            OnStateHasChanged();
        }

        public virtual void Hide()
        {
            IsLoading = false;
            // Resets the text so a custom message does not carry over to the next Show.
            Message = _defaultMessageText;
            StateHasChanged();
            OnStateHasChanged();
        }

        protected override void OnInitialized()
        {
            LoaderAccessor.Loader = this;
            base.OnInitialized();
        }
    }
}
