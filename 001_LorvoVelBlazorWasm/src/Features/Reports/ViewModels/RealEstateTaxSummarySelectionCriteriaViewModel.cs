/*
 * Holds the criteria for the real estate tax reports and serves both the summary and the detail
 * variant, chosen by the report type the parent dashboard has selected. Changing DepartmentId
 * raises PropertyChanged, and the class's own handler then clears OfficerId and calls
 * OfficerListHelper for the new department. InitializeAsync loads the base data, the officer list
 * and the budget years, after which Reset clears county, tax year and due date and builds a new
 * EditContext. GenerateReport builds the summary or detail condition from the same fields and
 * sends it to the matching report service call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class RealEstateTaxSummarySelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        private const int StartingYear = 2016;

        public ObservableCollection<UserOutDto> Officers { get; } = new();

        public ObservableCollection<FarmOutDto> Farms { get; } = new();

        public List<LookupDto> BudgetYears { get; } = new();

        /// <summary>
        /// Each option pairs a label with the value for SortByAccountOfficer: false sorts by farm
        /// officer and true sorts by account officer.
        /// </summary>
        public List<RealEstateTaxSummarySort> SortOptions = new()
        {
            new RealEstateTaxSummarySort() { Text = "By Farm Officer", Value = false },
            new RealEstateTaxSummarySort() { Text = "By Account Officer", Value = true }
        };

        public RealEstateTaxSummarySelectionCriteriaViewModel(ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService, IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor) :
            base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            Departments = new List<BankDto>();

            // Subscribing to its own event lets the DepartmentId setter trigger the officer reset
            // in PropertyChangedHandler.
            PropertyChanged += PropertyChangedHandler;
        }

        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;

        private int? _departmentId;
        private int? _officerId;

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (_departmentId == value)
                    return;

                _departmentId = value;

                OnPropertyChanged();
            }
        }

        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (_officerId == value)
                    return;

                _officerId = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// County, tax year and due date are plain auto-properties without change notification, so
        /// setting them never reaches the department handler.
        /// </summary>
        public int? CountyPartyId { get; set; }

        public int? TaxYear { get; set; }

        public DateTime? DueDate { get; set; }

        public bool SortByAccountOfficer { get; set; } = false;

        /// <summary>
        /// The report can run only once a tax year or a due date is chosen; county, department and
        /// officer alone are not enough.
        /// </summary>
        public override bool CanRun => TaxYear.HasValue || DueDate.HasValue;
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();
        /// <summary>
        /// Any type other than RealEstateTaxSummary is named as the detail report, including the
        /// default value when the parent has nothing selected.
        /// </summary>
        public override string Name => Type == ReportSelectionCriteriaType.RealEstateTaxSummary ? "Real Estate Tax Summary" : "Real Estate Tax Detail";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await InitializeAsync(null);
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            // The list is cleared first so that a repeated InitializeAsync does not add the years
            // twice.
            BudgetYears.Clear();
            // The count is the current year minus StartingYear plus one, so the list runs from
            // 2016 through the current year inclusive, with each year used as the id and as both
            // strings.
            BudgetYears.AddRange(Enumerable.Range(StartingYear, DateTime.Today.Year - StartingYear + 1).Select(year => new LookupDto(year, year.ToString(), year.ToString())));
            IsLoading = false;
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

        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != nameof(DepartmentId))
                return;

            OfficerId = null;
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            if (Type == ReportSelectionCriteriaType.RealEstateTaxSummary)
            {
                // A missing department becomes 0 through GetValueOrDefault, while officer, county,
                // tax year and due date pass through as nullable values; the detail branch takes
                // the same arguments.
                var condition = new RealEstateTaxSummaryReportCondition(DepartmentId.GetValueOrDefault(), OfficerId, CountyPartyId, TaxYear, DueDate, SortByAccountOfficer);
                return await _reportService.GetRealEstateTaxSummary(new RealEstateTaxSummaryReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
                    { Options = new ReportsOptions(format) });
            }
            else
            {
                var condition = new RealEstateTaxDetailReportCondition(DepartmentId.GetValueOrDefault(), OfficerId, CountyPartyId, TaxYear, DueDate, SortByAccountOfficer);
                return await _reportService.GetRealEstateTaxDetail(new RealEstateTaxDetailReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
                    { Options = new ReportsOptions(format) });
            }
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // The file name is the local date as yyyyMMdd, an underscore, then Name, so runs on
            // the same day with different filters get the same name.
            return $"{DateTime.Now:yyyyMMdd}_{Name}";
        }

        private void Reset()
        {
            // Only county, tax year and due date are cleared; department, officer and the sort
            // choice keep their values.
            CountyPartyId = null;
            TaxYear = null;
            DueDate = null;
            EditContext = new(this);
        }
    }
}
