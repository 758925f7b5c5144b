/*
 * Backs the selection form for the investment return analysis report. It holds the department,
 * officer, account, farm and farm class filters, keeps them consistent as the user changes them,
 * and turns them into a report request. InitializeAsync loads the current user, lookups and banks,
 * fills the officer list and then calls Reset, so it must finish before the form is used. Tracked
 * setters raise a change only when the value differs, and PropertyChangedHandler reacts by
 * clearing the filters that depend on the changed one. GenerateReport copies the current filters
 * into an InvestmentReturnAnalysisReport and hands it to the report service.
 */
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using System.ComponentModel;
using static LorvoVel.BlazorWasm.Shared.OfficerListHelper;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class InvestmentReturnsAnalysisReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private readonly LookupService _lookupService;
        /// <summary>
        /// Backing fields for the filters whose setters raise change events; PropertyChangedHandler
        /// relies on those events to cascade resets.
        /// </summary>
        private int? _departmentId;
        private int? _officerId;
        private int? _farmId;

        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        public InvestmentReturnsAnalysisReportSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            UsersService usersService,
            OrgService orgService,
            IReportService reportService,
            BlazorDownloadFile.IBlazorDownloadFileService blazorDownloadFileService,
            LookupService lookupService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor,
            AccountService accountService)
        : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _reportService = reportService;
            _lookupService = lookupService;
            Departments = new List<BankDto>();
            // Subscribing to its own change events is what drives the dependent-filter clearing in
            // PropertyChangedHandler.
            PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
        }

        public List<LookupDto> FarmClasses { get; } = new List<LookupDto>();

        public override int? DepartmentId
        {
            get
            {
                return _departmentId;
            }
            set
            {
                // Raising only on a real change means setting a value it already holds does not
                // re-run the clearing in PropertyChangedHandler.
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged(nameof(DepartmentId));
                }
            }
        }

        public int? OfficerId
        {
            get
            {
                return _officerId;
            }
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
            get
            {
                return _farmId;
            }
            set
            {
                if (_farmId != value)
                {
                    _farmId = value;
                    OnPropertyChanged(nameof(FarmId));
                }
            }
        }

        /// <summary>
        /// Plain auto-property, so assigning it raises no change event and does not reach the
        /// FarmClassId case of the handler.
        /// </summary>
        public int? FarmClassId { get; set; }

        public bool AccountSpecified
        {
            get
            {
                // An AccountId of 0 or less means no account is chosen, and GenerateReport then
                // sends null.
                return AccountId > 0;
            }
        }

        /// <summary>
        /// Farm class can be picked only while no farm is chosen.
        /// </summary>
        public bool FarmClassEnabled => !FarmId.HasValue;

        public override bool CanRun
        {
            get
            {
                return true;
            }
        }

        public override ReportSelectionCriteriaType Type
        {
            get
            {
                // Falls back to the enum default when the dashboard has no selection.
                return _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();
            }
        }

        public override string Name
        {
            get
            {
                return "Investment Return Analysis";
            }
        }

        public async Task InitializeAsync()
        {
            _parent.SetHeight("550px");
            IsLoading = true;
            _currentUser = await _usersService.GetCurrentUser();
            var lookups = await _lookupService.GetLookupsAsync();
            var banks = await _orgService.GetBanksAsync();
            // A null bank list becomes an empty sequence, so the department list always has
            // something to bind to.
            Departments = banks ?? Enumerable.Empty<BankDto>();
            // Moving from the initial null to a non-null department raises DepartmentId, and its
            // handler clears the dependent filters and reloads officers.
            DepartmentId = _currentUser.DepartmentId;
            // Also called directly, because no change event fires when the user's department is
            // null and so equals the initial value.
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            FarmClasses.Clear();
            FarmClasses.AddRange(lookups.FarmClasses);
            // Reset runs last so the EditContext is built over the fully loaded state.
            Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            // Example: AccountId 0 gives null in the request, while AccountId 42 is passed
            // through.
            InvestmentReturnAnalysisReport invReport = new()
            {
                OfficerId = OfficerId,
                AccountId = AccountSpecified ? AccountId : null,
                FarmId = FarmId,
                FarmClassId = FarmClassId,
                DepartmentId = DepartmentId,
                Options = new ReportsOptions(format)
            };
            return await _reportService.GetInvestmentReturnAnalysisReport(invReport);
        }

        /// <summary>
        /// Clears filters from the changed level downward: department, officer, account, then farm
        /// or farm class. Clearing OfficerId in the department case re-enters this handler for the
        /// officer case. Being async void, the officer reload is not awaited by whoever set
        /// DepartmentId.
        /// </summary>
        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    OfficerId = null;
                    AccountId = 0;
                    FarmId = null;
                    FarmClassId = null;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case nameof(OfficerId):
                    AccountId = 0;
                    FarmId = null;
                    FarmClassId = null;
                    break;
                case nameof(AccountId):
                    FarmId = null;
                    FarmClassId = null;
                    break;
                case nameof(FarmId):
                    // Farm and farm class are mutually exclusive, so picking a farm drops any
                    // chosen class.
                    if (FarmClassId != null) FarmClassId = null;
                    break;
                case nameof(FarmClassId):
                    if (FarmId != null) FarmId = null;
                    break;
            }
        }

        private void Reset()
        {
            AccountId = 0;
            // After InitializeAsync has already set the same department, this raises no event and
            // does not reload officers again.
            DepartmentId = _currentUser.DepartmentId;
            FarmId = null;
            FarmClassId = null;
            // A fresh EditContext over this model starts the form with no recorded edits or
            // validation messages.
            EditContext = new(this);
        }
    }
}
