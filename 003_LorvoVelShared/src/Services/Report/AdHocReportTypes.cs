namespace LorvoVel.Shared.Services.Report;

/// <summary>
/// The reports an ad hoc request can bundle; the values are the ids the criteria screen lists.
/// </summary>
public enum AdHocReportTypes
{
    CashStatement = 1,
    FarmTransactionDetails = 2,
    GrainSalePosition = 3,
    ScheduleOfAssetsAndLiabilities = 4,
    TaxWorksheet = 5,
    FarmBusinessAnalysis = 7
}
