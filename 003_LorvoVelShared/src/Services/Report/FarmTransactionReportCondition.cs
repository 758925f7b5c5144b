/*
 * Settable filter for the farm transaction report: required department and transaction status ids,
 * optional officer, account and GL account ids, an optional date range, and five sort flags.
 */
namespace LorvoVel.Shared.Services.Report;

public class FarmTransactionReportCondition
{
    public FarmTransactionReportCondition(int departmentId, int transactionStatusId, int? officerId, int? accountId, int? gLAccountId,
        DateTime? startDate, DateTime? endDate, bool sortByFarmOfficer, bool sortByAccount, bool sortByGLAccount,
        bool sortByDate, bool sortByTransactionSequence)
    {
        DepartmentId = departmentId;
        TransactionStatusId = transactionStatusId;
        OfficerId = officerId;
        AccountId = accountId;
        GLAccountId = gLAccountId;
        // Null start and end dates stay null; no default range is applied here.
        StartDate = startDate;
        EndDate = endDate;
        // The five sort flags are independent booleans, so nothing here stops several being true
        // at once or all being false; any precedence among them is left to whatever reads the
        // condition.
        SortByFarmOfficer = sortByFarmOfficer;
        SortByAccount = sortByAccount;
        SortByGLAccount = sortByGLAccount;
        SortByDate = sortByDate;
        SortByTransactionSequence = sortByTransactionSequence;
    }

    public int DepartmentId { get; set; }
    public int TransactionStatusId { get; set; }
    public int? OfficerId { get; set; }
    public int? AccountId { get; set; }
    public int? GLAccountId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool SortByFarmOfficer { get; set; }
    public bool SortByAccount { get; set; }
    public bool SortByGLAccount { get; set; }
    public bool SortByDate { get; set; }
    public bool SortByTransactionSequence { get; set; }
}
