/*
 * Binds an edit context to the passed-in view model and has that model load its data when the
 * component initializes.
 */
using LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.GLAccounts
{
    public partial class GLAccountAddOrEdit : ComponentBase
    {
        [Parameter] 
        public GLAccountAddOrEditViewModel GLAccount { get; set; } = default!;

        private EditContext _editContext = default!;

        protected override async Task OnInitializedAsync()
        {
            // The first render can happen before this await finishes.
            await GLAccount.LoadAsync();
            await base.OnInitializedAsync();
        }

        protected override void OnInitialized()
        {
            // Blazor runs this synchronous hook before OnInitializedAsync, so the edit context
            // wraps the model before LoadAsync is called.
            _editContext = new EditContext(GLAccount);
            base.OnInitialized();
        }
    }
}
