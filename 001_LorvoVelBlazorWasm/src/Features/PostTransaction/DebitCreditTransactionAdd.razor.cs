/*
 * Wires a Blazor component to its view model and forwards the component's events. On
 * initialization the view model receives the component's re-render method and the close callback,
 * so view model code can refresh or close the form itself. Focus events go to an injected JS
 * helper, and drop-down changes go to a shared helper.
 */
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;

namespace LorvoVel.BlazorWasm.Features.PostTransaction {
    public partial class DebitCreditTransactionAdd : ComponentBase {
        [Inject]
        private JSHelper _jsHelper { get; set; }

        [Parameter]
        public DebitCreditTransactionAddViewModel ViewModel { get; set; }

        [Parameter, EditorRequired]
        public Action OnClose { get; set; }

        protected override void OnInitialized() {
            // ViewModel must be supplied before initialization, since a null parameter throws
            // here.
            ViewModel.StateHasChanged = StateHasChanged;
            ViewModel.OnClose = OnClose;

            base.OnInitialized();
        }

        private async Task FocusInHandler(FocusEventArgs e) {
            // Asks the JS helper to select the text of the element keyed "Description" each time
            // focus enters.
            await _jsHelper.SelectText("Description");
        }

        /// <summary>
        /// Both drop-down handlers pass the view model, the chosen value, and an id name and list
        /// name as strings to the shared helper.
        /// </summary>
        public void OnPostingCodeDropDownChange(object valueId) {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "PostingCodeId", "PostingCodes");
        }

        public void OnDepartmentDropDownChange(object valueId) {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "DepartmentId", "Departments");
        }
    }
}
