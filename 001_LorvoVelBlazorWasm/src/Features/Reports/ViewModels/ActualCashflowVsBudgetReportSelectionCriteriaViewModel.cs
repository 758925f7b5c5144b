/*
 * Collects the selection criteria for the Actual Cash Flow vs. Budget report and turns them into a
 * report request. InitializeAsync loads the base data and the officer list, then Reset sets
 * default values and builds a new EditContext. A PropertyChanged handler passes edits down the
 * chain: a department change clears the account and officer and reloads the officers, an officer
 * change clears the account, and an account change clears the farm and works out StartDate again.
 * GenerateReport puts the current values into a condition and sends it to the report service in
 * the chosen format.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;

using Blazored.FluentValidation;

using BlazorDownloadFile;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class ActualCashflowVsBudgetReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
    {
        private readonly FarmService _farmService;
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;
        private int? _farmId;

        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        public ActualCashflowVsBudgetReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, 
            IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService,
            AccountService accountService, FarmService farmService, IReportService reportService, 
            IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _farmService = farmService;
            _reportService = reportService;
            Departments = new List<BankDto>();

            // Every notification this instance raises, including those from the setters below,
            // passes through PropertyChangedHandler from here on.
            PropertyChanged += PropertyChangedHandler;
        }

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // The setter raises a notification only on a real change, so the handler's chain
                // of edits ends: setting OfficerId to null when it is already null raises nothing.
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged(nameof(DepartmentId));
                }
            }
        }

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

        public int? FarmId
        {
            get => _farmId;
            set
            {
                if (_farmId != value)
                {
                    _farmId = value;
                    OnPropertyChanged(nameof(FarmId));
                }
            }
        }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool AccountSpecified => AccountId > 0;

        /// <summary>
        /// A missing EndDate counts as DateTime.MaxValue and a missing StartDate as
        /// DateTime.MinValue, so the order check fails only when both dates are set and reversed.
        /// After that the report needs an officer, or an account with both dates. For example, with
        /// an officer chosen and both dates null, the result is true. With no officer and no
        /// account, it is false whatever the dates.
        /// </summary>
        public override bool CanRun => EndDate.GetValueOrDefault(DateTime.MaxValue) >= StartDate.GetValueOrDefault(DateTime.MinValue) &&
            (OfficerId != null || AccountSpecified && StartDate != null && EndDate != null);

        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        public override string Name => "Actual Cash Flow vs. Budget";

        public bool IsLoading { get; set; }

        public async Task InitializeAsync()
        {
            IsLoading = true;

            await base.InitializeAsync();

            // The officer list for the current department is loaded while IsLoading is still true,
            // before any defaults are set.
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

            IsLoading = false;

            // Reset runs after loading ends and sets the default account, farm and date range.
            await Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            // A missing department is sent as 0. The account is sent only when it is positive and
            // as null otherwise.
            var condition = new ActualCashFlowVsBudgetReportCondition(DepartmentId.GetValueOrDefault(), OfficerId, AccountSpecified ? AccountId : null, FarmId, StartDate, EndDate);

            return await _reportService.GetActualCashFlowVsBudgetReport(new ActualCashFlowVsBudgetReport(condition, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
        }

        /// <summary>
        /// Because this handler is async void, the setter that raised the notification does not
        /// wait for the officer reload or the StartDate lookup to finish.
        /// </summary>
        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    AccountId = 0;
                    OfficerId = null;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case nameof(OfficerId):
                    AccountId = 0;
                    break;
                case nameof(AccountId):
                    // Any change of account clears the farm, then StartDate is computed again for
                    // the new account.
                    FarmId = null;
                    await UpdateStartDate();
                    break;
            }
        }

        private async Task Reset()
        {
            AccountId = 0;
            FarmId = null;
            await UpdateStartDate();
            // The default range runs from the computed start to the current processing date.
            EndDate = CurrentProcessingDate;

            // A new EditContext over this instance drops any validation messages and
            // modified-field state left from earlier selections.
            EditContext = new Microsoft.AspNetCore.Components.Forms.EditContext(this);
        }

        private async Task UpdateStartDate()
        {
            // The start defaults to January 1 of the current year. It stays there when no account
            // is selected or the lookup returns null.
            StartDate = new DateTime(DateTime.Today.Year, 1, 1);

            if (!AccountSpecified) return;

            // The account id is captured before the await. If another account is picked while the
            // lookup runs, the result is out of date and is dropped, so it cannot overwrite the
            // start date for the newer account.
            var requestedAccountId = AccountId;
            AccountOutDto? account = await _accountService.GetAsync(requestedAccountId);
            if (account == null || AccountId != requestedAccountId) return;

            DateTime? accountOpenDate = account!.OpenDate.ToLocalDateTime();
            // An account opened in the current calendar year starts at its open date. Otherwise,
            // including when it has no open date, the start is the account's fiscal year start as
            // given by the base class.
            if (accountOpenDate != null && DateTime.Today.Year == accountOpenDate.Value.Year)
            {
                StartDate = accountOpenDate.Value;
            }
            else
            {
                StartDate = GetAccountFiscalYearStart(account).StartDate;
            }
        }
    }
}
