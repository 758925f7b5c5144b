/*
 * Backs the selection form for the officer inventory report, holding department, officer,
 * security, account and farm filters and producing the report request from them. InitializeAsync
 * runs the base initialization, loads officers for the department and then calls Reset, so it must
 * complete before the form is used. Tracked setters raise a change only when the value differs.
 * PropertyChangedHandler clears the filters below the changed one, in the order department,
 * officer, security, account, farm. GenerateReport packs the filters with the current processing
 * date into an OfficerInventoryReport for the report service.
 */
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using System.ComponentModel;
using BlazorDownloadFile;
using static LorvoVel.BlazorWasm.Shared.OfficerListHelper;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class OfficerInventorytSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;
        private int? _farmId;
        /// <summary>
        /// Backing fields for the tracked filters; each setter below raises a change event only
        /// when the value differs, which is what PropertyChangedHandler reacts to.
        /// </summary>
        private int? _securityId;

        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        public OfficerInventorytSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            AccountService accountService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _reportService = reportService;
            Departments = new List<LorvoVel.Shared.Dtos.BankDto>();
            // Subscribing to its own change events drives the dependent-filter clearing in
            // PropertyChangedHandler.
            PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
        }

        public override int? DepartmentId
        {
            get
            {
                return _departmentId;
            }
            set
            {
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

        public int? SecurityId
        {
            get
            {
                return _securityId;
            }
            set
            {
                if (_securityId != value)
                {
                    _securityId = value;
                    OnPropertyChanged(nameof(SecurityId));
                }
            }
        }

        /// <summary>
        /// Plain settable property; assigning it raises no change event.
        /// </summary>
        public IEnumerable<SecurityOutDto>? Securities { get; set; }

        public bool AccountSpecified
        {
            get
            {
                // AccountId 0 stands for no account and is sent as null by GenerateReport.
                return AccountId > 0;
            }
        }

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
                return "Officer Inventory";
            }
        }

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await base.InitializeAsync(null);
            // Reads _currentUser and DepartmentId after the base initialization, so the officer
            // list matches the department the form starts with.
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            IsLoading = false;
            // Reset leaves DepartmentId and OfficerId unchanged and clears only security, account
            // and farm before rebuilding the EditContext.
            Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            // A null DepartmentId is sent as 0, and the account only when one is chosen. Example:
            // DepartmentId null and AccountId 0 give a condition with department 0 and account
            // null.
            OfficerInventoryReportCondition condition = new(DepartmentId!.GetValueOrDefault(),
                OfficerId, SecurityId, AccountSpecified ? AccountId : null, FarmId);
            // The processing date travels with the MM/dd/yyyy format string, separate from the
            // output format in Options.
            return await _reportService.GetOfficerInventoryReport(new OfficerInventoryReport(
                condition, CurrentProcessingDate, "MM/dd/yyyy")
            { Options = new ReportsOptions(format) });
        }

        /// <summary>
        /// Each case clears the filters that depend on the changed one. Clearing OfficerId inside
        /// the department case re-enters this handler for the officer case. Being async void, its
        /// officer reload is not awaited by whoever set the property.
        /// </summary>
        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    AccountId = 0;
                    OfficerId = null;
                    SecurityId = null;
                    FarmId = null;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case nameof(AccountId):
                    // A new account invalidates only the farm; officer and security stay.
                    FarmId = null;
                    break;
                case nameof(OfficerId):
                    SecurityId = null;
                    AccountId = 0;
                    FarmId = null;
                    break;
                case nameof(SecurityId):
                    // Changing the security clears account and farm but keeps the officer.
                    AccountId = 0;
                    FarmId = null;
                    break;
            }
        }

        private void Reset()
        {
            SecurityId = null;
            AccountId = 0;
            FarmId = null;
            // A fresh EditContext over this model starts the form with no recorded edits or
            // validation messages.
            EditContext = new(this);
        }
    }
}
