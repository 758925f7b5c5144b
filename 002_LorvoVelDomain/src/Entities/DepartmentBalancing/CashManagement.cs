/*
 * Holds purchase and sale amounts, and derives Total as sales minus purchases.
 */
namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class CashManagement
{
    public decimal Purchases { get; set; }
    public decimal Sales { get; set; }
    public decimal Total => Sales - Purchases;
}
