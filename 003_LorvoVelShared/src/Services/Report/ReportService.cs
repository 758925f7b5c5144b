/*
 * Client for the farm report endpoints: each public Get or Print method picks a fixed path under
 * ApiPathPrefix and hands its request object to RequestAndProcessReport, which POSTs it as JSON
 * and returns a (success, message, bytes) tuple. Calls share no state beyond the injected
 * HttpClient, whose timeout the constructor raises to 20 minutes. On success the tuple holds the
 * whole response body and an empty message; on a non-success status it holds the body text and an
 * empty array. Two helpers write such data to disk.
 */
using LorvoVel.Shared.Services.Report.FeeRate;
using System.Net.Http.Json;

namespace LorvoVel.Shared.Services.Report;

public class ReportService : IReportService
{
    /// <summary>
    /// Supplied by the caller and used for every request; the paths below are relative, so the
    /// client needs a BaseAddress, or HttpClient throws InvalidOperationException.
    /// </summary>
    private readonly HttpClient _httpClient;
    protected const string ApiPathPrefix = "/reports/api/farmreports";

    public ReportService(HttpClient httpClient)
    {
        _httpClient = httpClient;
        // HttpClient accepts a Timeout change only before its first request is sent. After 20
        // minutes without a full response, the call is cancelled and throws instead of returning a
        // tuple.
        _httpClient.Timeout = TimeSpan.FromMinutes(20);
    }

    /// <summary>
    /// Pattern for every wrapper below: build the endpoint path and pass the request object through
    /// unchanged; here the path becomes /reports/api/farmreports/accounts.
    /// </summary>
    public async Task<(bool, string, byte[])> GetAccountsReport(AccountReport accountReport)
    {
        var path = $"{ApiPathPrefix}/accounts";
        return await RequestAndProcessReport(path, accountReport);
    }

    public async Task<(bool, string, byte[])> GetAccountsFarmsReport(AccountFarmReport accountsFarmsReport)
    {
        var path = $"{ApiPathPrefix}/accounts-and-farms";
        return await RequestAndProcessReport(path, accountsFarmsReport);
    }

    public async Task<(bool, string, byte[])> GetCashBalanceReport(CashBalanceReport cashBalanceReport)
    {
        var path = $"{ApiPathPrefix}/cash-balance";
        return await RequestAndProcessReport(path, cashBalanceReport);
    }

    /// <summary>
    /// Overloaded with the next method: the argument type picks the endpoint at compile time,
    /// account-farm here and gl-account for FeeRateByChartGlAccountReport.
    /// </summary>
    public async Task<(bool, string, byte[])> GetFeeRateByChartReport(FeeRateByChartAccountFarmReport report)
    {
        var path = $"{ApiPathPrefix}/fee-rate-by-chart/account-farm";
        return await RequestAndProcessReport(path, report);        
    }

    public async Task<(bool, string, byte[])> GetFeeRateByChartReport(FeeRateByChartGlAccountReport report)
    {
        var path = $"{ApiPathPrefix}/fee-rate-by-chart/gl-account";
        return await RequestAndProcessReport(path, report);        
    }
    
    /// <summary>
    /// Returns the helper's task directly instead of awaiting it; the caller gets the same tuple as
    /// from the async wrappers.
    /// </summary>
    public Task<(bool, string, byte[])> GetFeeSummaryReport(FeesByGlAccountReport report)
    {
        var path = $"{ApiPathPrefix}/fees/summary";
        return RequestAndProcessReport(path, report);
    }

    /// <summary>
    /// Same request type as GetFeeSummaryReport; only the path, fees/details instead of
    /// fees/summary, selects the other report.
    /// </summary>
    public Task<(bool, string, byte[])> GetFeeDetailsReport(FeesByGlAccountReport report)
    {
        var path = $"{ApiPathPrefix}/fees/details";
        return RequestAndProcessReport(path, report);
    }    
    
    public Task<(bool, string, byte[])> GetFeesByAccountReport(FeesByAccountReport report)
    {
        var path = $"{ApiPathPrefix}/fees/by-account";
        return RequestAndProcessReport(path, report);
    }
    
    public async Task<(bool, string, byte[])> GetGrainSaleNoticeReport(GrainSaleNoticeReport report)
    {
        var path = $"{ApiPathPrefix}/grain-sale-notice";
        return await RequestAndProcessReport(path, report);
    }
    
    public async Task<(bool, string, byte[])> GetGrainSalePositionReport(GrainSalePositionReport report)
    {
        var path = $"{ApiPathPrefix}/grain-sale-position";
        return await RequestAndProcessReport(path, report);
    }

    public async Task<(bool, string, byte[])> GetEodBalanceReport(EodBalancesDto dto)
    {
        var path = $"{ApiPathPrefix}/eod-balance";
        return await RequestAndProcessReport(path, dto);
    }

    public async Task<(bool, string, byte[])> PrintChecks(PrintChecksDto dto)
    {
        // A const interpolated string is allowed because ApiPathPrefix is itself a const string,
        // so this path is fixed at compile time like the var paths elsewhere.
        const string url = $"{ApiPathPrefix}/print-checks";
        return await RequestAndProcessReport(url, dto);
    }

    public async Task<(bool, string, byte[])> GetCheckRegister(CheckRegisterDto dto)
    {
        const string url = $"{ApiPathPrefix}/check-register";
        return await RequestAndProcessReport(url, dto);
    }

    /// <summary>
    /// Takes the same CheckRegisterDto as GetCheckRegister but posts it to bulk-checks.
    /// </summary>
    public async Task<(bool, string, byte[])> GetBulkPostChecks(CheckRegisterDto dto)
    {
        const string url = $"{ApiPathPrefix}/bulk-checks";
        return await RequestAndProcessReport(url, dto);
    }

    public async Task<(bool, string, byte[])> GetAccountTransactionReport(AccountTransactionReport report)
    {
        const string url = $"{ApiPathPrefix}/account-transaction";
        return await RequestAndProcessReport(url, report);
    }

    public async Task<(bool, string, byte[])> GetMailerSheet(MailerSheetDto dto)
    {
        const string url = $"{ApiPathPrefix}/mailer-sheet";
        return await RequestAndProcessReport(url, dto);
    }

    public async Task<(bool, string, byte[])> GetCashStatementReport(CashStatementReport report)
    {
        const string url = $"{ApiPathPrefix}/cash-statement";
        return await RequestAndProcessReport(url, report);
    }

    public async Task<(bool, string, byte[])> GetTaxWorksheetReport(TaxWorksheetReport report)
    {
        const string url = $"{ApiPathPrefix}/tax-worksheet";
        return await RequestAndProcessReport(url, report);
    }

    public async Task<(bool, string, byte[])> GetScheduleOfAssetsAndLiabilitiesReport(ScheduleOfAssetsAndLiabilitiesReport report)
    {
        const string url = $"{ApiPathPrefix}/schedule-assets-liabilities";
        return await RequestAndProcessReport(url, report);
    }

    public async Task<(bool, string, byte[])> GetAssetBalancingReport(AssetBalancingReport report)
    {
        const string url = $"{ApiPathPrefix}/asset-balancing";
        return await RequestAndProcessReport(url, report);
    }
    
    public async Task<(bool, string, byte[])> GetFeesByDepartmentReport(FeesByDepartmentReport report)
    {
        const string url = $"{ApiPathPrefix}/fees-by-department";
        return await RequestAndProcessReport(url, report);
    }

    public async Task<(bool, string, byte[])> GetInvestmentReturnAnalysisReport(InvestmentReturnAnalysisReport report)
    {
        const string url = $"{ApiPathPrefix}/investment-return-analysis";
        return await RequestAndProcessReport(url, report);
    }

    /// <summary>
    /// Both asset-trial methods take one AssetTrialReport; the by-account and by-security paths
    /// alone tell them apart.
    /// </summary>
    public Task<(bool, string, byte[])> GetAssetTrialByAccountReport(AssetTrialReport report)
    {
        var path = $"{ApiPathPrefix}/asset-trial/by-account";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetAssetTrialBySecurityReport(AssetTrialReport report)
    {
        var path = $"{ApiPathPrefix}/asset-trial/by-security";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetIncomeAndExpenseBudgetReport(FarmIncomeExpenseBudgetReport report)
    {
        var path = $"{ApiPathPrefix}/income-and-expense-budget";
        return RequestAndProcessReport(path, report);
    }
    
    public Task<(bool, string, byte[])> GetFarmStatementOfConditionReport(FarmStatementOfConditionReport report)
    {
        var path = $"{ApiPathPrefix}/farm-statement-of-condition";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetPendingGrainSalesReport(PendingGrainSalesReport report)
    {
        var path = $"{ApiPathPrefix}/pending-grain-sales";
        return RequestAndProcessReport(path, report);
    }
    
    public Task<(bool, string, byte[])> GetActualCashFlowVsBudgetReport(ActualCashFlowVsBudgetReport report)
    {
        var path = $"{ApiPathPrefix}/cash-flow/actual-vs-budget";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetInterestDividendsPostedReport(InterestDividendsPostedReport report)
    {
        var path = $"{ApiPathPrefix}/interest-dividends-posted";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetGrainSaleSummaryReport(GrainSaleSummaryReport report)
    {
        var path = $"{ApiPathPrefix}/grain-sale-summary";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetGrainSettlementReport(GrainSettlementReport report)
    {
        var path = $"{ApiPathPrefix}/grain-settlement";
        return RequestAndProcessReport(path, report);
    }
    
    public Task<(bool, string, byte[])> GetFarmBusinessAnalysisCashFinancialReport(FarmBusinessAnalysisCashFinancialReport report)
    {
        var path = $"{ApiPathPrefix}/farm-business-analysis/cash-financial-review";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetEstimatedAccruedFeesReport(EstimatedAccruedFeesReport report)
    {
        var path = $"{ApiPathPrefix}/estimated-accrued-fees";
        return RequestAndProcessReport(path, report);
    }    

    public Task<(bool, string, byte[])> GetBalanceDdaReport(BalanceDdaReport report)
    {
        var path = $"{ApiPathPrefix}/balance-dda";
        return RequestAndProcessReport(path, report);
    }   

    /// <summary>
    /// The tuple carries the response body as received; no unpacking happens here.
    /// </summary>
    public Task<(bool, string, byte[])> GetEndOfMonthReportZipped(EndOfMonthReport report)
    {
        var path = $"{ApiPathPrefix}/end-of-month/zipped";
        return RequestAndProcessReport(path, report);
    }
    
    public Task<(bool, string, byte[])> GetAssetSystemBalancingReport(AssetSystemBalancingReport report)
    {
        var path = $"{ApiPathPrefix}/asset-system-balancing";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetMisc1099Report(MiscReport report)
    {
        var path = $"{ApiPathPrefix}/misc-1099";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetCashSweepTransactionDetailReport(CashSweepTransactionDetailReport report)
    {
        var path = $"{ApiPathPrefix}/cash-sweep-transaction-detail";
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetFarmAutomaticTransactionsAndCashSweepReport(FarmAutomaticTransactionsAndCashSweepReport report)
    {
        var path = $"{ApiPathPrefix}/farm-automatic-transactions-and-cash-sweep";    
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetTotalAcresByCropReport(TotalAcresByCropReport report)
    {
        var path = $"{ApiPathPrefix}/total-acres-by-crop";    
        return RequestAndProcessReport(path, report);
    }

    /// <summary>
    /// The summary and detail real estate tax requests carry the same condition fields; these two
    /// paths are what separates them.
    /// </summary>
    public Task<(bool, string, byte[])> GetRealEstateTaxSummary(RealEstateTaxSummaryReport report)
    {
        var path = $"{ApiPathPrefix}/real-estate-tax-summary";    
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetRealEstateTaxDetail(RealEstateTaxDetailReport report)
    {
        var path = $"{ApiPathPrefix}/real-estate-tax-detail";    
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetOfficerInventoryReport(OfficerInventoryReport report)
    {
        var path = $"{ApiPathPrefix}/officer-inventory";    
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetFarmTransactionsReport(FarmTransactionReport report)
    {
        var path = $"{ApiPathPrefix}/farm-transactions";    
        return RequestAndProcessReport(path, report);
    }
    
    public Task<(bool, string, byte[])> GetFarmInformationReport(FarmInformationReport report)
    {
        var path = $"{ApiPathPrefix}/farm-information";    
        return RequestAndProcessReport(path, report);
    }
    
    public Task<(bool, string, byte[])> GetActualCashFlowReport(ActualCashFlowReport report)
    {
        var path = $"{ApiPathPrefix}/actual-cash-flow";    
        return RequestAndProcessReport(path, report);
    }
    
    public Task<(bool, string, byte[])> GetAuditLogReport(AuditLogReport report)
    {
        var path = $"{ApiPathPrefix}/audit-log";    
        return RequestAndProcessReport(path, report);
    }

    public Task<(bool, string, byte[])> GetAdHocReports(AdHocReport report)
    {
        var path = $"{ApiPathPrefix}/ad-hoc";    
        return RequestAndProcessReport(path, report);
    }
    
    /// <summary>
    /// Shared by every public report method. Because selection is typed object, System.Text.Json
    /// serializes it by its runtime type, so properties declared on subclasses, such as Condition,
    /// are included and not only those of ReportBase.
    /// </summary>
    private async Task<(bool, string, byte[])> RequestAndProcessReport(string url, object selection)
    {
        // Uses the web JSON defaults, so property names go out in camelCase, and ReportBase's
        // converters shape RunDate and RunTime. Timeouts, connection errors and serialization
        // failures are not caught and surface as exceptions, not as a false tuple.
        var response = await _httpClient.PostAsJsonAsync(url, selection);

        // Any status outside 200-299 counts as failure; the body text becomes the message, and an
        // empty array stands in for data.
        if (!response.IsSuccessStatusCode)
        {
            var message = await response.Content.ReadAsStringAsync();
            return (false, message, Array.Empty<byte>());                
        }

        // The whole body is buffered into memory; success pairs it with string.Empty, so true plus
        // an empty message marks a successful call.
        var byteArray = await response.Content.ReadAsByteArrayAsync();
        return (true, string.Empty, byteArray);
    }

    /// <summary>
    /// Copies from the stream's current position to its end into destPath, creating the file or
    /// overwriting an existing one; the source stream is left open for the caller to dispose.
    /// </summary>
    public void CopyStream(System.IO.Stream stream, string destPath)
    {
        using (var fileStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
        {
            stream.CopyTo(fileStream);
        }
    }

    /// <summary>
    /// BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the file holds
    /// exactly data; an existing file is truncated, and disposing the writer closes the FileStream.
    /// </summary>
    public static void SaveByteArrayToFileWithBinaryWriter(byte[] data, string filePath)
    {
        using var writer = new BinaryWriter(File.Open(filePath, FileMode.Create, FileAccess.Write));
        writer.Write(data);
    }
}
