/*
 * Holds the End-of-Month statements selection, which needs both a department and an officer before
 * CanRun allows a run. Changing DepartmentId clears OfficerId and reloads the officer list through
 * the PropertyChanged handler. GenerateReport requests the zipped statements and, when that
 * succeeds, sends the end-of-month notification for the same condition. GetFileNameAsync gives the download a .zip
 * name, and OnDownloadedAsync marks the follow-up for the chosen department and officer as
 * processed through the ticklers service.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Features.Ticklers.Services;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class EndOfMonthSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers
        , INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private readonly TicklersService _ticklersService;
        private int? _departmentId;
        private int? _officerId;
        private readonly NotificationService _notificationService;

        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        public EndOfMonthSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor,
            TicklersService ticklersService, NotificationService notificationService) : base(processingDateService
            , usersService
            , orgService
            , blazorDownloadFileService
            , errorHandlerAccessor
            , loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            _ticklersService = ticklersService;
            PropertyChanged += PropertyChangedHandler;
            _notificationService = notificationService;
        }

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
        /// Raises PropertyChanged when the officer really changes. The handler reacts only to
        /// DepartmentId, so choosing an officer triggers no reload.
        /// </summary>
        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (_officerId != value)
                {
                    _officerId = value;
                    OnPropertyChanged(nameof(OfficerId));
                }
            }
        }

        /// <summary>
        /// Comparisons with a null int? are false, so CanRun stays false until both ids are set and
        /// positive. For example, department 3 with officer 0 still gives false.
        /// </summary>
        public override bool CanRun => DepartmentId > 0 && OfficerId > 0;

        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType ?? default;

        public override string Name => "End-of-Month Statements";

        public async Task InitializeAsync()
        {
            // The loading flag covers both the base initialization and the officer list load,
            // which runs for the current user and department.
            IsLoading = true;
            await base.InitializeAsync();
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            Reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Cancel() => _parent.Cancel();

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // GetValueOrDefault turns a missing id into 0 instead of throwing.
            var reportCondition = new EndOfMonthReportCondition(DepartmentId.GetValueOrDefault(), OfficerId.GetValueOrDefault());
            var report = await _reportService.GetEndOfMonthReportZipped(
                new EndOfMonthReport(
                    reportCondition,
                    CurrentProcessingDate,
                    "MM/dd/yyyy")
                {
                    Options = new ReportsOptions(format)
                });
            // The notification uses the same condition object as the request and is sent only
            // after the zip call returns without an error. If that call throws, no notification is sent.
            if (report.Item1)
                await _notificationService.SendEndOfMonthNotification(reportCondition);
            return report;
        }

        protected override async Task<string> GetFileNameAsync()
        {
            // Result must have extension ".zip"
            var fileName = await GetDownloadedFileNameAsync();
            // With a downloaded name N, the result is AdoptFileName(N) followed by ".zip".
            return (AdoptFileName(fileName)) + ".zip";
        }

        /// <summary>
        /// Needs both ids to be set, because Value throws InvalidOperationException when either one
        /// is null.
        /// </summary>
        protected override Task OnDownloadedAsync() => _ticklersService.SetProcessedAsync(DepartmentId.Value, OfficerId.Value);

        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            // Clearing OfficerId raises its own PropertyChanged, which this handler ignores, and
            // then the officer list is reloaded for the new department.
            if (args.PropertyName == nameof(DepartmentId))
            {
                OfficerId = null;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            }
        }

        private void Reset()
        {
            // Only the EditContext is rebuilt here. Department and officer keep their current
            // values.
            EditContext = new EditContext(this);
        }
    }
}
