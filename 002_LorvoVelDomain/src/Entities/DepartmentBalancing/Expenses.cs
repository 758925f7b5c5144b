/*
 * Expense group of a balancing record; Total adds its three parts and is subtracted from ending
 * cash.
 */
namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class Expenses
{
    public decimal Disbursements { get; set; }
    public decimal Escrow { get; set; }
    public decimal NonExpenseItems { get; set; }

    public decimal Total => Disbursements + Escrow + NonExpenseItems;
}
