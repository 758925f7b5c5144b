/*
 * Callers build one request object per report, for instance AccountReport around its
 * AccountReportCondition, and pass it to the method named for that report. Methods that share a
 * request type, such as the fee, check and asset trial pairs, give different reports from the same
 * input.
 */
using LorvoVel.Shared.Services.Report.FeeRate;

namespace LorvoVel.Shared.Services.Report;

/// <summary>
/// The report server's requests that ReportService makes; each answers (success, message, file bytes).
/// </summary>
public interface IReportService
{
    /// <summary>
    /// AccountReport and AccountFarmReport carry the system date and date format alongside their
    /// conditions.
    /// </summary>
    Task<(bool, string, byte[])> GetAccountsReport(AccountReport accountReport);
    Task<(bool, string, byte[])> GetAccountsFarmsReport(AccountFarmReport accountsFarmsReport);
    Task<(bool, string, byte[])> GetCashBalanceReport(CashBalanceReport cashBalanceReport);
    /// <summary>
    /// Two overloads of one name: the account-and-farm form and the GL account form. The compiler
    /// picks one from the argument's static type.
    /// </summary>
    Task<(bool, string, byte[])> GetFeeRateByChartReport(FeeRateByChartAccountFarmReport report);
    Task<(bool, string, byte[])> GetFeeRateByChartReport(FeeRateByChartGlAccountReport report);
    /// <summary>
    /// This and GetFeeDetailsReport take the same FeesByGlAccountReport, so one request gives the
    /// summary or the details depending on the method called.
    /// </summary>
    Task<(bool, string, byte[])> GetFeeSummaryReport(FeesByGlAccountReport report);
    Task<(bool, string, byte[])> GetFeeDetailsReport(FeesByGlAccountReport report);
    Task<(bool, string, byte[])> GetFeesByAccountReport(FeesByAccountReport report);
    Task<(bool, string, byte[])> GetGrainSaleNoticeReport(GrainSaleNoticeReport report);
    Task<(bool, string, byte[])> GetGrainSalePositionReport(GrainSalePositionReport report);
    /// <summary>
    /// Like PrintChecks, GetCheckRegister, GetBulkPostChecks and GetMailerSheet, this takes a DTO
    /// instead of a report request object.
    /// </summary>
    Task<(bool, string, byte[])> GetEodBalanceReport(EodBalancesDto dto);
    Task<(bool, string, byte[])> PrintChecks(PrintChecksDto dto);
    /// <summary>
    /// GetCheckRegister and GetBulkPostChecks take the same CheckRegisterDto; the method chosen
    /// decides the output.
    /// </summary>
    Task<(bool, string, byte[])> GetCheckRegister(CheckRegisterDto dto);
    Task<(bool, string, byte[])> GetBulkPostChecks(CheckRegisterDto dto);
    /// <summary>
    /// AccountTransactionReport's condition holds a single department id, unlike the department
    /// arrays of AccountReport and AccountFarmReport.
    /// </summary>
    Task<(bool, string, byte[])> GetAccountTransactionReport(AccountTransactionReport report);
    Task<(bool, string, byte[])> GetMailerSheet(MailerSheetDto dto);
    Task<(bool, string, byte[])> GetCashStatementReport(CashStatementReport report);
    Task<(bool, string, byte[])> GetTaxWorksheetReport(TaxWorksheetReport report);
    Task<(bool, string, byte[])> GetScheduleOfAssetsAndLiabilitiesReport(ScheduleOfAssetsAndLiabilitiesReport report);
    Task<(bool, string, byte[])> GetAssetBalancingReport(AssetBalancingReport report);
    Task<(bool, string, byte[])> GetFeesByDepartmentReport(FeesByDepartmentReport report);
    Task<(bool, string, byte[])> GetInvestmentReturnAnalysisReport(InvestmentReturnAnalysisReport report);
    /// <summary>
    /// By account and by security are two views of one AssetTrialReport request; the same object
    /// can be passed to either.
    /// </summary>
    Task<(bool, string, byte[])> GetAssetTrialByAccountReport(AssetTrialReport report);
    Task<(bool, string, byte[])> GetAssetTrialBySecurityReport(AssetTrialReport report);
    Task<(bool, string, byte[])> GetIncomeAndExpenseBudgetReport(FarmIncomeExpenseBudgetReport report);
    Task<(bool, string, byte[])> GetFarmStatementOfConditionReport(FarmStatementOfConditionReport report);
    Task<(bool, string, byte[])> GetPendingGrainSalesReport(PendingGrainSalesReport report);
    Task<(bool, string, byte[])> GetActualCashFlowVsBudgetReport(ActualCashFlowVsBudgetReport report);
    Task<(bool, string, byte[])> GetInterestDividendsPostedReport(InterestDividendsPostedReport report);
    Task<(bool, string, byte[])> GetGrainSaleSummaryReport(GrainSaleSummaryReport report);
    Task<(bool, string, byte[])> GetGrainSettlementReport(GrainSettlementReport report);
    Task<(bool, string, byte[])> GetFarmBusinessAnalysisCashFinancialReport(FarmBusinessAnalysisCashFinancialReport report);
    Task<(bool, string, byte[])> GetEstimatedAccruedFeesReport(EstimatedAccruedFeesReport report);
    Task<(bool, string, byte[])> GetBalanceDdaReport(BalanceDdaReport report);
    Task<(bool, string, byte[])> GetEndOfMonthReportZipped(EndOfMonthReport report);
    Task<(bool, string, byte[])> GetAssetSystemBalancingReport(AssetSystemBalancingReport report);
    Task<(bool, string, byte[])> GetMisc1099Report(MiscReport report);
    Task<(bool, string, byte[])> GetCashSweepTransactionDetailReport(CashSweepTransactionDetailReport report);
    Task<(bool, string, byte[])> GetFarmAutomaticTransactionsAndCashSweepReport(FarmAutomaticTransactionsAndCashSweepReport report);
    Task<(bool, string, byte[])> GetTotalAcresByCropReport(TotalAcresByCropReport report);
    Task<(bool, string, byte[])> GetRealEstateTaxSummary(RealEstateTaxSummaryReport report);
    Task<(bool, string, byte[])> GetRealEstateTaxDetail(RealEstateTaxDetailReport report);
    Task<(bool, string, byte[])> GetOfficerInventoryReport(OfficerInventoryReport report);
    Task<(bool, string, byte[])> GetFarmTransactionsReport(FarmTransactionReport report);
    Task<(bool, string, byte[])> GetFarmInformationReport(FarmInformationReport report);
    Task<(bool, string, byte[])> GetActualCashFlowReport(ActualCashFlowReport report);
    Task<(bool, string, byte[])> GetAuditLogReport(AuditLogReport report);
    /// <summary>
    /// One request for several reports; the kinds it can hold are the ids of AdHocReportTypes.
    /// </summary>
    Task<(bool, string, byte[])> GetAdHocReports(AdHocReport report);
}
