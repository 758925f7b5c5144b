/*
 * Holds estimated and actual interest figures for accounts, grouped under a MoneyMarketInterest
 * container. Each AccountInterest pairs an estimated rate with an optional actual rate and works
 * out their gap.
 */
namespace LorvoVel.Domain.Entities.MoneyMarkets;

public class AccountInterest
{
    public int AccountId { get; set; }
    public string AccountNumber { get; set; }

    public string AccountName { get; set; }

    public int SecurityId { get; set; }

    public int GlAccountId { get; set; }

    public int DepartmentId { get; set; }

    public string DepartmentName { get; set; }

    /// <summary>
    /// estimated interest rate in decimal form
    /// </summary>
    public decimal EstimatedInterest { get; set; }

    public decimal EstimatedInterestAmount { get; set; }

    /// <summary>
    /// actual received interest in decimal form
    /// </summary>
    public decimal? ActualInterest { get; set; }

    public decimal? ActualInterestAmount { get; set; }
    public string SecurityName { get; set; }

    /// <summary>
    /// Null whenever ActualInterest is null. For example, an actual rate of 0.052 and an estimated
    /// rate of 0.050 give 0.002.
    /// </summary>
    public decimal? Difference => ActualInterest - EstimatedInterest;
}

public class MoneyMarketInterest 
{
    public ICollection<AccountInterest> AccountInterests { get; set; }

    /// <summary>
    /// Starts with an empty list, so callers can add without a null check.
    /// </summary>
    public MoneyMarketInterest() => AccountInterests = new List<AccountInterest>();
}
