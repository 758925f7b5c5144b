/*
 * Holds the choices for the maintenance audit-log report: department, officer, account, farm, the
 * user who made the change, a date range, and maintenance types and actions. InitializeAsync runs
 * base initialization, loads the officer and user lists for the current department, appends a
 * "General System Maintenance" department with id -1, and then calls Reset. Setting a property
 * raises PropertyChanged, and the class's own handler uses it to clear dependent choices and
 * reload lists. GenerateReport turns the choices into an AuditLogCondition, and GetFileNameParts
 * supplies the pieces of the download name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using BlazorDownloadFile;
using FluentValidation;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class AuditLogReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;

        #region Fields

        private int? _departmentId;
        private int? _officerId;
        private DateTime _startDate;
        private DateTime _endDate;
        private int? _userWhoMadeChange;
        private int? _farmId;

        /// <summary>
        /// Each list is replaced as a whole through its setter and joined with commas when the
        /// report is generated.
        /// </summary>
        private List<string> _selectedMaintenanceTypes = new List<string>();
        private List<string> _selectedMaintenanceActions = new List<string>();

        #endregion

        #region Collections

        public ObservableCollection<UserOutDto> Users { get; } = new ObservableCollection<UserOutDto>();
        public ObservableCollection<AccountOutDto> Accounts { get; } = new ObservableCollection<AccountOutDto>();
        public ObservableCollection<FarmOutDto> Farms { get; } = new ObservableCollection<FarmOutDto>();

        /// <summary>
        /// A fixed set of type names; the ones the user selects are sent as a single
        /// comma-separated string.
        /// </summary>
        public List<string> MaintenanceTypes { get; } = new List<string>
        {
            "Account",
            "AccountType",
            "ArrangementCode",
            "Asset",
            "Budget",
            "BudgetFactor",
            "CloseReason",
            "Commitment",
            "Department",
            "DivisionBankBalance",
            "Farm",
            "FarmClass",
            "FarmFeature",
            "FarmOperator",
            "GLAccount",
            "GLBalance",
            "Holiday",
            "InterestedParty",
            "InterestedPartyType",
            "InterestRate",
            "Invest",
            "InvestmentPower",
            "LandValueUpdate",
            "ManagementCapacity",
            "MoneyMarket",
            "MoneyMarketInterest",
            "OFACAccountInfo",
            "OpenReason",
            "Owner",
            "OwnerType",
            "Party",
            "PostingCode",
            "Project",
            "Security",
            "SecurityType",
            "TaxableAcreage",
            "TaxBill",
            "Tickler",
            "Transaction",
            "User",
            "UserGroup",
            "VendorType",
            "YieldProjection",
        };

        public List<string> MaintenanceActions { get; } = new List<string>
        {
            "Added",
            "Updated",
            "Deleted",
            "OFAC Query",
        };

        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        #endregion

        /// <summary>
        /// This pseudo-department is appended to Departments during initialization. When
        /// DepartmentId is -1, the officer, account and farm dropdowns are disabled, and
        /// AccountDepartmentId treats it as having no department.
        /// </summary>
        private const int GeneralMaintenanceId = -1;
        private const string GeneralMaintenanceName = "General System Maintenance";

        public AuditLogReportSelectionCriteriaViewModel(
            ReportingDashboardViewModel       parent,
            IErrorHandlerAccessor             errorHandlerAccessor,
            OrgService                        orgService,
            UsersService                      usersService,
            IReportService                    reportService,
            IBlazorDownloadFileService        blazorDownloadFileService,
            ProcessingDateService             processingDateService,
            ILoaderAccessor                   loaderAccessor,
            AccountService                    accountService) 
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _reportService = reportService;

            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// Loads all users when the department is null, -1 or 0, and otherwise loads the
        /// department's users. It keeps only users whose UserGroup.Id is 1 to 4 and replaces the
        /// contents of Users with them.
        /// </summary>
        public async Task UpdateUsersWhoMakeChangesList(UserOutDto currentUser, int? departmentId, UsersService usersService)
        {
            var allowedRoutineUsers = departmentId == null || departmentId == -1 || departmentId == 0
                    ? await usersService.GetUsersAsync(null, true) 
                    : await usersService.GetUsersAsync(departmentId.Value, null, true);

            // A reply for a department no longer chosen is dropped, as the officer list does.
            if (departmentId != DepartmentId)
                return;

            var securityEnabledUsers = allowedRoutineUsers.Where(x => x.UserGroup.Id is 1 or 2 or 3 or 4);

            this.Users.Clear();
            this.Users.AddRange(securityEnabledUsers);

            // The current user is preselected only if they are in the filtered list and the
            // department is either null or their own. For example, with department 0 all users
            // load, but the preselection happens only when the current user's DepartmentId is also
            // 0.
            if (securityEnabledUsers.Where(u => u.Id == currentUser.Id).Any() &&
                (departmentId == currentUser.DepartmentId || departmentId == null))
            {
                UserWhoMadeChange = currentUser.Id;
            }
        }

        public bool IsOfficerDropdownEnabled => DepartmentId != -1;

        public bool IsAccountDropdownEnabled => DepartmentId != -1;

        public bool IsFarmDropdownEnabled => DepartmentId != -1;

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (_departmentId == value) return;

                _departmentId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// For example, 7 gives 7, while -1 or null both give null.
        /// </summary>
        public int? AccountDepartmentId => DepartmentId != default(int?) && DepartmentId != -1 ? DepartmentId.Value : default(int?);

        public int? UserWhoMadeChange
        {
            get => _userWhoMadeChange;
            set
            {
                if (_userWhoMadeChange == value) return;

                _userWhoMadeChange = value;
                OnPropertyChanged();
            }
        }

        public int? FarmId
        {
            get => _farmId;
            set
            {
                if (_farmId == value) return;

                _farmId = value;
                OnPropertyChanged();
            }
        }

        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (_officerId == value) return;
                _officerId = value;
                OnPropertyChanged();
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    OnPropertyChanged();
                }
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate != value)
                {
                    _endDate = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// There is no equality guard, so assigning even the same list raises the event, while
        /// adding to or removing from the list in place raises nothing.
        /// </summary>
        public List<string> SelectedMaintenanceTypes
        {
            get => _selectedMaintenanceTypes;
            set
            {
                _selectedMaintenanceTypes = value;
                OnPropertyChanged();
            }
        }

        public List<string> SelectedMaintenanceActions
        {
            get => _selectedMaintenanceActions;
            set
            {
                _selectedMaintenanceActions = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// For example, equal start and end dates allow a run, and an end date before the start
        /// date blocks it.
        /// </summary>
        public override bool CanRun => this.EndDate >= this.StartDate;

        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();
        public override string Name => "Maintenance";

        public async Task InitializeAsync()
        {
            // IsLoading stays true while the base data, officers and users load.
            this.IsLoading = true;
            await base.InitializeAsync();

            await OfficerListHelper.UpdateOfficersList<AuditLogReportSelectionCriteriaViewModel>(this, _currentUser, DepartmentId, _usersService);
            await UpdateUsersWhoMakeChangesList(_currentUser, DepartmentId, _usersService);

            // Concat builds a new sequence with the enabled sentinel entry added last.
            this.Departments = Departments.Concat(
                new BankDto[]
                {
                    new BankDto() { Id = GeneralMaintenanceId, Name = GeneralMaintenanceName, Enabled = true }
                }
            );

            this.IsLoading = false;
            // Reset runs after loading ends, so it sets the default date range and the empty picks
            // over the loaded data.
            this.Reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Cancel()
        {
            _parent.Cancel();
        }

        public void OnSelectedItemsChangedAction(IEnumerable<LorvoVel.Shared.Dtos.CommitmentDtos.CommitmentOutDto> a)
        {
            // The argument is ignored; the method only re-raises CanRun.
            OnPropertyChanged(nameof(this.CanRun));
        }

        #region IReportDefinition Implementation

        [NotifyPropertyChangedInvocator]
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // This moves the end to the last tick of its day. If EndDate is a midnight value, the
            // range then runs to 23:59:59.9999999 of that day, so changes made on the end date are
            // included.
            var endDate = this.EndDate.AddDays(1).AddTicks(-1);

            // For example, ["Farm","Asset"] becomes "Farm,Asset", and an empty selection becomes
            // an empty string.
            var maintenanceTypes = string.Join(",", this.SelectedMaintenanceTypes);
            var maintenanceActions = string.Join(",", this.SelectedMaintenanceActions);

            var condition = new AuditLogCondition(this.DepartmentId, this.UserWhoMadeChange, this.OfficerId, this.AccountId, this.FarmId, this.StartDate, endDate, maintenanceTypes, maintenanceActions);

            var reportData = await _reportService.GetAuditLogReport(
                new AuditLogReport(condition, this.CurrentProcessingDate, "MM/dd/yyyy")
                {
                    Options = new ReportsOptions(format)
                }
            );

            return reportData;
        }

        protected override Task<string> GetDownloadedFileNameAsync()
        {
            // The name parts are joined with "." by the Concatenate extension.
            return Task.FromResult(this.GetFileNameParts().Concatenate(".", true));
        }

        #endregion // IReportDefinition

        #region Property Changes

        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Changing the department clears the officer and the user, starts reloading both
                // lists, and then clears the account and the farm. Clearing OfficerId also reaches
                // its own case below, and the setter guards stop the repeated resets from
                // cascading further. The user reload may then preselect the current user again.
                case nameof(DepartmentId):
                    this.OfficerId = default(int?);
                    this.UserWhoMadeChange = default(int?);
                    var officersReload = OfficerListHelper.UpdateOfficersList<AuditLogReportSelectionCriteriaViewModel>(this, _currentUser, DepartmentId, _usersService);
                    var usersReload = UpdateUsersWhoMakeChangesList(_currentUser, DepartmentId, _usersService);
                    this.AccountId = default(int);
                    this.FarmId = default(int?);
                    await Task.WhenAll(officersReload, usersReload);
                    break;
                // A new officer invalidates the chosen account and farm.
                case nameof(OfficerId):
                    this.AccountId = default(int);
                    this.FarmId = default(int?);
                    break;
                // A new account invalidates the chosen farm.
                case nameof(AccountId):
                    this.FarmId = default(int?);
                    break;
            }
        }

        #endregion Property Changes

        private void Reset()
        {
            // The default range runs from the day before the processing date to the processing
            // date, so CanRun starts out true.
            this.StartDate = this.CurrentProcessingDate.AddDays(-1);
            this.EndDate = this.CurrentProcessingDate;

            this.AccountId = default;
            this.FarmId = default;

            // A new EditContext over this instance discards any earlier validation state.
            this.EditContext = new EditContext(this);
        }

        /// <summary>
        /// Parts are yielded lazily in this order: the report name, the two short dates (in the
        /// current culture), then the tags for department, user and officer built from their ids.
        /// </summary>
        private IEnumerable<string> GetFileNameParts()
        {
            yield return this.Name;
            yield return this.StartDate.ToShortDateString();
            yield return this.EndDate.ToShortDateString();
            yield return this.DepartmentId.ReturnN(id => $"Dept-{id}", null);
            yield return this.UserWhoMadeChange.ReturnN(id => $"Usr-{id}", null);
            yield return this.OfficerId.ReturnN(id => $"Ofc-{id}", null);
        }
    }
}
