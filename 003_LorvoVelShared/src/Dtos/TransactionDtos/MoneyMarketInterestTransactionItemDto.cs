/*
 * One account's line of a money market interest transaction: department, account, GL account,
 * description and amount.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class MoneyMarketInterestTransactionItemDto
{
    public int DepartmentId { get; set; }
    public string DepartmentName { get; set; }
    public int AccountId { get; set; }
    public string AccountName { get; set; }
    public int GlAccountId { get; set; }
    public string Description { get; set; }
    public decimal Amount { get; set; }
}
