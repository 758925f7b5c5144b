/*
 * Drives the modal that toggles statement suppression for every transaction sharing one sequence
 * number. LoadAsync fetches the rows, totals them and derives the command word from the first
 * row's StatementFlag. That word then sets the window title and the prompt text, and it picks the
 * service call that SuppressUnSuppressAsync makes. LoadAsync must finish first, because the action
 * branches on that word. The parent supplies the callbacks that close the modal and refresh the
 * grid.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.TransactionDtos;

namespace LorvoVel.BlazorWasm.Features.Transactions.ViewModels;

public class SuppressTransactionViewModel
{
    private readonly TransactionsService _transactionsService;
    private readonly Action _closeModal;
    private readonly Action _closeModalAndGridRebind;
    private ILoaderAccessor? _loaderAccessor;
    private IErrorHandlerAccessor? _errorHandlerAccessor;
    private List<TransactionOutDto> _transactions = new();

    public SuppressTransactionViewModel(
        int sequence,
        TransactionsService transactionsService,
        Action closeModal,
        Action closeModalAndGridRebind,
        ILoaderAccessor loaderAccessor,
        IErrorHandlerAccessor errorHandlerAccessor)
    {
        _transactionsService = transactionsService;
        _closeModal = closeModal;
        _closeModalAndGridRebind = closeModalAndGridRebind;
        Sequence = sequence;
        _loaderAccessor = loaderAccessor;
        _errorHandlerAccessor = errorHandlerAccessor;
    }

    public int Sequence { get; }
    public decimal DebitTotal { get; private set; }
    public decimal CreditTotal { get; private set; }
    public int NumberOfTransactions { get; private set; } = 0;
    public string? Department { get; private set; }

    public string? AreUSureWantToReverseText { get; private set; }

    public string? SuppressCommandName { get; private set; }

    public string? WindowTitle { get; private set; }

    public async Task LoadAsync(IView view)
    {
        _transactions = await _transactionsService.GetTransactions(Sequence);
        // With no rows the command name, title and prompt stay null and the view is not redrawn.
        if (_transactions.Count == 0)
            return;
        // Type id 1 rows sum into DebitTotal and id 2 rows into CreditTotal; rows of other types
        // are only counted.
        DebitTotal = _transactions.Where(t => t.TransactionType?.Id == 1).Sum(t => t.Amount);
        CreditTotal = _transactions.Where(t => t.TransactionType?.Id == 2).Sum(t => t.Amount);
        NumberOfTransactions = _transactions.Count;
        var firstTransaction = _transactions[0];
        Department = firstTransaction.Account?.Department?.Name;
        // Only the first row decides the command: a set StatementFlag yields "Suppress", a clear
        // one "Unsuppress", and the other rows are not checked.
        SuppressCommandName = firstTransaction.StatementFlag ? @"Suppress" : @"Unsuppress";
        WindowTitle = $"{SuppressCommandName} Transaction Totals";
        // Lowercases the command word, e.g. "If totals are correct, press suppress button to
        // suppress these transactions".
        AreUSureWantToReverseText =
            $"If totals are correct, press {SuppressCommandName.ToLower()} button to {SuppressCommandName.ToLower()} these transactions";
        view.UpdateView();
    }

    public void Cancel() => _closeModal();

    public async Task SuppressUnSuppressAsync()
    {
        _loaderAccessor!.Loader.Show($"{SuppressCommandName} transaction...");
        try
        {
            // Exact string match against the values set in LoadAsync; if the name is still null,
            // neither service call is made, but the loader still shows and the modal still closes.
            if (SuppressCommandName == @"Suppress")
            {
                if (await _transactionsService.SuppressTransaction(Sequence))
                    _errorHandlerAccessor!.ErrorHandler.ShowSuccessMessage(
                        $"Suppress for sequence number {Sequence} will run in the background. " +
                        "You will be notified when the suppress completes.");
            }
            else if (SuppressCommandName == @"Unsuppress")
            {
                if (await _transactionsService.UnSuppressTransaction(Sequence))
                    _errorHandlerAccessor!.ErrorHandler.ShowSuccessMessage(
                        $"Unsuppress for sequence number {Sequence} will run in the background. " +
                        "You will be notified when the unsuppress completes.");
            }
        }
        finally
        {
            _loaderAccessor!.Loader.Hide();
        }
        // Runs after either branch and whatever the service returned; only an exception skips it.
        _closeModalAndGridRebind();
    }
}
