/*
 * Holds the tax worksheet report's selection state (department, officer, account, farm and date
 * range) and turns it into a report request and a download file name. Every notifying setter
 * raises PropertyChanged, and the class handles its own event to cascade resets down the chain:
 * department, then officer, then account, then farm and start date. InitializeAsync must run
 * first, because it loads the base data and the officer list and then applies defaults through
 * Reset. GenerateReport sends the current selection to the report service, and
 * GetDownloadedFileNameAsync builds the name from the date, account and owner.
 */
using System.Runtime.CompilerServices;
using System.Text;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Services.Report;
using System.Collections.ObjectModel;
using System.ComponentModel;
using BlazorDownloadFile;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class TaxWorksheetReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {

        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private readonly OwnerService _ownerService;
        private readonly AccountService _accountService;
    
        /// <summary>
        /// Declared with new, so it hides any Officers member of the base class; code typed as the
        /// base class sees the base member, not this collection.
        /// </summary>
        public new ObservableCollection<UserOutDto> Officers { get; } = new();
       
        public TaxWorksheetReportSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService, 
            UsersService usersService, 
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor,
            OwnerService ownerService,
            AccountService accountService
        ) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            _ownerService = ownerService;
            _accountService = accountService;
            // The class subscribes to its own event here, so the cascading resets in
            // PropertyChangedHandler are active before InitializeAsync calls Reset.
            PropertyChanged += PropertyChangedHandler;
        }

        private int? _departmentId;
        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // The equality guard means that re-assigning the same value raises no event and so
                // triggers no cascade.
                if (_departmentId == value) return;
                _departmentId = value;
                OnPropertyChanged(nameof(DepartmentId));
            }
        }

        private int? _officerId;
        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (_officerId == value) return;
                _officerId = value;
                OnPropertyChanged(nameof(OfficerId));
            }
        }

        private int _accountId;
        public int AccountId
        {
            get => _accountId;
            set
            {
                if (value == _accountId) return;
                _accountId = value;
                OnPropertyChanged(nameof(AccountId));
            }
        }

        private int? _farmId;
        public int? FarmId
        {
            get => _farmId;
            // This setter raises no notification, so changing the farm never triggers a cascade.
            set => _farmId = value;
        }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    
        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.TaxWorksheetReport;

        public override string Name => "Tax Worksheet Report";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await base.InitializeAsync();
            // The officer list is loaded for the current user and the current department before
            // Reset applies the defaults.
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            Reset();
        }

        private void Reset()
        {
            // On a fresh instance AccountId is already 0, so the setter returns early and raises
            // no event; StartDate then stays null until a non-zero account is chosen.
            AccountId = 0;
            FarmId = null;
            EndDate = CurrentProcessingDate;
            // A new EditContext is built over this object after the defaults are set, so form
            // validation starts from the reset values.
            EditContext = new EditContext(this);
        }

        private async Task UpdateStartDate()
        {
            // This is the fallback when no account is chosen or the lookup returns null; on that
            // path no StartDate notification is raised.
            StartDate = new DateTime(DateTime.Today.Year, 1, 1);
            if (AccountId == 0)
            {
                return;
            }
            int accountId = AccountId;
            AccountOutDto? account = await _accountService.GetAsync(accountId);
            if (account == null || accountId != AccountId)
            {
                return;
            }
            // The start date becomes the account's fiscal-year start, which the base class's
            // GetAccountFiscalYearStart works out from the fetched account.
            StartDate = GetAccountFiscalYearStart(account).StartDate;
            OnPropertyChanged(nameof(StartDate));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// An AccountId of 0 is the marker for "no account chosen".
        /// </summary>
        public bool AccountSelected => AccountId > 0;

        public void Cancel()
        {
            _parent.Cancel();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    // Setting AccountId to 0 raises its own event only if it was non-zero; that
                    // event in turn clears FarmId and resets StartDate.
                    AccountId = 0;
                    OfficerId = null;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case nameof(OfficerId):
                    AccountId = 0;
                    break;
                case nameof(AccountId):
                    FarmId = null;
                    await UpdateStartDate();
                    break;
            }
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            StringBuilder nameSb = new StringBuilder();
            // With account short name ABC and a single owner OWN, the result is yyyyMMdd_Tax
            // Worksheet Report_ABC_OWN. With no account chosen it is just the date and the report
            // name.
            nameSb.AppendFormat("{0}_{1}", DateTime.Now.ToString("yyyyMMdd"), Name);
            if (AccountId != 0)
            {
                AccountOutDto? account = await _accountService.GetAsync(AccountId);
                if (account != null)
                {
                    nameSb.AppendFormat("_{0}", account.ShortName);
                }

                ICollection<LorvoVel.Shared.Dtos.OwnerDtos.OwnerOutDto>? result = await _ownerService.GetUserRelatedOwners(AccountId);
                // The owner's short name is added only when exactly one owner is returned; no
                // owners, several owners or a null result leave it off.
                if (result != null && result.Count == 1)
                {
                    nameSb.AppendFormat("_{0}", result.First().OwnerParty.ShortName);
                }
            }
            return nameSb.ToString();
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // The format string is wrapped in ReportsOptions, and the service's tuple of ready
            // flag, file name and content is returned unchanged.
            return await _reportService.GetTaxWorksheetReport(new TaxWorksheetReport
            {
                AccountId = AccountId,
                FarmId = FarmId,
                StartDate = StartDate,
                EndDate = EndDate,
                Options = new ReportsOptions(format)
            });
        }
    }
}
