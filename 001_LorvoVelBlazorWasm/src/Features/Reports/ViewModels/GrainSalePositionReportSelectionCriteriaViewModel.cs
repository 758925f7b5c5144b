/*
 * Holds the criteria for the grain sale position report: department, account and farm, plus the
 * current processing date from the base. A department change raised by the setter zeroes the
 * account, and an account change clears the farm field. InitializeAsync loads the processing date
 * and departments through the base, then Reset clears the account and farm and creates a new
 * EditContext. GenerateReport builds a condition from these values and returns the report
 * service's result unchanged.
 */
using System.ComponentModel;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using LorvoVel.BlazorWasm.Shared;
using FluentValidation;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class GrainSalePositionReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase
    {
        private readonly FarmService _farmService;
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int _accountId;
        private int? _farmId;
        public GrainSalePositionReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService, UsersService usersService, FarmService farmService, IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService,ILoaderAccessor loaderAccessor,
            AccountService accountService) :
            base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _farmService = farmService;
            _reportService = reportService;
            PropertyChanged += new(PropertyChangedHandler);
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
        /// The setter writes the field without raising a change, so choosing a farm starts no
        /// cascade.
        /// </summary>
        public int? FarmId { get => _farmId; set => _farmId = value; }
        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.GrainSalePosition;

        public override string Name => "Grain Sale Position Report";

        public async Task InitializeAsync()
        {
            await base.InitializeAsync(new InitializationOptions
            {
                InitializeProcessingDate = true,
                InitializeDepartments = true
            });

            Reset();
        }

        private void Reset()
        {
            AccountId = 0;
            // Writes the field directly, so no change notification is raised here.
            _farmId = null;
            EditContext = new EditContext(this);
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    // Zeroing the account keeps an account chosen under the old department from
                    // carrying over.
                    AccountId = 0;
                    break;

                case nameof(AccountId):
                {
                    // Only the field is cleared; no FarmId change is raised.
                    _farmId = null;
                    break;
                }
            }
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // CurrentProcessingDate is loaded by the base because InitializeProcessingDate is
            // true; the format string selects the output through ReportsOptions.
            var condition = new GrainSalePositionCondition(DepartmentId, AccountId, _farmId, null, null, CurrentProcessingDate);
            var result = await _reportService.GetGrainSalePositionReport(
                new GrainSalePositionReport(condition) { Options = new ReportsOptions(format) });
            return result;
        }
    }
}
