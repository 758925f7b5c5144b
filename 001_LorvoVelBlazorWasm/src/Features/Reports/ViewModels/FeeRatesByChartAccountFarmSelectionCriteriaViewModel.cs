/*
 * Collects the departments, an optional account and an optional farm for the "Fee Rates by GL
 * Account [Account/Farm]" report. It also clears dependent choices as the user changes selections:
 * a new department resets the account, and a new account clears the farm. GenerateReport wraps
 * these values, with the current processing date and the chosen format, into a
 * FeeRateByChartAccountFarmReport and asks the report service for the file. InitializeAsync runs
 * the base setup and then Reset.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Services.Report.FeeRate;
using LorvoVel.Shared.Utilities;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Forms;
using BlazorDownloadFile;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FeeRatesByChartAccountFarmSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase
    {
        private int? _departmentId;
        private int? _farmId;
        private readonly FarmService _farmService;
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;

        public ObservableCollection<AccountOutDto> Accounts { get; private set; } = new ();

        public override string Name { get; } = "Fee Rates by GL Account [Account/Farm]";

        public FeeRatesByChartAccountFarmSelectionCriteriaViewModel(
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            FarmService farmService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ReportingDashboardViewModel parent,
            ILoaderAccessor loaderAccessor,
            AccountService accountService)
            : base(
                processingDateService,
                usersService,
                orgService,
                blazorDownloadFileService,
                errorHandlerAccessor,
                loaderAccessor,
                accountService)
        {
            _farmService = farmService;
            _reportService = reportService;
            _parent = parent;
            PropertyChanged += PropertyChangedHandler;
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
        /// The setter writes the field without raising PropertyChanged, so farm changes never reach
        /// PropertyChangedHandler.
        /// </summary>
        public int? FarmId
        {
            get => _farmId;
            set
            {
                _farmId = value;
            }
        }

        public override ReportSelectionCriteriaType Type
            => ReportSelectionCriteriaType.FeeRatesByChartAccountFarmReport;

        public void Cancel()
        {
            _parent.Cancel();
        }

        public async Task InitializeAsync()
        {
            await base.InitializeAsync();
            Reset();
        }

        /// <summary>
        /// The farm is cleared through the field, so no further notification follows. The account
        /// is reset through the AccountId property.
        /// </summary>
        void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    AccountId = 0;
                    break;
                case nameof(AccountId):
                    _farmId = null;
                    break;
            }
        }

        protected async override Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // The departments are whatever GetSelectedDepartments yields, copied to an array. An
            // AccountId of 0 is sent as null, meaning no account filter.
            var conditions = new FeeRateByChartAccountFarmCondition
                (
                    GetSelectedDepartments().ToArray(),
                    AccountId == 0 ? null : AccountId,
                    _farmId
                );


            return await _reportService.GetFeeRateByChartReport(
                new FeeRateByChartAccountFarmReport(
                    CurrentProcessingDate,
                    "MM/dd/yyyy",
                    conditions)
                {
                    Options = new ReportsOptions(format),
                }
            );
        }

        /// <summary>
        /// The EditContext is rebuilt after the fields are cleared, so validation starts from the
        /// reset state.
        /// </summary>
        void Reset()
        {
            AccountId = 0;
            _farmId = null;
            EditContext = new EditContext(this);
        }
    }
}
