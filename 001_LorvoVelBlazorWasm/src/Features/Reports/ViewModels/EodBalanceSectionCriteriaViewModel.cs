/*
 * Collects the criteria for the end-of-day balancing report and turns them into a request for the
 * report service. InitializeAsync runs the base setup first, then Reset builds a fresh EditContext
 * over this object, so the form binds only after the base setup has finished. GenerateReport packs
 * the department, the current processing date and the requested format into an EodBalancesDto. It
 * returns the service's success flag, error text and file bytes unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class EodBalanceSectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
    {
        private readonly IReportingDashboardViewModel _parent;
        private readonly IReportService _reportService;

        public EodBalanceSectionCriteriaViewModel(ReportingDashboardViewModel parent,
            OrgService orgService,
            UsersService usersService,
            IReportService reportService, 
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService, IErrorHandlerAccessor errorHandlerAccessor, ILoaderAccessor loaderAccessor) 
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The type is fixed here, while the other two criteria view models read it from the
        /// dashboard's current selection.
        /// </summary>
        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.EodBalancing;
        public override string Name => "End of Day Balancing";

        public async Task InitializeAsync()
        {
            await base.InitializeAsync();
            Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Reset()
        {
            // The EditContext is tied to this instance, and creating a new one drops any
            // validation state left from an earlier form.
            EditContext = new EditContext(this);
        }

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            // There is no date field on this form, so the system date is always the current
            // processing date.
            var report = new EodBalancesDto { DepartmentId = DepartmentId, SystemDate = CurrentProcessingDate, Options = new ReportsOptions(format) };
            return await _reportService.GetEodBalanceReport(report);
        }
    }
}
