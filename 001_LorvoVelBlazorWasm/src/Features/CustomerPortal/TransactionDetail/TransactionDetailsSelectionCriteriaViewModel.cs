/*
 * Lets a portal user pick one of their accounts and a date range for a transaction detail report,
 * then builds that report in a requested format. InitializeAsync clears the form, initializes the
 * processing date through the base class, and loads the user's accounts. When there is only one
 * account, it is selected automatically. Changing AccountId raises PropertyChanged, and the
 * class's own handler reacts by loading the account and filling in default dates. GenerateReport
 * then turns the selected account, its department and the chosen dates into a report request.
 */
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Features.CustomerPortal.TransactionDetail;
using LorvoVel.BlazorWasm.Features.CustomerPortal.ViewModels;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Domain;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Services.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.TransactionDetail
{
    public class TransactionDetailsSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
    {
        private readonly AccountService _accountService;
        private readonly IReportService _reportService;
        /// <summary>
        /// Only used by Cancel, which hands cancellation to the parent view model.
        /// </summary>
        private readonly CustomerPortalViewModel _parent;

        public bool IsLoading { get; set; }
        public ObservableCollection<AccountOutDto> Accounts { get; } = new ObservableCollection<AccountOutDto>();

        public TransactionDetailsSelectionCriteriaViewModel(CustomerPortalViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            AccountService accountService,
            IReportService reportService,
            UsersService usersService,
            OrgService orgService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService, 
            ILoaderAccessor loaderAccessor) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _accountService = accountService;
            _reportService = reportService;

            // The class listens to its own event so that every AccountId change, from the UI or
            // from code, reloads the account details and default dates.
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// Current selected account.
        /// </summary>
        public AccountOutDto AccountOutDto { get; private set; }

        /// <summary>
        /// Contains the Id of the selected account.
        /// </summary>
        private int _accountId;

        public int AccountId
        {
            get { return _accountId;}
            set
            {
                // Setting the same value does nothing, so assigning 0 when no account is selected
                // never raises the event or re-triggers Reset.
                if (value != _accountId)
                {
                    _accountId = value;
                    OnPropertyChanged();
                }
            }
        }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool AccountIsSelected => AccountId != 0;

        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.CustomerPortalTransactionDetail;
        public override string Name => "Transaction Details";

        /// <summary>
        /// Re-render callback from the hosting component, stored by InitializeAsync. It must be set
        /// before LoadAccounts or OnAccountUpdate call it.
        /// </summary>
        private Action StateHasChanged { get; set; }

        public async Task InitializeAsync(Action stateHasChanged)
        {
            // Reset runs before the callback is stored. Clearing a non-zero AccountId here goes
            // through OnAccountUpdate, and its zero branch never calls StateHasChanged.
            Reset();

            StateHasChanged = stateHasChanged;
            IsLoading = true;
   
            await base.InitializeAsync(new InitializationOptions() { InitializeProcessingDate = true });
            await LoadAccounts();
            IsLoading = false;

        }

        private async Task LoadAccounts()
        {
            Accounts.Clear();
            Accounts.AddRange(await _accountService.GetUserAssociatedAccounts());
            // A single account is chosen for the user, which runs OnAccountUpdate through the
            // property-changed handler.
            if (Accounts.Count == 1)
            {
                this.AccountId = Accounts.First().Id;
                StateHasChanged();
            }
        }

        private void Reset()
        {
            AccountId = 0;
            StartDate = null;
            EndDate = null;
            // A new EditContext bound to this instance replaces the previous one, so validation
            // state from the earlier selection is discarded.
            this.EditContext = new EditContext(this);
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
            // OnAccountUpdate is started here without being awaited, so the account and dates
            // arrive later and its own StateHasChanged call redraws the form.
            if (args.PropertyName == nameof(AccountId))
            {
                OnAccountUpdate();
            }
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // DepartmentId falls back to 0 when no account details have been loaded yet.
            var condition = new AccountTransactionReportCondition(this.AccountOutDto?.DepartmentId ?? 0, AccountId, null, StartDate, EndDate);
            var report = await _reportService.GetAccountTransactionReport(new AccountTransactionReport(condition, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
            return report;
        }

        private async Task OnAccountUpdate()
        {
            // A zero id means no account is selected, so the dates and the edit context are
            // cleared instead of being fetched.
            if (AccountId == 0)
            {
                Reset();
                return;
            }

            var requestedAccountId = AccountId;
            var accountOutDto = await _accountService.GetAsync(requestedAccountId);
            // A newer selection may have been made while this fetch was running.
            if (requestedAccountId != AccountId)
            {
                return;
            }
            AccountOutDto = accountOutDto;

            // The start date is derived from the account's tax year end month, its open date and
            // the current clock time.
            var accountTaxYearStart = new AccountTaxYearStart(
                (byte?) AccountOutDto.TaxYearEndMonth
                , (DateTimeOffset) AccountOutDto.OpenDate
                , DateTime.Now);

            StartDate = accountTaxYearStart.StartDate;
            // The end date is the day before the current processing date, not the day before
            // today's clock date.
            EndDate = ProcessingDateDto.Current.ToDateTime().AddDays(-1);
            StateHasChanged();
        }
    }
}
