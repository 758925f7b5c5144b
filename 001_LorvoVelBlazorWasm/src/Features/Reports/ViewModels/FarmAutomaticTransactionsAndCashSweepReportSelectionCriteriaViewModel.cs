/*
 * Collects a department and a posting date for the farm automatic transactions and cash sweep
 * report. Reset runs after the base initialization, sets PostingDate to the current processing
 * date and builds a new EditContext over this object. GenerateReport sends the department and
 * posting date as the condition to the report service, together with the processing date, a date
 * format and the requested format. The downloaded file name combines the report name, the
 * department when one is chosen, and the posting date.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FarmAutomaticTransactionsAndCashSweepReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;

        public FarmAutomaticTransactionsAndCashSweepReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            // Departments starts as an empty list of BankDto.
            Departments = new List<BankDto>();
            
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// Setting the same department again raises no PropertyChanged.
        /// </summary>
        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged();
                }
            }
        }

        public DateTime PostingDate { get; set; }

        /// <summary>
        /// Type follows the dashboard's current selection and falls back to the enum's default
        /// value when nothing is selected.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        public override string Name => "Farm Automatic Transactions and Cash Sweep";

        public async Task InitializeAsync()
        {
            await base.InitializeAsync();
            Reset();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void Cancel()
        {
            _parent.Cancel();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            // DepartmentId stays nullable here, unlike in the fees report, so an unselected
            // department is passed as null rather than 0.
            var condition = new FarmAutomaticTransactionsAndCashSweepReportCondition(DepartmentId, PostingDate);

            var report = new FarmAutomaticTransactionsAndCashSweepReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
            {
                Options = new ReportsOptions(format)
            };
            return await _reportService.GetFarmAutomaticTransactionsAndCashSweepReport(report);
        }

        protected override async Task<string?> GetDownloadedFileNameAsync()
        {
            // For department 7 the name is the report name, then "Dept-7", then the posting date
            // in MM-dd-yyyy form, all joined by dots. Without a department, the middle part is
            // dropped.
            string?[] fileNameParts =
            {
                Name,
                DepartmentId.HasValue ? $"Dept-{DepartmentId}" : null,
                PostingDate.ToString("MM-dd-yyyy"),
            };

            return string.Join('.',fileNameParts
                .Where(s => !string.IsNullOrEmpty(s))!);
        }

        private static void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
        }

        private void Reset()
        {
            // The report runs for the current processing date unless the user picks another
            // posting date.
            PostingDate = CurrentProcessingDate;
            EditContext = new EditContext(this);
        }
    }
}
