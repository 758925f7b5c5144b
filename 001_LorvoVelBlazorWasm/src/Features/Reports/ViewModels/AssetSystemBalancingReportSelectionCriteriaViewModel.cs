/*
 * Collects the department and account for the Asset System Balancing report and sends them to the
 * report service. InitializeAsync runs the base setup and then Reset, which clears the account and
 * builds a new EditContext. A department change also clears the account. GenerateReport passes the
 * report service's task straight back to the caller.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Services.Report;

using Blazored.FluentValidation;

using BlazorDownloadFile;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class AssetSystemBalancingReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;

        public AssetSystemBalancingReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, 
            IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService,
            IReportService reportService, IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor,
            AccountService accountService)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _reportService = reportService;

            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// The setter raises a notification only on a real change, so the handler below runs just
        /// once for each new department.
        /// </summary>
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

        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        public override string Name => "Asset System Balancing";

        public async Task InitializeAsync()
        {
            await base.InitializeAsync();

            Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        /// <summary>
        /// The service task is returned directly with no await. A missing department is sent as 0,
        /// and AccountId goes through ToNullable.
        /// </summary>
        protected override Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            var condition = new AssetSystemBalancingReportCondition(DepartmentId.GetValueOrDefault(), AccountId.ToNullable());
            return _reportService.GetAssetSystemBalancingReport(new AssetSystemBalancingReport(condition, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
        }

        /// <summary>
        /// Only a department change is handled. It clears the account, so an account chosen under
        /// the previous department does not remain selected.
        /// </summary>
        private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    AccountId = 0;
                    break;
            }
        }

        private void Reset()
        {
            AccountId = 0;
            // A new EditContext over this instance drops validation state from earlier selections
            // once the account is cleared.
            EditContext = new Microsoft.AspNetCore.Components.Forms.EditContext(this);
        }
    }
}
