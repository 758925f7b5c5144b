/*
 * Code-behind for a tax bill payment form. At initialization it links the view model to this
 * component's re-render and close callbacks. It then routes grid edit and delete actions, due date
 * and tax year changes, and dropdown selections back into that view model. Most handlers finish
 * with Grid.Rebind so the grid reflects the new values. ViewModel must be set before
 * initialization, because the handlers dereference it without null checks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;

namespace LorvoVel.BlazorWasm.Features.PostTransaction
{
    public partial class TaxBillPaymentTransaction
    {
        private TaxBillModal TaxBillModal { get; set; } = null!;

        private ConfirmationDialog DeleteConfirmationDialog { get; set; } = null!;

        [Parameter, EditorRequired]
        public TaxBillPaymentTransactionViewModel? ViewModel { get; set; }

        [Parameter, EditorRequired]
        public Action OnClose { get; set; } = null!;

        [Inject] private JSHelper _jsHelper { get; set; } = null!;

        
        public async Task OnTaxBillEdit(object item)
        {
            // Items of any other type are ignored silently, so a mis-bound grid does nothing
            // instead of throwing.
            if (item is not TaxBillGridItemViewModel taxBillItem)
                return;

            // Grid.Rebind is handed to the modal as a callback, so the grid refresh happens when
            // the modal invokes it, not here.
            TaxBillModal.Show(taxBillItem.Id, ModalMode.Edit, ViewModel!.Grid.Rebind);
        }


        public async Task OnTaxBillDelete(object item)
        {
            if (item is not TaxBillGridItemViewModel taxBillItem)
                return;

            DeleteConfirmationDialog.Show("Remove Tax Bill?",
                "Are you sure you want to remove Tax Bill? This action cannot be undone.",
                async () =>
                {
                    // The delete is awaited before the rebind, so the grid reloads only after the
                    // removal has finished.
                    await ViewModel!.OnTaxBillDelete(taxBillItem.Id);
                    ViewModel!.Grid.Rebind();
                },
                "Delete",
                "Cancel");
        }

        public void DueDateValueChangedEvent(DateTime? theUserInput)
        {
            // Changing the due date filter has no effect on the rows until the following Rebind
            // runs.
            ViewModel!.DueDate = theUserInput;
            ViewModel!.Grid.Rebind();
        }

        public void TaxYearValueChangedEvent(short? taxYear)
        {
            ViewModel!.TaxYear = taxYear;
            ViewModel!.Grid.Rebind();
        }

        protected override void OnInitialized()
        {
            // Lets the view model trigger a re-render of this component after its own asynchronous
            // work.
            ViewModel!.StateHasChanged = StateHasChanged;
            ViewModel!.OnClose = OnClose;
            base.OnInitialized();
        }

        private async Task FocusInHandler(FocusEventArgs e)
        {
            await _jsHelper.SelectText("Description");
        }

        public void OnPostingCodeDropDownChange(object valueId)
        {
            // Property names are passed through nameof, so renaming them keeps the helper lookup
            // in step.
            DropDownDisableHelper.OnDropDownChange<TaxBillPaymentTransactionViewModel>(ViewModel!, valueId,
                nameof(ViewModel.PostingCodeId), nameof(ViewModel.PostingCodes));
        }

        public void OnDepartmentDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange<TaxBillPaymentTransactionViewModel>(ViewModel!, valueId,
                nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }
    }
}
