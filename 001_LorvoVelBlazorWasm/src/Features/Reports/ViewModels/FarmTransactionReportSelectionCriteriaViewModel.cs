/*
 * Collects the criteria for a farm transaction report, or for a pending transaction report when
 * the parent dashboard has that type selected, and turns them into a
 * FarmTransactionReportCondition for the report service. InitializeAsync loads the base data,
 * fills the officer list for the current department and then calls Reset to seed the defaults. The
 * class listens to its own PropertyChanged events, so picking a department, officer or account
 * clears the choices that depend on it. RunReportCore validates the form, asks for confirmation
 * when no start date is set, and then generates and downloads the report while the loader is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using System.ComponentModel;
using System.Collections.ObjectModel;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components.Forms;
using BlazorDownloadFile;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FarmTransactionReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;
        private int? _farmId;
        private static int _byOfficerIndex = 1;
        public bool IsLoading { get; set; }
        public ObservableCollection<UserOutDto> Officers { get; } = new();
        public ObservableCollection<FarmOutDto> Farms { get; } = new();


         /// <summary>
         /// Each Value matches, by position, one of the five sort flags passed in GenerateReport;
         /// "By Officer" uses _byOfficerIndex (1), which is also the default SortIndex.
         /// </summary>
         public List<TransactionReportSort> SortOptions =
            new List<TransactionReportSort>()
            {
                new TransactionReportSort { Text = "By Officer", Value =  _byOfficerIndex},
                new TransactionReportSort { Text = "By Account", Value = 2},
                new TransactionReportSort { Text = "By G.L Acct.", Value = 3},
                new TransactionReportSort { Text = "By Date",  Value = 4},
                new TransactionReportSort { Text = "By Tran. Sequence",  Value = 5}
            };
        /// <summary>
        /// The handler is attached here so that notifications raised by the property setters reach
        /// the reset rules in PropertyChangedHandler. Departments starts as an empty list.
        /// </summary>
        public FarmTransactionReportSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            AccountService accountService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor)
            : base(
                processingDateService,
                usersService,
                orgService,
                blazorDownloadFileService,
                errorHandlerAccessor,
                loaderAccessor,
                accountService
            )
        {
            _parent = parent;
            _reportService = reportService;
            Departments = new List<BankDto>();

            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// A notification is raised only on a real change, so setting the same department again
        /// keeps the officer, account and GL selections.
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

        /// <summary>
        /// Same rule as DepartmentId: a change raises a notification, and the handler then clears
        /// the account and GL selections.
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

        public int? GLAccountId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int SortIndex { get; set; }

        public ConfirmationDialog ConfirmationDialog { get; set; }

        /// <summary>
        /// An AccountId of 0, which is the reset value, or any negative value counts as no account,
        /// and GenerateReport then sends null.
        /// </summary>
        public bool AccountSpecified => AccountId > 0;

        public override bool CanRun => true;

        /// <summary>
        /// When the parent has no selected type, the enum's default value is used, and Name falls
        /// back to "Transaction Report".
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType ?? default;

        public override string Name => Type switch
        {
            ReportSelectionCriteriaType.PendingTransactionReport => "Pending Transaction Report",
            _ => "Transaction Report"
        };

        /// <summary>
        /// Reset runs after the officers are loaded, and it may wait on an account fetch through
        /// UpdateStartDate.
        /// </summary>
        public async Task InitializeAsync()
        {
            IsLoading = true;
            await base.InitializeAsync();

            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            SortIndex = _byOfficerIndex;
            IsLoading = false;
            await Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        /// <summary>
        /// A failed validation returns without any message. With no start date, the report runs
        /// only from the dialog's "Yes" callback. In both branches the finally block hides the
        /// loader even if generation or download throws.
        /// </summary>
        protected async override Task RunReportCore(string format)
        {
            if (!EditContext.Validate())
            {
                return;
            }

            if (StartDate is null)
            {
                ConfirmationDialog.Show("Run Report",
                "You have not selected a beginning date. All transactions in the file will be printed. Are you sure this is what you want?",
                async () =>
                {
                    try
                    {
                        _loader.Show("Running...");
                        await ProcessAndDownloadReport(await GenerateReport(format), format);
                    }
                    finally
                    {
                        _loader.Hide();
                    }
                }, "Yes", "No");
            }
            else
            {
                try
                {
                    _loader.Show("Running...");
                    await ProcessAndDownloadReport(await GenerateReport(format), format);
                }
                finally
                {
                    _loader.Hide();
                }
            }
        }

        protected async override Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // This stretches the end date to the last tick of that day so the whole day is
            // included: an EndDate of 15 March at any time becomes 15 March 23:59:59.9999999.
            DateTime? to = EndDate?.Date.AddDays(1).AddTicks(-1);

            var conditions = Type;

            // The second argument is 2 for the pending report and 1 otherwise. Exactly one sort
            // flag is true when SortIndex is 1 to 5; for any other value none is true.
            var queryStrings = new FarmTransactionReportCondition(
                DepartmentId.GetValueOrDefault(),
                conditions == ReportSelectionCriteriaType.PendingTransactionReport ? 2 : 1,
                OfficerId,
                AccountSpecified ? AccountId : null,
                GLAccountId,
                StartDate,
                to,
                SortIndex == 1,
                SortIndex == 2,
                SortIndex == 3,
                SortIndex == 4,
                SortIndex == 5
            );

            return await _reportService.GetFarmTransactionsReport(
                new FarmTransactionReport(
                    queryStrings,
                    CurrentProcessingDate,
                    "MM/dd/yyyy")
                {
                    Options = new ReportsOptions(format),
                }
            );
        }

        /// <summary>
        /// Department changes clear the account, GL account and officer, then reload the officers
        /// for the new department. Setting OfficerId to null from a non-null value raises its own
        /// notification, which clears the account and GL again. An account change clears the GL
        /// account and recomputes the start date.
        /// </summary>
        async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    AccountId = 0;
                    GLAccountId = null;
                    OfficerId = null;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case nameof(AccountId):
                    GLAccountId = null;
                    await UpdateStartDate();
                    break;
                case nameof(OfficerId):
                    AccountId = 0;
                    GLAccountId = null;
                    break;
            }
        }

        /// <summary>
        /// The EditContext is rebuilt last, so validation works on the model after all defaults are
        /// set.
        /// </summary>
        async Task Reset()
        {
            AccountId = 0;
            GLAccountId = null;
            await UpdateStartDate();
            EndDate = DateTime.SpecifyKind(CurrentProcessingDate, DateTimeKind.Unspecified);
            SortIndex = _byOfficerIndex;
            EditContext = new EditContext(this);
        }

        /// <summary>
        /// By default the start date is January 1 of the processing date's year. With an account
        /// selected, it moves to the account's open date or to its fiscal-year start.
        /// </summary>
        async Task UpdateStartDate()
        {
            StartDate = DateTime.SpecifyKind(
                new DateTime(CurrentProcessingDate.Year, 1, 1),
                DateTimeKind.Unspecified
            );

            if (!AccountSpecified)
            {
                return;
            }

            // AccountId is captured before the await. If the selection changes while the fetch
            // runs, the older result is dropped so it cannot overwrite the start date for the
            // newer account.
            var accountId = AccountId;
            var account = await _accountService.GetAsync(accountId);

            if (account is null || accountId != AccountId)
            {
                return;
            }

            var openDate = account.OpenDate.ToLocalDateTime();

            // This checks the open year against DateTime.Today, not the processing date. An
            // account opened this calendar year starts at its open date; otherwise the fiscal-year
            // start from GetAccountFiscalYearStart is used.
            if (openDate != null && DateTime.Today.Year == openDate.Value.Year)
            {
                StartDate = openDate.Value;
            }
            else
            {
                StartDate = this.GetAccountFiscalYearStart(account).StartDate;
            }
        }
    }

    /// <summary>
    /// Pairs a display label with the number that is stored in SortIndex.
    /// </summary>
    public class TransactionReportSort
    {
        public string Text { get; set; }

        public int Value { get; set; }
    }
}
