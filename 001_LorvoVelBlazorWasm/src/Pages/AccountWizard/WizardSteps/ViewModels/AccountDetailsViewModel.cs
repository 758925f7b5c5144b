/*
 * View model for the account-details step of the account wizard. The constructor seeds defaults
 * from the current user and the first or last entries of the lookup lists. LoadAsync overwrites
 * them with a stored account, and SaveAsync validates through the EditContext before it creates or
 * updates the account through AccountService, using an AutoMapper mapping of this object. Two
 * setters carry side effects: setting DepartmentId refilters Securities, and setting StatusId to 2
 * waits for a yes in CloseAccountConfirmationDialog. The page must assign that dialog,
 * StateHasChanged and EditContext for these paths to work.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using LorvoVel.BlazorWasm.Factories;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels
{
    public class AccountDetailsViewModel: IAccountWizardStepViewModel
    {
        private readonly AccountService _accountService;
        private readonly UserOutDto _currentUser;
        private readonly bool _isEditModeUrl;
        private readonly IMapper _mapper;

        /// <summary>
        /// Cached result of the last EditContext validation; null until ValidateAsync has validated
        /// at least once.
        /// </summary>
        private bool? _isValid;
        /// <summary>
        /// Null until SaveAsync creates an account or LoadAsync receives an id; once set, SaveAsync
        /// updates instead of creating.
        /// </summary>
        private int? _accountId;
        private EditContext _editContext;
        private IEnumerable<SecurityOutDto> _allSecurities;
        private readonly DateTime _currentProcessingDate;
        /// <summary>
        /// User that becomes the account officer once closing the account is confirmed.
        /// </summary>
        private UserOutDto _closedAccount;
        private int? _statusId;
        private int? _departmentId;
        /// <summary>
        /// Money market increment used for a new account and whenever a loaded account has none.
        /// </summary>
        private readonly decimal _mmIncrementDefaultValue = 0.01m;

        /// <summary>
        /// Dialog that OnStatusIdChanging shows before the status becomes 2, so it must be assigned
        /// before StatusId is set to that value.
        /// </summary>
        public ConfirmationDialog CloseAccountConfirmationDialog { get; set; }

        public AccountDetailsViewModel(
            IMapper mapper,
            IEnumerable<BankDto> banks,
            IEnumerable<UserOutDto> users,
            IEnumerable<LookupWithEnableDto> accountTypes,
            IEnumerable<LookupDto> months,
            IEnumerable<LookupWithEnableDto> openReasons,
            IEnumerable<LookupWithEnableDto> closeReasons,
            IEnumerable<LookupDto> statuses,
            IEnumerable<LookupWithEnableDto> investmentPowerTypes,
            IEnumerable<LookupDto> investmentStatementTypes,
            IEnumerable<SecurityOutDto> securities,
            AccountService accountService,
            UserOutDto currentUser,
            UserOutDto closedAccount,
            bool isEditModeUrl,
            DateTime currentProcessingDate)
        {
            Banks = banks;
            AccountOfficers = users;
            AccountTypes = accountTypes;
            Months = months;
            OpenReasons = openReasons;
            CloseReasons = closeReasons;
            Statuses = statuses;
            InvestmentPowerTypes = investmentPowerTypes;
            InvestmentStatementTypes = investmentStatementTypes;
            _accountService = accountService;
            _currentUser = currentUser;
            _closedAccount = closedAccount;
            _isEditModeUrl = isEditModeUrl;
            _currentProcessingDate = currentProcessingDate;

            _mapper = mapper;
            // Must be assigned before DepartmentId, because that setter filters these securities
            // into Securities straight away.
            _allSecurities = securities;
            DepartmentId = _currentUser.Department.Id;
            // Only a user whose group is named "Manager" becomes the default officer; otherwise
            // the officer stays null.
            AccountOfficerId = _currentUser.UserGroup.Name == "Manager" ? _currentUser.Id : default;
            AccountTypeId = accountTypes.FirstOrDefault()?.Id;
            // The last month in the list is the default tax year end, while the other lookups
            // default to their first entry.
            TaxYearEndMonth = months.LastOrDefault()?.Id;
            AccountOpenReasonId = openReasons.FirstOrDefault()?.Id;
            // This assignment goes through the StatusId setter, so it passes through
            // OnStatusIdChanging like any other change.
            StatusId = statuses.FirstOrDefault()?.Id;
            MoneyMarketLimit = decimal.Zero;
            MoneyMarketIncrement = _mmIncrementDefaultValue;
            OpenDateDate = _currentProcessingDate;
            MoneyMarketSecurityId = 0;
            IsFeeAutomatic = true;
        }

        public EditContext EditContext
        {
            get => _editContext;
            // Subscribing here ties fee validation to the IsFeeAutomatic checkbox; the handler
            // runs for every field change in the form.
            set
            {
                _editContext = value;
                if (_editContext != null)
                    _editContext.OnFieldChanged += _editContext_OnFieldChanged;
            }
        }

 
        /// <summary>
        /// Callback the page supplies so the dialog's confirm action can trigger a re-render.
        /// </summary>
        public Action StateHasChanged { get; set; }

        public int? AccountId => _accountId;

        /// <summary>
        /// Validates again only when the form has been modified or has never been validated, and
        /// otherwise returns the cached result; for example, two calls with no edits in between
        /// validate once.
        /// </summary>
        public Task<bool> ValidateAsync()
        {
            if (EditContext != null)
            {
                if (EditContext.IsModified() || !_isValid.HasValue)
                {
                    _isValid = EditContext.Validate();
                }
            }

            return Task.FromResult(_isValid.Value);
        }

        public bool IsEdit => _isEditModeUrl;
        /// <summary>
        /// Every assignment, including those in the constructor and LoadAsync, rebuilds Securities
        /// for the new department.
        /// </summary>
        public int? DepartmentId { get => _departmentId; set
            {
                _departmentId = value;
                OnDepartmentIdChanged(value);
            }
        }
        public string AccountName { get; set; }
        public string ShortName { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public string Name4 { get; set; }
        public int? AccountOfficerId { get; set; }
        public int? AccountTypeId { get; set; }
        public string TrustOfficer { get; set; }
        public int? TaxYearEndMonth { get; set; }
        public DateTime? OpenDateDate { get; set; }
        /// <summary>
        /// Computed from the matching DateTime input on every read rather than stored.
        /// </summary>
        public DateTimeOffset? OpenDate => OpenDateDate.ToDateTimeOffset();
        public DateTime? ClosedDateDate { get; set; }
        public DateTimeOffset? ClosedDate => ClosedDateDate.ToDateTimeOffset();
        public DateTime? ManagementAgreementDateDate { get; set; }
        public DateTimeOffset? ManagementAgreementDate => ManagementAgreementDateDate.ToDateTimeOffset();
        public int? AccountOpenReasonId { get; set; }
        public int? CloseReasonId { get; set; }


        /// <summary>
        /// Status 2 means closed here and in OnStatusIdChanging.
        /// </summary>
        public bool IsClosed => StatusId == 2;
        /// <summary>
        /// The setter never writes _statusId itself; OnStatusIdChanging decides whether and when
        /// the value is stored.
        /// </summary>
        public int? StatusId { get => _statusId; set
            {
                OnStatusIdChanging(value);

            }
        }

        public bool IsInsuranceAuthorized { get; set; }
        public bool IsDiscMarketAuthorized { get; set; }

        public bool IsSeparateCash { get; set; }
        public bool IsTwoSignsRequired { get; set; }

        public bool IsMaterialParticipation { get; set; }
        public bool IsEnhancedGrainMarket { get; set; }

        public int? MoneyMarketSecurityId { get; set; }
        public decimal MoneyMarketLimit { get; set; }
        public decimal MoneyMarketIncrement { get; set; }

        public int? InvestmentPowerTypeId { get; set; }
        public decimal? CapitalExpenditureLimit { get; set; }
        public decimal? RepairExpenditureLimit { get; set; }

        public decimal? MinimumFee { get; set; }
        public decimal? MaximumFee { get; set; }
        public decimal? QuarterlyFee { get; set; }
        public decimal? EstimatedAnnualFee { get; set; }
        public bool IsFeeAutomatic { get; set; }

        public string Notes { get; set; }

        public int? InventoryStatementId { get; set; }
        public IEnumerable<BankDto> Banks { get; }
        public IEnumerable<LookupWithEnableDto> AccountTypes { get; }
        public IEnumerable<LookupDto> Months { get; }
        public IEnumerable<LookupWithEnableDto> OpenReasons { get; }

        public IEnumerable<LookupWithEnableDto> CloseReasons { get; }
        public IEnumerable<LookupDto> Statuses { get; }
        public IEnumerable<LookupWithEnableDto> InvestmentPowerTypes { get; }
        public IEnumerable<LookupDto> InvestmentStatementTypes { get; }
        public IEnumerable<UserOutDto> AccountOfficers { get; }

        public IEnumerable<SecurityOutDto> Securities { get; private set; }

        /// <summary>
        /// Returns false when validation fails or creation returns null. A first successful create
        /// stores the new id, so every later call maps this object to AccountInDto and updates that
        /// same account.
        /// </summary>
        public async Task<bool> SaveAsync()
        {
            if (await ValidateAsync())
            {
                if (!_accountId.HasValue)
                {
                    var createModel = _mapper.Map<AccountCreateDto>(this);
                    var createdAccount = await _accountService.CreateAsync(createModel);
                    if(createdAccount != null)
                    {
                        _accountId = createdAccount.Id;
                        return true;
                    }
                    return false;
                }
                else if(_accountId.HasValue)
                {
                    var updateModel = _mapper.Map<AccountInDto>(this);
                    return await _accountService.UpdateAsync(_accountId.Value, updateModel);
                }
                return true;

            }
            return false;
        }

        /// <summary>
        /// Does nothing when the id equals the one already held. A null argument reloads the
        /// current account, so LoadAsync(null) with _accountId 5 fetches account 5 again, and
        /// LoadAsync(5) then returns immediately.
        /// </summary>
        public async Task LoadAsync(int? accountId = default)
        {
            if(accountId == _accountId) return;

            if (accountId is not null)
            {
                _accountId = accountId;
            }

            var account = await _accountService.GetAsync(_accountId.Value);

            // Goes through the setter, so Securities is filtered for the loaded department.
            DepartmentId = account.DepartmentId;
            AccountName = account.AccountName;
            ShortName = account.ShortName;
            Name2 = account.Name2;
            Name3 = account.Name3;
            Name4 = account.Name4;
            AccountOfficerId = account.AccountOfficerId;
            AccountTypeId = account.AccountTypeId;
            TrustOfficer = account.TrustOfficer;
            TaxYearEndMonth = account.TaxYearEndMonth;
            OpenDateDate = account.OpenDate.ToLocalDateTime();
            ClosedDateDate = account.ClosedDate.ToLocalDateTime();
            ManagementAgreementDateDate = account.ManagementAgreementDate.ToLocalDateTime();
            AccountOpenReasonId = account.AccountOpenReasonId;
            CloseReasonId = account.CloseReasonId;
            // Writing the field directly keeps a stored closed status from opening the
            // confirmation dialog or resetting officer, closed date and reason.
            _statusId = account.StatusId; //do not invoke setter
            IsDiscMarketAuthorized = account.IsDiscMarketAuthorized;
            IsInsuranceAuthorized = account.IsInsuranceAuthorized;
            IsSeparateCash = account.IsSeparateCash;
            IsTwoSignsRequired = account.IsTwoSignsRequired;
            IsMaterialParticipation = account.IsMaterialParticipation;
            IsEnhancedGrainMarket = account.IsEnhancedGrainMarket;
            MoneyMarketSecurityId = account.MoneyMarketSecurityId;
            MoneyMarketLimit = account.MoneyMarketLimit;
            // A stored account with no increment falls back to 0.01.
            MoneyMarketIncrement = account.MoneyMarketIncrement ?? _mmIncrementDefaultValue;
            InvestmentPowerTypeId = account.InvestmentPowerTypeId;
            CapitalExpenditureLimit = account.CapitalExpenditureLimit;
            RepairExpenditureLimit = account.RepairExpenditureLimit;
            MinimumFee = account.MinimumFee;
            MaximumFee = account.MaximumFee;
            QuarterlyFee = account.QuarterlyFee;
            EstimatedAnnualFee = account.EstimatedAnnualFee;
            IsFeeAutomatic = account.IsFeeAutomatic;
            Notes = account.Notes;
            InventoryStatementId = account.InventoryStatementId;

            // After loading, any lookup value still null falls back to the same defaults the
            // constructor uses.
            DepartmentId ??= _currentUser.Department.Id;
            AccountOfficerId ??= _currentUser.UserGroup.Name == "Manager" ? _currentUser.Id : default;
            AccountTypeId ??= AccountTypes.FirstOrDefault()?.Id;
            TaxYearEndMonth ??= TaxYearEndMonth ?? Months.LastOrDefault()?.Id;
            AccountOpenReasonId ??= OpenReasons.FirstOrDefault()?.Id;
            // Runs the StatusId setter only when the loaded status is null.
            StatusId ??= Statuses.FirstOrDefault()?.Id;
        }

        /// <summary>
        /// When automatic fees are switched on and a minimum or maximum fee is empty, that fee is
        /// reported as changed, so any field-level validation attached to the EditContext runs
        /// again for it.
        /// </summary>
        private void _editContext_OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            if (e.FieldIdentifier.FieldName == "IsFeeAutomatic")
            {
                if (IsFeeAutomatic && MinimumFee is null)
                {
                    _editContext.NotifyFieldChanged(_editContext.Field("MinimumFee"));
                }
                if (IsFeeAutomatic && MaximumFee is null)
                {
                    _editContext.NotifyFieldChanged(_editContext.Field("MaximumFee"));
                }
            }
        }

        /// <summary>
        /// Choosing status 2 changes nothing until the user answers yes. Then the status is stored,
        /// the officer becomes the closed-account user, and the page is asked to re-render;
        /// answering no leaves the previous status in place. Any other status is stored at once.
        /// </summary>
        private void OnStatusIdChanging(int? newStatusId)
        {
            if (newStatusId == 2)
            {
                CloseAccountConfirmationDialog.Show("Close Account?", "Are you sure you want to Close this Account and all Related Farms?", () =>
                {
                    _statusId = newStatusId; //do not invoke setter
                    AccountOfficerId = _closedAccount.Id;
                    StateHasChanged?.Invoke();
                    return Task.CompletedTask;
                }, "Yes", "No");
            }
            else
            {
                // Leaving the closed status clears the officer, closed date and close reason that
                // closing had filled in.
                if (_statusId == 2)
                {
                    AccountOfficerId = default;
                    ClosedDateDate = default;
                    CloseReasonId = default;
                }

                _statusId = newStatusId; //do not invoke setter
            }
        }

        private void OnDepartmentIdChanged(int? value)
        {
            // Keeps securities of the chosen department plus those with no department, so
            // department 3 yields securities with DepartmentId 3 or null; with no source list the
            // result is an empty list.
            Securities = _allSecurities?.Where(i => i.DepartmentId == value
                                                    || i.DepartmentId == null)
                                                    .ToList() ?? new List<SecurityOutDto>();
        }
    }
}
