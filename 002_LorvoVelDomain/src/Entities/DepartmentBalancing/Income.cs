/*
 * Income group of a balancing record; Total sums its four parts and is added into ending cash.
 */
namespace LorvoVel.Domain.Entities.DepartmentBalancing;

public class Income
{
    public decimal Deposits { get; set; }
    public decimal Escrow { get; set; }
    public decimal Interest { get; set; }
    public decimal NonCheckItems { get; set; }
    public decimal Total => Deposits + Escrow + Interest + NonCheckItems;
}
