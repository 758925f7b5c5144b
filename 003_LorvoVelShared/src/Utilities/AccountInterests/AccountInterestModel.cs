namespace LorvoVel.Shared.Utilities.AccountInterests;

/// <summary>
/// One account's share of a money market's interest: the calculated (estimated) figures and the
/// figures adjusted to the interest actually received.
/// </summary>
public class AccountInterestModel
{
    public int AccountId { get; set; }
    public decimal Calculated { get; set; }
    public decimal CalculatedAmount { get; set; }
    public decimal Adjusted { get; set; }
    public decimal AdjustedAmount { get; set; }
}

public static class AccountInterestExtensions
{
    /// <summary>
    /// Spreads the interest received (checkAmount) over the accounts in proportion to their
    /// calculated share of the estimated total, in cents; the rounding difference goes to the
    /// first account so that the adjusted figures add up to checkAmount.
    /// </summary>
    public static void SpreadAccountInterests(this IList<AccountInterestModel> accounts, decimal estimatedInterest, decimal checkAmount)
    {
        if (accounts.Count == 0 || estimatedInterest == 0) return;
        var ratio = checkAmount / estimatedInterest;
        foreach (var account in accounts)
        {
            account.Adjusted = Math.Round(account.Calculated * ratio, 2);
            account.AdjustedAmount = Math.Round(account.CalculatedAmount * ratio, 2);
        }
        accounts[0].Adjusted += checkAmount - accounts.Sum(a => a.Adjusted);
    }
}
