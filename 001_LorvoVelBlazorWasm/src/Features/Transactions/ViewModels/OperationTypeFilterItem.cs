/*
 * Wraps one operation type lookup as an item for the transactions filter list.
 */
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Features.Transactions.ViewModels;

public class OperationTypeFilterItem
{
    public OperationTypeFilterItem(LookupDto operationType)
    {
        OperationType = operationType;
    }

    public LookupDto OperationType { get; }
}
