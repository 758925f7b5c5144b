/*
 * Holds the Cash Balances report selection: departments, an optional officer, and a sort order of
 * either by officer or by bank. InitializeAsync shows the loading state while the base initializes
 * and the officer list is filled for the current user and department, and then binds a new
 * EditContext. Changing DepartmentId raises PropertyChanged, and the handler clears the chosen
 * officer and reloads the officer list for the new department. GenerateReport turns the selection
 * into a request for the report service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using System.Runtime.CompilerServices;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class CashBalanceSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        /// <summary>
        /// These are the display texts for the two sort options. GenerateReport compares the
        /// selected option with SortByOfficer to set the sort flag.
        /// </summary>
        private const string SortByOfficer = "By Officer";
        private const string SortByBank = "By Bank";

        private readonly IReportingDashboardViewModel _parent;
        private readonly IReportService _reportService;
        private int? _departmentId;

        public CashBalanceSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            OrgService orgService,
            UsersService usersService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            IErrorHandlerAccessor errorHandlerAccessor,
            ILoaderAccessor loaderAccessor) : base(processingDateService
            , usersService
            , orgService
            , blazorDownloadFileService
            , errorHandlerAccessor
            , loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// Plain property with no change notification. The department handler resets it to null.
        /// </summary>
        public int? OfficerId { get; set; }

        /// <summary>
        /// Starts at "By Officer", so a report run without touching the sort control is sorted by
        /// officer.
        /// </summary>
        public string SortBySelectedOption { get; set; } = SortByOfficer;

        public ObservableCollection<UserOutDto> Officers { get; private set; } = new ObservableCollection<UserOutDto>();

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged(nameof(DepartmentId));
                }
            }
        }

        /// <summary>
        /// A new list is built on every read, always in the order officer, then bank.
        /// </summary>
        public List<string> SortBy => new List<string> { SortByOfficer, SortByBank };

        public event PropertyChangedEventHandler PropertyChanged;

        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.CashBalancesReport;

        public override string Name => "Cash Balances Report";

        public async Task InitializeAsync()
        {
            // IsLoading stays true until the base initialization and the officer list load have
            // both finished.
            IsLoading = true;
            await base.InitializeAsync();
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            Reset();
        }

        public void Cancel() => _parent.Cancel();

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only DepartmentId changes are handled. The officer is cleared before the list is
        /// reloaded, so a choice from the previous department is not kept.
        /// </summary>
        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(DepartmentId))
            {
                OfficerId = null;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            }
        }

        private void Reset()
        {
            EditContext = new EditContext(this);
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            var selectedDepartments = GetSelectedDepartments();
            // Any value other than exactly "By Officer", for example "By Bank", gives false.
            bool isSortByOfficer = SortBySelectedOption == SortByOfficer;
            // The selected departments come from the base class and are copied into an array.
            // OfficerId may be null here.
            var reportCondition = new CashBalanceReportCondition(selectedDepartments.ToArray(), OfficerId, isSortByOfficer);
            // The processing date is sent together with the "MM/dd/yyyy" format string and the
            // chosen output format.
            return await _reportService.GetCashBalanceReport(new CashBalanceReport(CurrentProcessingDate, "MM/dd/yyyy", reportCondition)
            {
                Options = new ReportsOptions(format)
            });
        }
    }
}
