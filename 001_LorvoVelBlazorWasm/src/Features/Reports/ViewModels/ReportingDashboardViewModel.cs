/*
 * Builds a menu of report categories whose entries open a selection-criteria modal for one report
 * type, and tracks that modal's visibility, chosen report and CSS size. InitializeAsync fills Data
 * with category names mapped to report titles mapped to actions. Invoking an action may first set
 * Width and Height, then calls Show(type), which records the type and goes through VisibleChanged
 * to set IsModalVisible and raise the StateHasChanged callback. Cancel clears the selection, hides
 * the modal and restores the default size, so the owning component must assign StateHasChanged for
 * these changes to re-render.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    /// <summary>
    /// Pairs a display text with a boolean value.
    /// </summary>
    public class RealEstateTaxSummarySort
    {
        public string? Text { get; set; }
        public bool Value { get; set; }
    }


    /// <summary>
    /// Holds the state behind the report dashboard and its criteria modal, and the menu actions
    /// that change it.
    /// </summary>
    public class ReportingDashboardViewModel : IReportingDashboardViewModel
    {
        /// <summary>
        /// Height and Width start at these values, and Cancel restores them.
        /// </summary>
        private const string DefaultHeight = "500px";
        private const string DefaultWidth = "500px";

        // Have to think of a better way to go about this. Having a default
        // control height/width defined as properties here, and all children
        // have to reference them through this class, makes compositing
        // view models more difficult than necessary.
        public string Width { get; private set; } = DefaultWidth;
        /// <summary>
        /// Menu actions assign Height and Width directly before calling Show. Only Cancel resets
        /// them, so hiding through VisibleChanged(false) keeps the last report's size for the next
        /// one opened.
        /// </summary>
        public string Height { get; private set; } = DefaultHeight;
        public string ModalTitle => "Report Selection Criteria";
        /// <summary>
        /// Assigning this directly skips the StateHasChanged notification that VisibleChanged
        /// raises.
        /// </summary>
        public bool IsModalVisible { get; set; }
        /// <summary>
        /// Null means no report is chosen. Show(type) sets it and Cancel clears it.
        /// </summary>
        public ReportSelectionCriteriaType? SelectedReportSelectionCriteriaType { get; set; }
        /// <summary>
        /// Defaults to a no-op in the constructor, so notifications raised before the owner assigns
        /// a callback do nothing instead of throwing.
        /// </summary>
        public Action StateHasChanged { get; set; }
        /// <summary>
        /// Null until InitializeAsync runs. The outer key is a category and the inner key a report
        /// title shown to the user. The initializer uses indexer assignment, so a repeated title
        /// would silently replace the earlier entry instead of throwing.
        /// </summary>
        public Dictionary<string, IDictionary<string, Action>>? Data { get; protected set; }

        public ReportingDashboardViewModel()
        {
            // The initialization is always going to happen after the creation
            // of the class
            StateHasChanged = () => { };
        }

        /// <summary>
        /// Each call builds a new Data, replacing any menu built earlier.
        /// </summary>
        public virtual async Task InitializeAsync()
        {
            // Tracing "Grain Sale Notice": its action sets Width to 1000px and Height to 800px,
            // then Show(GrainSaleNotice) stores the type, sets IsModalVisible to true and calls
            // StateHasChanged once, so the new size and visibility render together.
            Data = new Dictionary<string, IDictionary<string, Action>>()
            {
                ["Financial"] = new Dictionary<string, Action>
                {
                    ["1099 MISC Summary and Detail Report"] = () => Show(ReportSelectionCriteriaType.Misc1099),
                    ["Actual Cash Flow Report"] = () => Show(ReportSelectionCriteriaType.ActualCashFlow),
                    ["Actual Cash Flow Report vs Budget Report"] = () => { Height = "620px"; Show(ReportSelectionCriteriaType.ActualCashflowVsBudget); },
                    ["Income And Expense Budget"] = () => Show(ReportSelectionCriteriaType.IncomeAndExpenseBudget),
                    ["Investment Return Analysis Report"] = () => Show(ReportSelectionCriteriaType.InvestmentReturnsAnalysis)
                },
                ["Inventory"] = new Dictionary<string, Action>
                {
                    ["Grain Sale Notice"] = () => { Width = "1000px"; Height = "800px"; Show(ReportSelectionCriteriaType.GrainSaleNotice); },
                    ["Grain Sale Position Report"] = () => Show(ReportSelectionCriteriaType.GrainSalePosition),
                    ["Grain Sale Summary"] = () => { Height = "620px"; Show(ReportSelectionCriteriaType.GrainSaleSummary); },
                    ["Grain Settlement Report"] = () => { Height = "750px"; Width = "1000px"; Show(ReportSelectionCriteriaType.GrainSettlement); },
                    ["Officer Inventory Report"] = () => Show(ReportSelectionCriteriaType.OfficerInventory),
                    ["Pending Grain Sales Report"] = () => Show(ReportSelectionCriteriaType.PendingGrainSales),
                    ["Total Acres By Crop"] = () => { Height = "620px"; Show(ReportSelectionCriteriaType.TotalAcresByCrop); }
                },
                ["Statements"] = new Dictionary<string, Action>
                {
                    ["Ad Hoc Statements"] = () => Show(ReportSelectionCriteriaType.AdHocReports),
                    ["Cash Statement"] = () => { Height = "550px"; Show(ReportSelectionCriteriaType.CashStatementReport); },
                    ["End of Month (EOM) Statements"] = () => Show(ReportSelectionCriteriaType.EndOfMonth),
                    ["Farm Business Analysis"] = () => { Height = "620px"; Show(ReportSelectionCriteriaType.FarmBusinessAnalysisCashFinancialReview); },
                    ["Farm Information Report"] = () => Show(ReportSelectionCriteriaType.FarmInformation),
                    ["Mailer Sheet"] = () => { Height = "550px"; Show(ReportSelectionCriteriaType.MailerSheet); },
                    ["Schedule of Assets and Liabilities"] = () => { Height = "550px"; Show(ReportSelectionCriteriaType.ScheduleOfAssetsAndLiabilitiesReport); },
                    ["Tax Worksheet"] = () => { Height = "550px"; Show(ReportSelectionCriteriaType.TaxWorksheetReport); },
                    ["Transaction Detail"] = () => Show(ReportSelectionCriteriaType.AccountTransactionReport)
                },
                ["Operations"] = new Dictionary<string, Action>
                {
                    ["Accounts and Farms Report"] = () => Show(ReportSelectionCriteriaType.AccountsFarms),
                    ["Asset Balancing Report"] = () => Show(ReportSelectionCriteriaType.AssetBalancingReport),
                    ["Asset System Balancing Report"] = () => Show(ReportSelectionCriteriaType.AssetSystemBalancing),
                    ["Asset Trial by Account Report"] = () => Show(ReportSelectionCriteriaType.AssetTrialByAccount),
                    ["Asset Trial by Security Report"] = () => Show(ReportSelectionCriteriaType.AssetTrialBySecurity),
                    ["Balance DDA"] = () => Show(ReportSelectionCriteriaType.BalanceDda),
                    ["Cash Balances Report"] = () => Show(ReportSelectionCriteriaType.CashBalancesReport),
                    ["Cash Sweep Transaction Detail"] = () => Show(ReportSelectionCriteriaType.CashSweepTransactionDetail),
                    ["End of Day Balancing Report"] = () => Show(ReportSelectionCriteriaType.EodBalancing),
                    ["Estimated Accrued Fees Report"] = () => { Height = "620px"; Width = "550px"; Show(ReportSelectionCriteriaType.EstimatedAccruedFees); },
                    ["Farm Automatic Transaction and Cash Sweep Report"] = () => Show(ReportSelectionCriteriaType.FarmAutomaticTransactionsAndCashSweep),
                    ["Farm Statement of Condition"] = () => Show(ReportSelectionCriteriaType.FarmStatementOfCondition),
                    ["Fee Rates by GL Accounts [Account/Farm]"] = () => Show(ReportSelectionCriteriaType.FeeRatesByChartAccountFarmReport),
                    ["Fee Rates by GL Accounts [GL Account]"] = () => Show(ReportSelectionCriteriaType.FeeRatesByChartGlAccountReport),
                    ["Fee Report By Account"] = () => Show(ReportSelectionCriteriaType.FeesByAccount),
                    ["Fee Report by GL Account"] = () => { Height = "670px"; Show(ReportSelectionCriteriaType.FeesByGlAccountReport); },
                    ["Fees by Department"] = () => Show(ReportSelectionCriteriaType.FeesByDepartmentReport),
                    ["Interest/Dividends Reports"] = () => { Height = "600px"; Show(ReportSelectionCriteriaType.InterestDividendsPosted); },
                    ["Maintenance Report"] = () => Show(ReportSelectionCriteriaType.AuditLog),
                    ["Open and Closed Accounts Reports"] = () => Show(ReportSelectionCriteriaType.OpenAndClosedAccounts),
                    ["Pending Transaction Report"] = () => Show(ReportSelectionCriteriaType.PendingTransactionReport),
                    ["Real Estate Tax Summary Report"] = () => Show(ReportSelectionCriteriaType.RealEstateTaxSummary),
                    ["Real Estate Tax Detail Report"] = () => Show(ReportSelectionCriteriaType.RealEstateTaxDetail),
                    ["Transaction Report"] = () => Show(ReportSelectionCriteriaType.TransactionReport)
                }
            };

            // Nothing here is asynchronous, so the method completes synchronously.
            await Task.CompletedTask;
        }

        #region Methods called by Controls
        /// <summary>
        /// The type is stored before the modal is shown, so the render triggered by Show already
        /// sees the selected report.
        /// </summary>
        public void Show(ReportSelectionCriteriaType type)
        {
            SelectedReportSelectionCriteriaType = type;
            Show();
        }

        /// <summary>
        /// Shows the modal without changing the selected type.
        /// </summary>
        public void Show() => VisibleChanged(true);

        /// <summary>
        /// Resets everything a menu action may have changed.
        /// </summary>
        public void Cancel()
        {
            SelectedReportSelectionCriteriaType = null;
            VisibleChanged(false);
            // The size reset happens after VisibleChanged has already notified, so the default
            // size only reaches the view on the next render.
            Width = DefaultWidth;
            Height = DefaultHeight;
        }

        /// <summary>
        /// Unlike the menu actions, which rely on Show to notify, this assignment triggers a
        /// re-render straight away.
        /// </summary>
        public void SetHeight(string cssValue)
        {
            Height = cssValue;
            StateHasChanged();
        }

        /// <summary>
        /// Triggers a re-render straight away, the same as SetHeight.
        /// </summary>
        public void SetWidth(string cssValue)
        {
            Width = cssValue;
            StateHasChanged();
        }

        /// <summary>
        /// The one method the menu path uses to change visibility, so the StateHasChanged callback
        /// always follows the change.
        /// </summary>
        public void VisibleChanged(bool visible)
        {
            IsModalVisible = visible;
            StateHasChanged();
        }

        #endregion
    }
}
