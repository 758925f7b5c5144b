/*
 * Holds the selection criteria for the fees-by-department report and turns them into a report
 * request. InitializeAsync runs the base initialization, then sets default dates and a fresh
 * EditContext. When a report is generated, the chosen department and date range become a
 * FeesByDepartmentReportCondition. That condition goes to the report service with the current
 * processing date and the requested format. Cancel hands control back to the parent dashboard.
 */
using BlazorDownloadFile;

using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Services.Report;

using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FeesByDepartmentReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase
    {
        private readonly ReportingDashboardViewModel _parent;
        private readonly IReportService _reportService;

        private int _accountId;
        private const string SummaryReport = "Summary";
        private const string DetailsReport = "Details";

        private IEnumerable<UserOutDto> _officers;

        private int? _departmentId;
        private int? _officerId;

        public FeesByDepartmentReportSelectionCriteriaViewModel(
            IBlazorDownloadFileService blazorDownloadFileService,
            IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService,
            UsersService usersService,
            IReportService reportService,
            ProcessingDateService processingDateService,
            ReportingDashboardViewModel parent,
            ILoaderAccessor loaderAccessor)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _reportService = reportService;
            _parent = parent;
            _officers = new List<UserOutDto>();
        }

        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.FeesByDepartmentReport;

        public override string Name => "Fees By Department";
        public override int? DepartmentId
        {
            get { return _departmentId; }
            set { _departmentId = value; }
        }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public void Cancel()
        {
            _parent.Cancel();
        }

        public async Task InitializeAsync()
        {
            // Defaults are applied only after the base initialization completes, so the form is
            // rebuilt around the reset values.
            await base.InitializeAsync();
            Reset();
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // Moves the inclusive end date to the last tick of that day, so fees at any time on
            // EndDate fall in range; a midnight EndDate becomes 23:59:59.9999999 of the same day.
            var end = EndDate.AddDays(1).AddTicks(-1);
            var con = new FeesByDepartmentReportCondition(DepartmentId, StartDate, end);
            // The tuple from the service is passed back unchanged to the base class.
            return await _reportService.GetFeesByDepartmentReport(new FeesByDepartmentReport(con, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
        }

        private void Reset()
        {
            // The default range runs from the first of the current month to today; a new
            // EditContext bound to this object replaces the old one so the form validates against
            // the reset values.
            var today = DateTime.Today;
            StartDate = new DateTime(today.Year, today.Month, 1);
            EndDate = DateTime.SpecifyKind(today, DateTimeKind.Unspecified);
            EditContext = new EditContext(this);
        }
    }
}
