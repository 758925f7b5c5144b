/*
 * Drives the modal that confirms reversing every transaction sharing one sequence number.
 * LoadAsync fetches those rows, sums them into debit and credit totals, picks a department label
 * and then asks the view to redraw. ReverseAsync calls the service and reports the outcome. The
 * parent supplies both modal-closing callbacks, so it owns visibility and the grid refresh, and
 * the operation type only changes the department label and the success wording.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.TransactionDtos;

namespace LorvoVel.BlazorWasm.Features.Transactions.ViewModels;

public class ReverseTransactionViewModel
{
    /// <summary>
    /// Compared with the money market interest code to choose the multi-department label and the
    /// background-run message.
    /// </summary>
    private readonly int _operationTypeId;
    private readonly TransactionsService _transactionsService;
    private readonly Action _closeModal;
    private readonly Action _closeModalAndGridRebind;
    private ILoaderAccessor? _loaderAccessor;
    private ErrorHandler? _errorHandler;
    private List<TransactionOutDto> _transactions = new();

    public ReverseTransactionViewModel(
        int operationTypeId,
        int sequence,
        TransactionsService transactionsService,
        Action closeModal,
        Action closeModalAndGridRebind,
        ILoaderAccessor loaderAccessor,
        IErrorHandlerAccessor errorHandlerAccessor)
    {
        _operationTypeId = operationTypeId;
        _transactionsService = transactionsService;
        _closeModal = closeModal;
        _closeModalAndGridRebind = closeModalAndGridRebind;
        _loaderAccessor = loaderAccessor;
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        Sequence = sequence;
    }

    public int Sequence { get; }
    public decimal DebitTotal { get; private set; }
    public decimal CreditTotal { get; private set; }
    public int NumberOfTransactions { get; private set; } = 0;
    public string? Department { get; private set; }

    public string AreUSureWantToReverseText => @"If totals are correct, press Reverse button to Reverse these transactions";

    public async Task LoadAsync(IView view)
    {
        // With no rows the totals stay zero, Department stays null and the view is not told to
        // redraw.
        _transactions = await _transactionsService.GetTransactions(Sequence);
        if (_transactions.Count == 0)
            return;

        // Rows with transaction type id 1 feed DebitTotal and id 2 feed CreditTotal; rows with any
        // other or a null type count toward NumberOfTransactions but toward neither total.
        DebitTotal = _transactions.Where(t => t.TransactionType?.Id == 1).Sum(t => t.Amount);
        CreditTotal = _transactions.Where(t => t.TransactionType?.Id == 2).Sum(t => t.Amount);
        NumberOfTransactions = _transactions.Count;
        if (_operationTypeId == (int)OperationTypeCode.MoneyMarketInterest)
        {
            // Money market interest batches may span departments: one distinct name (a null name
            // counts as a value) is shown as is, and two or more give "All".
            var departments = _transactions.Select(t => t.Account?.Department?.Name).Distinct().ToList();
            Department = departments.Count == 1 ? departments.First() : "All";
        }
        else
        {
            Department = _transactions[0].Account?.Department?.Name;
        }
        view.UpdateView();
    }

    public void Cancel() => _closeModal();

    public async Task ReverseAsync()
    {
        _loaderAccessor!.Loader.Show("Reversing transaction...");
        try
        {
            if (await _transactionsService.ReverseTransaction(Sequence))
            {
                if (_operationTypeId == (int)OperationTypeCode.MoneyMarketInterest)
                    _errorHandler!.ShowSuccessMessage($"Reversal for sequence number {Sequence} will run in the background. " +
                                                      $"You will be notified when the reversal completes.");
                else
                    _errorHandler!.ShowSuccessMessage($"Reversal for sequence number {Sequence} was successful");
            }
        }
        finally
        {
            _loaderAccessor!.Loader.Hide();
        }
        // Reached whenever the service call returns, true or false; an exception skips it, leaving
        // the modal open after the loader is hidden.
        _closeModalAndGridRebind();
    }
}
