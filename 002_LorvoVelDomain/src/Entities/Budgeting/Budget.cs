/*
 * Holds one budget amount per account, optional farm, GL account and year. Prior-year history is
 * not persisted and is attached afterwards through SetHistoryInfo.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.GLAccounts;
using LorvoVel.Domain.Entities.Org;
using System.ComponentModel.DataAnnotations.Schema;

namespace LorvoVel.Domain.Entities.Budgeting;

public class Budget : DepartmentEntityBase
{
    public Budget(int accountId, int? farmId, int glAccountId, int budgetYear, decimal budgetAmount)
    {
        AccountId = accountId;
        FarmId = farmId;
        GlAccountId = glAccountId;
        BudgetYear = budgetYear;
        BudgetAmount = budgetAmount;
    }

    public Budget(int accountId, int? farmId, GLAccount gLAccount, int budgetYear, decimal budgetAmount)
    {
        AccountId = accountId;
        FarmId = farmId;
        // Reads Id from the passed object, so a null GLAccount throws here; the navigation is set
        // alongside the id.
        GlAccountId = gLAccount.Id;
        GlAccount = gLAccount;
        BudgetYear = budgetYear;
        BudgetAmount = budgetAmount;
    }

    public int AccountId { get; private set; }
    public Account? Account { get; private set; }

    public int? FarmId { get; private set; }
    public Farms.Farm? Farm { get; private set; }

    public int GlAccountId { get; private set; }
    public GLAccount? GlAccount { get; private set; }

    public int BudgetYear { get; private set; }

    public decimal BudgetAmount { get; private set; }

    /// <summary>
    /// Not mapped, so it is never loaded from storage; until SetHistoryInfo runs it holds Empty(),
    /// whose average is 0.
    /// </summary>
    [NotMapped]
    public BudgetHistoryInfo BudgetHistoryInfo { get; private set; } = BudgetHistoryInfo.Empty();

    public void Update(decimal amount)
        => BudgetAmount = amount;

    /// <summary>
    /// Adds to the current amount instead of replacing it as Update does: 1000 adjusted by -250
    /// gives 750.
    /// </summary>
    public void Adjust(decimal amount)
    {
        BudgetAmount += amount;
    }

    public void SetHistoryInfo(BudgetHistoryInfo info)
        => BudgetHistoryInfo = info;
}
