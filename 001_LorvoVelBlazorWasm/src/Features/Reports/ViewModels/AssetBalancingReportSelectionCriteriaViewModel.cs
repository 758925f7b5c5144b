/*
 * Holds the department filter for an asset balancing report and turns it into a report request for
 * the current processing date in a requested format. The constructor stores the parent dashboard
 * and report service and subscribes to this object's own change event. InitializeAsync must run
 * before the form is used, because it first initializes the base and then builds the EditContext
 * over this instance. Cancel hands control back to the parent dashboard.
 */
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class AssetBalancingReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        /// <summary>
        /// Stored through the dashboard interface; Cancel is the only call made on it.
        /// </summary>
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;

        public AssetBalancingReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, IErrorHandlerAccessor errorHandlerAccessor, 
            OrgService orgService, UsersService usersService, IReportService reportService, 
            IBlazorDownloadFileService blazorDownloadFileService, 
            ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor) 
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            this._parent = parent;
            this._reportService = reportService;

            PropertyChanged += PropertyChangedHandler;
        }

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // Returning early on an equal value keeps PropertyChanged from firing when a
                // binding writes back the same department, including null over null.
                if (_departmentId == value) return;

                _departmentId = value;
                OnPropertyChanged();
            }
        }

        public override ReportSelectionCriteriaType Type { get; } = ReportSelectionCriteriaType.AssetBalancingReport;

        public override string Name { get; } = "Asset Balancing Report";

        public async Task InitializeAsync()
        {
            await base.InitializeAsync(null);
            Reset();
        }

        private void Reset()
        {
            // Each call builds a new EditContext over this instance, so any earlier field tracking
            // is dropped.
            EditContext = new EditContext(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Cancel()
        {
            _parent.Cancel();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // An unset department becomes 0 through GetValueOrDefault, so a null DepartmentId
            // sends AssetBalancingReportCondition(0).
            var reportCondition = new AssetBalancingReportCondition(DepartmentId.GetValueOrDefault());
            // The processing date goes with the fixed pattern MM/dd/yyyy, and the service's (bool,
            // string, byte[]) tuple is returned unchanged.
            var result = await _reportService.GetAssetBalancingReport(new AssetBalancingReport(reportCondition, CurrentProcessingDate, "MM/dd/yyyy")
            {
                Options = new ReportsOptions(format)
            });

            return result;
        }
    }
}
