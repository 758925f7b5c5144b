/*
 * Broadcasts a transactions-changed event; an empty starting handler lets it fire with no
 * subscribers.
 */
namespace LorvoVel.BlazorWasm.Features.Transactions.ViewModels;

public class TransactionsMediator
{
    public event Action OnTransactionsChanged;

    public TransactionsMediator()
    {
        OnTransactionsChanged = () => { };
    }

    public void NotifyStateChanged() => OnTransactionsChanged();
}
