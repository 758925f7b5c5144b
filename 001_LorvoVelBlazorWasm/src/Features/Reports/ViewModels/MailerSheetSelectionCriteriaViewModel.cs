/*
 * Collects an account and one of its owners or interested parties, narrowed first by department
 * and then officer, and asks the report service for a mailer sheet whose bytes the base class
 * downloads. Setting DepartmentId, OfficerId or AccountId raises PropertyChanged, which the class
 * handles itself to clear every choice below the changed one. Changing AccountId also reloads
 * AccountParties from the account service. InitializeAsync must run first: it loads departments
 * through the base class, fills Officers, then Reset builds a fresh EditContext.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class MailerSheetSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        #region Fields

        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private readonly AccountService _accountService;
        private int? _departmentId;
        /// <summary>
        /// Zero means no account is chosen.
        /// </summary>
        private int _accountId;
        /// <summary>
        /// Null means no party is chosen; NamedPartyId reports that as 0.
        /// </summary>
        private int? _namedPartyId;
        private int? _officerId;

        #endregion

        #region Properties

        public ObservableCollection<FarmOutDto> Farms { get; private set; } = new ObservableCollection<FarmOutDto>();
        public ObservableCollection<AutocompleteItemDto> AccountParties { get; private set; } = new ObservableCollection<AutocompleteItemDto>();

        public ObservableCollection<UserOutDto> Officers { get; } = new();

        #endregion

        public MailerSheetSelectionCriteriaViewModel(ReportingDashboardViewModel parent, IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService,
            UsersService usersService, IReportService reportService, IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor, AccountService accountService) :
            base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            _accountService = accountService;
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// PropertyChanged is raised only on a real change, so picking the same department again
        /// does not run the clearing cascade in PropertyChangedHandler.
        /// </summary>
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
                if (value != _accountId)
                {
                    _accountId = value;
                    // The party list is reloaded before the change is announced, and
                    // LoadPartiesAsync leaves AccountParties unchanged when the new id is 0.
                    LoadPartiesAsync();
                    OnPropertyChanged();
                }
            }
        }

        private async Task LoadPartiesAsync()
        {
            if (_accountId != 0)
            {
                // The old account's parties are cleared before the await, so they are gone while
                // the new ones load.
                AccountParties.Clear();

                var accountId = _accountId;
                var x = await _accountService.GetAccountOwnersInterestedParties(accountId);

                if (accountId != _accountId)
                {
                    return;
                }

                AccountParties.Clear();
                AccountParties.AddRange(x);
                // The property name sent here is the method's name, so none of the cases in
                // PropertyChangedHandler match it.
                OnPropertyChanged(nameof(LoadPartiesAsync));
            }
        }

        /// <summary>
        /// Reads 0 while no party is chosen, and its setter raises no PropertyChanged.
        /// </summary>
        public int NamedPartyId
        {
            get => _namedPartyId ?? 0;
            set
            {
                _namedPartyId = value;
            }
        }

        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.MailerSheet;

        public override string Name => "Mailer Sheet";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            // Departments are loaded but not the processing date, since the mailer sheet request
            // carries no date.
            await base.InitializeAsync(new InitializationOptions { InitializeProcessingDate = false, InitializeDepartments = true });
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            Reset();
        }

        private void Reset()
        {
            AccountId = 0;
            _namedPartyId = null;
            // A new EditContext drops any validation state left from earlier input.
            EditContext = new(this);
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

        /// <summary>
        /// Each case clears only the choices narrower than the changed one. Party and officer are
        /// cleared through their backing fields, so they raise no further events, but AccountId
        /// goes through its setter and so also triggers the AccountId case when it actually
        /// changes. A department change also refreshes the officer list for the new department.
        /// </summary>
        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case (nameof(DepartmentId)):
                    AccountId = 0;
                    _namedPartyId = null;
                    _officerId = null;

                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

                    break;

                case (nameof(OfficerId)):
                    AccountId = 0;
                    _namedPartyId = null;
                    break;

                case (nameof(AccountId)):
                    _namedPartyId = null;
                    break;

            }

        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // Only the account and party are sent, because department and officer only narrow the
            // choices on screen; with no party chosen PartyId is 0.
            return await _reportService.GetMailerSheet(new MailerSheetDto()
            {
                AccountId = AccountId,
                PartyId = NamedPartyId
            });
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            var nameSb = new StringBuilder();
            // The name starts with today's local date as yyyyMMdd, then an underscore and the
            // report name.
            nameSb.AppendFormat("{0}_{1}", DateTime.Now.ToString("yyyyMMdd"), Name);

            if (AccountId != 0)
            {
                AccountOutDto account = await _accountService.GetAsync(AccountId);

                // If the account is not found, the name keeps only the date and report name.
                if (account != null)
                {
                    nameSb.AppendFormat("_{0}", account.ShortName);
                }
            }


            return nameSb.ToString();
        }
    }
}
