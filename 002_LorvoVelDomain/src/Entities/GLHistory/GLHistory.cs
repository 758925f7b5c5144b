/*
 * A month-end snapshot of a general-ledger balance with its budget amount. It can be flagged as a
 * tax-year-end record. Every property has a private setter, so values are fixed by the two static
 * factories and cannot be changed afterwards by outside code. One factory copies its figures from
 * a GLBalance. The other takes each value directly.
 */
using LorvoVel.Shared.Converters;
using System.Text.Json.Serialization;

namespace LorvoVel.Domain.Entities.GLHistory;
public class GLHistory : DomainEntityBase
{
    public GLHistory() { }

    public int? DepartmentId { get; private set; }
    public int? AccountId { get; private set; }
    public Account? Account { get; private set; }
    public int? FarmId { get; private set; }
    public Farm? Farm { get; private set; }
    public int GLAccountId { get; private set; }
    public GLAccount? GLAccount { get; private set; }
    public bool IsTaxYearEnd { get; private set; }
    public decimal MonthEndBalance { get; private set; }
    /// <summary>
    /// DateOnly is serialized through the shared converter named here.
    /// </summary>
    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly MonthEndDate { get; private set; }
    public decimal TotalCredit { get; private set; }
    public decimal TotalDebit { get; private set; }
    public decimal BudgetAmount { get; private set; }

    /// <summary>
    /// The department comes from the balance's loaded Account navigation, so a balance whose
    /// Account is not loaded gives a null DepartmentId even when AccountId is set. IsTaxYearEnd is
    /// always true here.
    /// </summary>
    public static GLHistory CreateTaxYearEndHistory(DateOnly currentProcessingDate, GLBalance balance, decimal budgetAmount)
    {
        return new()
        {
            DepartmentId = balance.Account?.DepartmentId,
            AccountId = balance.AccountId,
            GLAccountId = balance.GLAccountId,
            IsTaxYearEnd = true,
            MonthEndDate = currentProcessingDate,
            MonthEndBalance = balance.CurrentBalance,
            TotalCredit = balance.TotalCredit,
            TotalDebit = balance.TotalDebit,
            FarmId = balance.FarmId,
            BudgetAmount = budgetAmount
        };
    }

    /// <summary>
    /// Unlike the overload above, the tax-year-end flag is taken from the argument, so this
    /// overload can also build ordinary month-end rows.
    /// </summary>
    public static GLHistory CreateTaxYearEndHistory(int? departmentId, int? accountId, int? farmId, int glAccountId, bool isTaxYearEnd, decimal monthEndBalance, DateOnly monthEndDate, decimal totalCredit, decimal totalDebit, decimal budgetAmount)
    {
        return new()
        {
            DepartmentId = departmentId,
            AccountId = accountId,
            FarmId = farmId,
            GLAccountId = glAccountId,
            IsTaxYearEnd = isTaxYearEnd,
            MonthEndBalance = monthEndBalance,
            MonthEndDate = monthEndDate,
            TotalCredit = totalCredit,
            TotalDebit = totalDebit,
            BudgetAmount = budgetAmount
        };
    }
}
