/*
 * Collects a department, an officer, an optional account and farm, a date range and a summary or
 * detail choice for the 1099 miscellaneous report, and sends them with the current processing date
 * and the requested format to the report service. PropertyChanged is handled inside the class to
 * cascade clears: a department change clears the account and officer and reloads officers, an
 * officer change clears the account and farm, and an account change clears the farm and recomputes
 * the start date. The start date defaults to 1 January of the current year, or to the start of the
 * chosen account's fiscal year. InitializeAsync loads base data and officers, then Reset sets the
 * account, farm, dates and a new EditContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class MiscReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged, IHaveOfficers
    {
        #region Fields

        private readonly AccountService _accountService;
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;
        private int _accountId;
        private int? _farmId;
        /// <summary>
        /// Assigned from outside and invoked after the start date changes asynchronously; it must
        /// be set before an account whose record is found gets chosen, because UpdateStartDate
        /// calls it directly.
        /// </summary>
        public Action StateHasChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base member, so code reading IsLoading through the base type does not see this
        /// value.
        /// </summary>
        public new bool IsLoading { get; set; }

        public ObservableCollection<UserOutDto> Officers { get; } = new();

        /// <summary>
        /// Value true stands for Summary and false for Detail.
        /// </summary>
        public List<MiscReportSummaryOption> SummaryOptions = new()
        {
            new MiscReportSummaryOption
            {
                Text = "Summary",
                Value = true
            },
            new MiscReportSummaryOption
            {
                Text = "Detail",
                Value = false
            }
        };

        #endregion

        public MiscReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService,
            UsersService usersService, AccountService accountService, IReportService reportService, IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor) :
            base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _accountService = accountService;
            _reportService = reportService;
            // Departments starts as an empty list, so it is never null before data is loaded.
            Departments = new List<BankDto>();
            PropertyChanged += PropertyChangedHandler;
        }

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (value != _departmentId)
                {
                    _departmentId = value;
                    OnPropertyChanged();
                }
            }
        }

        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (value != _officerId)
                {
                    _officerId = value;
                    OnPropertyChanged();
                }
            }
        }

        public int AccountId
        {
            get => _accountId;
            set
            {
                if (_accountId != value)
                {
                    _accountId = value;
                    OnPropertyChanged();
                }
            }
        }

        public int? FarmId
        {
            get => _farmId;
            set
            {
                if (value != _farmId)
                {
                    _farmId = value;
                    OnPropertyChanged();
                }
            }
        }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Only a positive id counts as a chosen account, so 0 means none.
        /// </summary>
        public bool AccountSpecified => AccountId > 0;
        public bool IsSummary { get; set; }
        /// <summary>
        /// Both dates must be set and the end must not come before the start; equal dates pass. The
        /// GetValueOrDefault fallbacks only keep the comparison defined when a date is missing, and
        /// the HasValue checks then reject that case.
        /// </summary>
        public override bool CanRun => EndDate.GetValueOrDefault(DateTime.MaxValue) >= StartDate.GetValueOrDefault(DateTime.MinValue)
            && StartDate.HasValue && EndDate.HasValue;

        /// <summary>
        /// Follows the parent's selected report type and falls back to the enum's default when none
        /// is selected.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        public override string Name => "1099 Misc";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await base.InitializeAsync(null);
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            await Reset();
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

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // A missing department is sent as 0, while officer, account and farm are sent as null
            // when unset; AccountSpecified turns an AccountId of 0 into null.
            var condition = new MiscReportCondition(DepartmentId.GetValueOrDefault(), OfficerId, AccountSpecified ? AccountId : null,
                FarmId, StartDate, EndDate, IsSummary);

            // The report is built with dates formatted as MM/dd/yyyy, and the caller's format is
            // passed in through Options.
            return await _reportService.GetMisc1099Report(new MiscReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
            {
                Options = new ReportsOptions(format)
            });
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // Unlike the mailer sheet, the name has no account part: the local yyyyMMdd date, an
            // underscore and the report name.
            return DateTime.Now.ToString("yyyyMMdd") + "_" + Name;
        }

        /// <summary>
        /// AccountId, OfficerId and FarmId are set through their setters, so a change re-enters
        /// this handler. For example, a department change that clears a chosen account also runs
        /// the AccountId case, which clears the farm and resets the start date to 1 January. If an
        /// officer was set, it then runs the OfficerId case, where AccountId is already 0 and so
        /// raises nothing. The officer refresh and UpdateStartDate are awaited.
        /// </summary>
        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case (nameof(DepartmentId)):
                    {
                        AccountId = 0;
                        OfficerId = null;

                        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);


                        break;
                    }

                case (nameof(AccountId)):
                    {
                        FarmId = null;
                        await UpdateStartDate();
                        break;
                    }

                case (nameof(OfficerId)):
                    {
                        AccountId = 0;
                        FarmId = null;

                        break;
                    }
            }
        }
        /// <summary>
        /// Account and farm are cleared first, so UpdateStartDate sees no account and picks 1
        /// January of this year; the end date then becomes the current processing date.
        /// </summary>
        private async Task Reset()
        {
            AccountId = 0;
            FarmId = null;
            await UpdateStartDate();
            EndDate = CurrentProcessingDate;
            EditContext = new(this);
        }

        private async Task UpdateStartDate()
        {
            // This default stays in place when no account is chosen or its record is not found.
            StartDate = new DateTime(DateTime.Today.Year, 1, 1);
            if (!AccountSpecified)
            {
                return;
            }
            var requestedAccountId = AccountId;
            var account = await _accountService.GetAsync(requestedAccountId);

            if (account == null || requestedAccountId != AccountId)
            {
                return;
            }

            StartDate = GetAccountFiscalYearStart(account).StartDate;
            // The start date is set after an await, so the component is asked to redraw to show
            // it.
            StateHasChanged();
        }
    }
}
