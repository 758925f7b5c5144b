/*
 * Backs a modal window for adding, viewing or editing a transaction. Show stores the mode and any
 * positive transaction Sequence, makes the window visible and requests a rerender. Cancel hides
 * it, and every hide resets both values through Clear.
 */
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.TransactionDtos;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction;
public partial class PostTransactionWindow : ComponentBase
{
    [Parameter, EditorRequired]
    public RenderFragment WindowContent { get; set; }

    private string ModalTitle
    {
        get
        {
            if (ModalMode == ModalMode.View) return "View Transaction";
            if (ModalMode == ModalMode.Edit) return "Edit Transaction";
            return "Post Transaction";
        }
    }
    public void Show(TransactionOutDto transaction = null, ModalMode modalMode = ModalMode.Add)
    {
        // A null transaction or a Sequence of zero or less leaves Sequence unchanged, which is
        // null after any hide.
        if (transaction is not null && transaction.Sequence > 0)
            Sequence = transaction.Sequence;

        ModalMode = modalMode;
        VisibleChanged(true);
        StateHasChanged();
    }

    public int? Sequence { get; private set; }
    public ModalMode ModalMode { get; private set; }

    public void Cancel()
    {
        VisibleChanged(false);
        StateHasChanged();
    }

    private bool IsVisible { get; set; }

    private void VisibleChanged(bool visible)
    {
        // Resetting on hide means a later Show starts from Add with no Sequence unless it passes
        // them.
        if(visible is false)
            Clear();
        IsVisible = visible;
    }

    private void Clear()
    {
        Sequence = null;
        ModalMode = ModalMode.Add;
    }
}
