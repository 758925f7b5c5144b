/*
 * Debit and credit cash-management details, set only at initialisation.
 */
namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class TodayTransactionBalance
{
    public CashManagementDetails Debit { get; init; } = null!;
    public CashManagementDetails Credit { get; init; } = null!;
}
