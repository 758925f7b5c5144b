/*
 * Collects the department and officer filters for the pending grain sales report, asks the report
 * service for a rendering in the requested format and names the downloaded file from those
 * filters. InitializeAsync runs the base initialization with no argument, calls OfficerListHelper
 * with the current user and department, and then builds a fresh EditContext. The class listens to
 * its own PropertyChanged event, so a change of DepartmentId clears OfficerId and calls
 * OfficerListHelper again. The report type and Cancel are delegated to the parent dashboard view
 * model.
 */
using System;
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
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class PendingGrainSalesReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        public ObservableCollection<UserOutDto> Officers { get; } = new();

        public PendingGrainSalesReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService, IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor) :
            base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;

            PropertyChanged += PropertyChangedHandler;
        }

        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;

        private int? _departmentId;
        private int? _officerId;

        /// <summary>
        /// The equality check stops PropertyChanged from firing when the same department is set
        /// again, so an unchanged department does not clear the chosen officer.
        /// </summary>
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
        /// Read from the parent on every access; when the parent has no selection,
        /// GetValueOrDefault yields the enum's default value.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();
        public override string Name => "Pending Grain Sales";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await InitializeAsync(null);
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            // Reset runs last, after loading finishes, so the new EditContext is built over the
            // initialized model.
            Reset();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != nameof(DepartmentId))
                return;

            // The officer is cleared before the helper is called for the new department, so no
            // officer from the previous selection stays set.
            OfficerId = null;
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            var condition = new PendingGrainSalesReportCondition(DepartmentId, OfficerId);
            return await _reportService.GetPendingGrainSalesReport(new PendingGrainSalesReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
                { Options = new ReportsOptions(format) });
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // Joins Name with optional Dept-{id} and Ofc-{id} parts using dots and drops the
            // absent ones; department 12 with no officer gives Pending Grain Sales.Dept-12, and
            // neither gives just Pending Grain Sales.
            return string.Join('.', new[] { Name, DepartmentId.HasValue ? $"Dept-{DepartmentId}" : null, OfficerId.HasValue ? $"Ofc-{OfficerId}" : null }.Where(s => !string.IsNullOrEmpty(s)));
        }

        private void Reset()
        {
            // A new EditContext over this instance replaces the previous one and discards its
            // field-modification and validation state.
            EditContext = new(this);
        }
    }
}
