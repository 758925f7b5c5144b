/*
 * Holds the criteria for the fee report by GL account and keeps dependent choices consistent as
 * fields change. A PropertyChanged handler cascades resets. A new department clears the officer
 * and account and reloads officers, and a new officer clears the account. A new account refreshes
 * the allowed report types, clears the farm and moves the start date to the account's fiscal year
 * start. InitializeAsync loads base data, officers and income GL accounts, then applies defaults.
 * GenerateReport builds one condition and sends it to the summary or details endpoint, depending
 * on SelectedReportType.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using BlazorDownloadFile;

using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Services.Report;

using Microsoft.AspNetCore.Components.Forms;

using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FeesByGlAccountSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
    {
        private readonly ReportingDashboardViewModel _parent;
        private readonly GLAccountService _glAccountService;
        private readonly IReportService _reportService;

        private int? _departmentId;
        private int? _officerId;

        private const string SummaryReport = "Summary";
        private const string DetailsReport = "Details";

        public FeesByGlAccountSelectionCriteriaViewModel(
            IBlazorDownloadFileService blazorDownloadFileService,
            IErrorHandlerAccessor errorHandlerAccessor,
            AccountService accountService,
            OrgService orgService,
            UsersService usersService,
            GLAccountService glAccountService,
            IReportService reportService,
            ProcessingDateService processingDateService,
            ReportingDashboardViewModel parent,
            ILoaderAccessor loaderAccessor)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _glAccountService = glAccountService;
            _reportService = reportService;
            _parent = parent;
            ReportTypes = new List<string> { SummaryReport, DetailsReport };
            // Summary is the default because Details is enabled only once an account is chosen
            // (see RefreshReportType).
            SelectedReportType = SummaryReport;
            // Subscribed once here, so every notifying setter below is routed through
            // PropertyChangedHandler.
            PropertyChanged += PropertyChangedHandler;
        }

        public ObservableCollection<UserOutDto> Officers { get; private set; } = new ObservableCollection<UserOutDto>();

        public IEnumerable<GLAccountOutDto> GlAccounts { get; set; } = new List<GLAccountOutDto>();

        public ICollection<AccountOutDto> Accounts { get; private set; } = new List<AccountOutDto>();

        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.FeesByGlAccountReport;

        public override string Name => "Fee Report by GL Account";

        public bool AccountSelected => AccountId > 0;
        public IList<string> ReportTypes { get; }
        public string SelectedReportType { get; set; }
        public int? DisabledReportTypeIndex { get; set; }

        public override int? DepartmentId
        {
            get { return _departmentId; }
            set
            {
                _departmentId = value;
                // Raised even when the value is unchanged, so reassigning the same department
                // still clears officer and account and reloads officers.
                OnPropertyChanged(nameof(DepartmentId));
            }
        }

        public int? OfficerId
        {
            get { return _officerId; }
            set
            {
                // Only a real change notifies, so setting the same officer again does not clear
                // AccountId.
                if (_officerId != value)
                {
                    _officerId = value;
                    OnPropertyChanged(nameof(OfficerId));
                }
            }
        }
        public int? GlAccountId { get; set; }

        public int? FarmId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public void Cancel()
        {
            _parent.Cancel();
        }

        public async Task InitializeAsync()
        {
            // IsLoading covers the loading calls; Reset runs after it is cleared, and the
            // department it assigns sets off the handler's cascade.
            IsLoading = true;
            await base.InitializeAsync();
            RefreshReportType();
            await this.UpdateOfficersList(_currentUser, DepartmentId,_usersService);
            var glSearch = await SearchGls();
            // If the search returns null, the current list (initially empty) is kept.
            GlAccounts = glSearch?.Items ?? GlAccounts;
            IsLoading = false;
            Reset();
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            var end = EndDate.AddDays(1).AddTicks(-1);
            var con = new FeesByGlAccountCondition(
                DepartmentId,
                OfficerId,
                AccountId,
                FarmId,
                StartDate,
                end);

            // Both branches build an identical request; only the service method differs.
            return SelectedReportType == SummaryReport
                ? await _reportService.GetFeeSummaryReport(new FeesByGlAccountReport(CurrentProcessingDate, "MM/dd/yyyy", con) { Options = new ReportsOptions(format) })
                : await _reportService.GetFeeDetailsReport(new FeesByGlAccountReport(CurrentProcessingDate, "MM/dd/yyyy", con) { Options = new ReportsOptions(format) });
        }

        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            // Checked in the order department, officer, account; each branch returns, so one
            // notification runs one cascade.
            if (args.PropertyName == nameof(DepartmentId))
            {
                // Reset officer id because officer is now invalid
                OfficerId = 0;
                AccountId = 0;
                // The synchronous part of this branch, clearing OfficerId and AccountId, finishes
                // before the first await, so the code that set DepartmentId continues with those
                // already cleared.
                await this.UpdateOfficersList(_currentUser, DepartmentId,_usersService);
                return;
            }

            if (args.PropertyName == nameof(OfficerId))
            {
                AccountId = 0;
                return;
            }

            if (args.PropertyName != nameof(AccountId))
                return;

            // Reached only for AccountId changes, because the report type choice, farm and start
            // date all depend on the account.
            RefreshReportType();
            FarmId = null;
            await UpdateStartDate();

        }

        private void RefreshReportType()
        {
            // With an account every report type is enabled; without one Summary is forced. With
            // ReportTypes {Summary, Details}, IndexOf(Details) is 1, so DisabledReportTypeIndex
            // becomes 2.
            if (AccountId > 0)
            {
                DisabledReportTypeIndex = null;
            }
            else
            {
                DisabledReportTypeIndex = ReportTypes.IndexOf(DetailsReport) + 1;
                SelectedReportType = SummaryReport;
            }
        }

        private async Task<ListResultDto<GLAccountOutDto>> SearchGls()
        {
            // Only income-type GL accounts are requested, sorted by Number ascending, with take
            // and skip both passed as 0.
            const int take = 0;
            const int skip = 0;
            var filters = new List<QueryFilter>
            {
                new("TypeId", "eq", LorvoVel.Shared.SharedConstants.GLAccountTypeIds.Income)
            };
            var req = new SearchRequest(take, skip, new List<QuerySort> { new("Number", "asc") }, filters);
            return await _glAccountService.SearchAsync(req);
        }

        private void Reset()
        {
            AccountId = 0;
            FarmId = null;
            // Assigning DepartmentId fires the handler, which sets OfficerId to 0 before the next
            // line runs, so a Manager's own id assigned afterwards is kept.
            DepartmentId = _currentUser.Department.Id;
            if (_currentUser.UserGroup.Name == "Manager")
                OfficerId = _currentUser.Id;
            var today = DateTime.Today;
            StartDate = new(today.Year, today.Month, 1);
            EndDate = DateTime.SpecifyKind(today, DateTimeKind.Unspecified);
            EditContext = new EditContext(this);
        }

        private async Task UpdateStartDate()
        {
            // The id is captured before the await and compared afterwards, so a response for an
            // account the user has since changed is discarded instead of overwriting StartDate.
            var accountId = AccountId;
            if (accountId == 0) return;
            var account = await _accountService.GetAsync(accountId);
            if (account == null || accountId != AccountId) return;
            StartDate = GetAccountFiscalYearStart(account).StartDate;
            // StartDate is a plain auto-property, so the change is announced explicitly.
            OnPropertyChanged(nameof(StartDate));
        }
    }
}
