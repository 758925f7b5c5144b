/*
 * Compares estimated with actual interest. Each AccountInterestDto row ties an account, security,
 * GL account and department to estimated figures, which are always present. Its actual, difference
 * and check figures are nullable, so a row can exist without them. MoneyMarketInterestDto holds
 * the matching totals and the rows.
 */
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.MoneyMarketDtos;

public class AccountInterestDto
{
    public int AccountId { get; set; }
    public string AccountName { get; set; }
    public int SecurityId { get; set; }
    public int GlAccountId { get; set; }
    public int DepartmentId { get; set; }
    public string DepartmentName { get; set; }
    public decimal EstimatedInterest { get; set; }
    public decimal EstimatedInterestAmount { get; set; }
    public decimal? ActualInterest { get; set; }
    public decimal? ActualInterestAmount { get; set; }
    public decimal? Difference { get; set; }
    public decimal? Check { get; set; }
    public decimal? CheckAmount { get; set; }
    public string SecurityName { get; set; }
}

public class MoneyMarketInterestDto
{
    public decimal TotalEstimatedInterest { get; set; }
    public decimal? TotalActualInterest { get; set; }
    public decimal? TotalDifference { get; set; }
    public ICollection<AccountInterestDto> AccountInterests { get; set; }

    public MoneyMarketInterestDto()
    {
        // Starting with an empty list lets callers add rows without a null check, though the
        // setter can still replace it.
        AccountInterests = new List<AccountInterestDto>();
    }
}
