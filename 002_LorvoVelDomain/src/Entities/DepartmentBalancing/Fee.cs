/*
 * Fee balances of a balancing record. Each total is current minus previous, so previous 120 and
 * current 150 give 30, and a drop gives a negative total.
 */
namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class Fee
{
    public decimal PreviousBalanceAuto { get; set; }
    public decimal CurrentBalanceAuto { get; set; }
    public decimal TotalFeesAuto => CurrentBalanceAuto - PreviousBalanceAuto;

    public decimal PreviousBalanceManual { get; set; }
    public decimal CurrentBalanceManual { get; set; }
    public decimal TotalFeesManual => CurrentBalanceManual - PreviousBalanceManual;
}
