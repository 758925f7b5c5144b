/*
 * Holds the state and rules of a form for adding or editing a debit/credit transaction.
 * InitializeAsync loads posting types, debit/credit posting codes and departments, then applies
 * defaults; UpdateFrom fills the same fields from an existing transaction for editing. Several
 * setters have side effects: a department change clears account and farm, a vendor change starts a
 * tooltip lookup, and GL account number changes recompute the sub-type, money market flags and
 * AutoCheck. Saving runs through BeforeSave, then validation, then up to two confirmation dialogs,
 * then the base class's save routines, which end in SaveAsync. InitializeAsync must run before
 * SetDefaults, because SetDefaults reads the current user's department.
 */
using AutoMapper;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Utilities;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Transactions;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;

public class DebitCreditTransactionAddViewModel : TransactionAddViewModelBase
{
    
    #region Private fields

    /// <summary>
    /// Reset scrolls to the element with this id, which is the name of the AccountId property.
    /// </summary>
    private const string _scrollToElement = nameof(AccountId);

    private readonly OrgService _orgService;
    private readonly GLAccountService _glAccountService;
    private readonly AccountService _accountService;
    private readonly FarmService _farmService;
    private readonly NamedPartyService _namedPartyService;
    private readonly LookupService _lookupService;
    private readonly PartyCreateOrEditViewModelFactory _partyCreateOrEditViewModelFactory;
    private readonly IMapper _mapper;

    /// <summary>
    /// Backing field for IsAddPartyVisible, whose setter redraws only when the value actually
    /// changes.
    /// </summary>
    private bool _isAddPartyVisible;

    private int? _vendorId;
    private int? _checkNumber;
    private UserOutDto _currentUser;
    private int? _debitGLAccountNumber;
    private int? _creditGLAccountNumber;
    private int? _farmId;
    
    /// <summary>
    /// Backing store for DepartmentId. Writing here skips the reset of account and farm that the
    /// public DepartmentId setter performs.
    /// </summary>
    private int? _departmentId { get; set; }
    
    #endregion

    #region Public Properties
    
    /// <summary>
    /// Refresh and OnAccountChangedAsync format this with "N2" in en-US, so 1234.5 becomes
    /// "1,234.50" whatever the browser culture is.
    /// </summary>
    public string AccountBalance { get; set; } = "0.00";
    public bool AutoCheck { get; set; } = true;
    public bool BulkPost { get; set; } = true;
    /// <summary>
    /// Tooltip used when no vendor is selected, when the vendor's address is empty, or when the
    /// lookup fails.
    /// </summary>
    private string _emptyVendorToolTip = "Vendor";
    #endregion

    #region Constructors

    public DebitCreditTransactionAddViewModel(TransactionsService postTransactionService,
        OrgService orgService,
        GLAccountService glAccountService,
        FarmService farmService,
        NamedPartyService namedPartyService,
        LookupService lookupService,
        PartyCreateOrEditViewModelFactory partyCreateOrEditViewModelFactory,
        IMapper mapper,
        TransactionsMediator transactionsMediator,
        IPostTransactionAddViewModel postTransactionAddViewModel, JSHelper JSHelper,
        AccountService accountService, ILoaderAccessor loaderAccessor) :
        base(postTransactionAddViewModel,postTransactionService, transactionsMediator, JSHelper, loaderAccessor)
    {
        _orgService = orgService;
        _glAccountService = glAccountService;
        _farmService = farmService;
        _namedPartyService = namedPartyService;
        _lookupService = lookupService;
        _partyCreateOrEditViewModelFactory = partyCreateOrEditViewModelFactory;
        _mapper = mapper;
        _accountService = accountService;
        
        // Starts as an empty list so that InitializeAsync can keep it when GetBanksAsync returns
        // null.
        Departments = new List<BankDto>();
    }
    
    #endregion

    #region Transaction form Dialogs

    public override int OperationTypeId => 1; // default
    
    public ConfirmationDialog? PostingToExpenseOrIncomeConfirmationDialog { get; set; }
    public ConfirmationDialog PostingZeroAmountConfirmingDialog { get; set; }
    public IEnumerable<LookupDto> OperationTypes { get; set; }
    public int? TransactionSubTypeId { get; set; }
    /// <summary>
    /// Every write, including those from SetDefaults and UpdateFrom, resets AccountId to 0 and
    /// FarmId to null through OnDepartmentChanged. Callers must therefore set the department before
    /// the account and the farm.
    /// </summary>
    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            _departmentId = value;
            OnDepartmentChanged();
        }
    }

    public IEnumerable<BankDto> Departments { get; set; }
    public bool ManualCheck { get; set; }


    public string VendorToolTip { get; set; }
    public int? SecurityId { get; set; }
    public decimal? Units { get; set; }
    public string InvoiceNumber { get; set; }
    public bool SuppressFee { get; set; }
    public PartyCreateOrEditViewModel Party { get; set; }
    

    public bool IsDebitGLAccountForMoneyMarketInterest { get; set; }
    public bool IsCreditGLAccountForMoneyMarketInterest { get; set; }
    public int? DebitGLAccountTypeId { get; set; }
    public int? CreditGLAccountTypeId { get; set; }
    /// <summary>
    /// The setter is private, so this value changes only through GlDebitAccountItemChanged,
    /// SetDefaults and UpdateFrom. Each write reruns OnGlAccountChanged.
    /// </summary>
    public int? DebitGLAccountNumber
    {
        get => _debitGLAccountNumber;
        private set
        {
            _debitGLAccountNumber = value;
            OnGlAccountChanged();
        }
    }
    
    public int? CreditGLAccountNumber
    {
        get => _creditGLAccountNumber;
        private set
        {
            _creditGLAccountNumber = value;
            OnGlAccountChanged();
        }
    }
    
    /// <summary>
    /// Each write reruns UpdateAutoCheck, so entering a nonzero check number turns AutoCheck off.
    /// </summary>
    public int? CheckNumber
    {
        get => _checkNumber;
        set
        {
            _checkNumber = value;
            UpdateAutoCheck();
        }
    }
    
    public int? DebitGLAccountId { get; set; }
    public int? CreditGLAccountId { get; set; }
    /// <summary>
    /// The setter recomputes AutoCheck and then starts CreateVendorToolTip without awaiting it. The
    /// tooltip arrives later, and lookups for a vendor that has since been replaced are discarded.
    /// </summary>
    public int? VendorId
    {
        get => _vendorId;
        set
        {
            _vendorId = value;
            UpdateAutoCheck();
            _ = Task.Run(async () => await CreateVendorToolTip(_vendorId));
        }
    }
        
    public int? FarmId
    {
        get => _farmId;
        set => _farmId = value;
    }

    public AutocompleteItemDto DebitGlAccountDto { get; private set; }
    public AutocompleteItemDto CreditGlAccountDto { get; private set; }
    public bool IsAddPartyVisible
    {
        get => _isAddPartyVisible;
        set
        {
            if (_isAddPartyVisible == value)
            {
                return;
            }
            _isAddPartyVisible = value;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Offered only while no check number is held and the credit GL account number is not 10000.
    /// </summary>
    public bool IsAutoCheckEnabled => !_checkNumber.HasValue && CreditGLAccountNumber != 10000;

    /// <summary>
    /// A null selection clears the number and the type id. That makes IsDebitAgainstAnIncome false
    /// and reruns OnGlAccountChanged.
    /// </summary>
    public void GlDebitAccountItemChanged(AutocompleteItemDto autoCompleteDto)
    {
        DebitGlAccountDto = autoCompleteDto;
        DebitGLAccountNumber = autoCompleteDto?.GlAccountNumber;
        DebitGLAccountTypeId = autoCompleteDto?.GlAccountTypeId;
    }
    /// <summary>
    /// Clearing the account makes IsFarmEditable false until an account above 0 is chosen again.
    /// </summary>
    public void OnDepartmentChanged()
    {
        AccountId = 0;
        FarmId = null;
    }

    public void GlCreditAccountItemChanged(AutocompleteItemDto autoCompleteDto)
    {
        CreditGlAccountDto = autoCompleteDto;
        CreditGLAccountNumber = autoCompleteDto?.GlAccountNumber;
        CreditGLAccountTypeId = autoCompleteDto?.GlAccountTypeId;
    }
    
    #endregion

    #region Public methods

    /// <summary>
    /// Reset runs first as an async void method, so its scroll is not awaited. _currentUser is
    /// stored before SetDefaults reads its department. Posting codes are limited to those flagged
    /// IsDebitCreditTransactionCode.
    /// </summary>
    public async Task InitializeAsync(UserOutDto currentUser, ModalMode mode = ModalMode.Add)
    {
        _currentUser = currentUser;
        Mode = mode;
        Reset();
        var lookups = await _lookupService.GetLookupsAsync();
        OperationTypes = await _lookupService.GetPostingTransactionTypesAsync();
        PostingCodes = lookups.PostingCodes.Where(code => code.IsDebitCreditTransactionCode);
        Departments = await _orgService.GetBanksAsync() ?? Departments;
        SetDefaults();
        RefreshContext();
        StateHasChanged();
    }
    
    /// <summary>
    /// The base class uses this to build posting code descriptions, and only the effective date's
    /// year and month-year are supplied.
    /// </summary>
    protected override PostingCodeDescriptionValues GetPostingCodeValues()
    {
        return new PostingCodeDescriptionValues()
        {
            Year = EffectiveDate.Year,
            MonthYear = EffectiveDate,
        };
    }

    /// <summary>
    /// Reloads the cash balance for the current AccountId and reformats it.
    /// </summary>
    public override async Task Refresh()
    {
        var balance = await _accountService.GetAccountCashBalance(AccountId);
        AccountBalance = balance.ToString("N2", new CultureInfo("en-US"));
    }

    /// <summary>
    /// The credit-against-expense test comes first, so when both conditions hold, the credit
    /// message is shown.
    /// </summary>
    public string ConfirmMessageText =>
        IsCreditAgainstAnExpense ?
            $"Are you sure you wish to post a Credit against an Expense account?" :
            $"Are you sure you wish to post a Debit against an Income account?";

    /// <summary>
    /// Nothing happens unless EditContext validates. A credit GL type id of 4 or a debit GL type id
    /// of 3 defers Save to the dialog's "Yes" callback. Because Save then checks for a zero amount,
    /// a zero posting of that kind asks twice. The confirmation dialog must be assigned before this
    /// path is reached.
    /// </summary>
    private async Task BeforeSave(bool close = false)
    {
        if (EditContext.Validate())
        {
            if (IsCreditAgainstAnExpense || IsDebitAgainstAnIncome)
            {
                PostingToExpenseOrIncomeConfirmationDialog.Show("Farm", ConfirmMessageText,
                    async () => await Save(close), "Yes", "No");
            }
            else
            {
                await Save(close);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation when the amount is exactly zero. The close flag chooses between
    /// SaveAndCloseAsync and PostAndAnotherAsync.
    /// </summary>
    private async Task Save(bool close)
    {
        if (Amount == decimal.Zero)
        {
            PostingZeroAmountConfirmingDialog.Show("Farm", "The entered amount is zero, Is this ok?", async () =>
            {
                if (close)
                    await SaveAndCloseAsync();
                else
                    await PostAndAnotherAsync();
            }, "Yes", "No");
        }
        else
        {
            if (close)
                await SaveAndCloseAsync();
            else
                await PostAndAnotherAsync();
        }
    }
    

    public async Task BeforeSaveAndAddAnother()
    {
        await BeforeSave();
    }
    
    public async Task BeforeSaveAndClose()
    {
        await BeforeSave(close: true);
    }

    /// <summary>
    /// AutoMapper maps the whole view model, and then the effective date is replaced with its UTC
    /// date. A post date is set only when IsPosted is true. Success means the service returned a
    /// non-null result, and only success notifies the mediator. A Mode other than Add or Edit
    /// returns false without calling the service.
    /// </summary>
    public override async Task<bool> SaveAsync()
    {
        var dto = _mapper.Map<DebitCreditTransactionDto>(this);
        dto.EffectiveDate = EffectiveDate.ToUtcDate();
        dto.PostDate = IsPosted ? CurrentProcessingDate : (DateTime?)null;
        var success = false;
        if (Mode == ModalMode.Add)
        {
            success = await PostTransactionService.CreateDebitCreditTransactionAsync(dto) != null;
        }
        else if (Mode == ModalMode.Edit)
        {
            // Edit mode relies on UpdateFrom having set TransactionSequenceNumber; if it is null,
            // reading Value throws.
            dto.Sequence = TransactionSequenceNumber.Value;
            success = await PostTransactionService.UpdateDebitCreditTransactionAsync(dto) != null;
        }

        if (success)
        {
            TransactionsMediator.NotifyStateChanged();
        }

        return success;
    }
    

    /// <summary>
    /// Returns the form to the state of a new transaction. The setters that run here (department,
    /// check number, GL numbers) reset the account and farm and recompute AutoCheck along the way.
    /// </summary>
    public void SetDefaults()
    {
        this.AccountId = 0;
        this.FarmId = null;
        this.Amount = decimal.Zero;
        // Writes the backing field, so the setter's AutoCheck update and tooltip lookup do not
        // run; the tooltip is reset directly a few lines below.
        this._vendorId = null;
        this.CreditGLAccountId = null;
        this.CreditGLAccountTypeId = null;
        this.DebitGLAccountId = null;
        this.DebitGLAccountTypeId = null;
        this.SecurityId = null;
        this.Units = null;
        this.CheckNumber = null;
        this.InvoiceNumber = null;
        this.Description = null;
        this._postingCodeId = null;
        this.DepartmentId = _currentUser.Department.Id;
        this.SuppressFee = false;
        this.BulkPost = true;
        this.TransactionStatusId = 1;
        this.EffectiveDate = CurrentProcessingDate;
        this.VendorToolTip = _emptyVendorToolTip;
        DebitGLAccountNumber = null;
        CreditGLAccountNumber = null;
        DebitGlAccountDto = null;
        CreditGlAccountDto = null;
        // Overrides any false value that UpdateAutoCheck set while the setters above ran.
        AutoCheck = true;
    }

    /// <summary>
    /// Comparing a null DepartmentId to 0 yields false, so the account stays locked until a
    /// department id above 0 is set.
    /// </summary>
    public bool IsAccountEditable => IsEditableProperty(nameof(AccountId)) && DepartmentId > 0;

    public bool IsFarmEditable => IsEditableProperty(nameof(FarmId)) && AccountId > 0;

    /// <summary>
    /// These GL account type ids decide whether BeforeSave asks for confirmation.
    /// </summary>
    public bool IsDebitAgainstAnIncome => DebitGLAccountTypeId == 3;

    public bool IsCreditAgainstAnExpense => CreditGLAccountTypeId == 4;
    
    /// <summary>
    /// Clears only the amount and the check number, then recomputes AutoCheck from the current
    /// accounts and vendor. Because the method is async void, callers cannot await the scroll.
    /// </summary>
    public override async void Reset()
    {
        Amount = decimal.Zero;
        CheckNumber = null;
        UpdateAutoCheck();
        await JSHelper.ScrollToElement(_scrollToElement);
    }

    /// <summary>
    /// DepartmentId is assigned first because its setter clears AccountId and FarmId. Missing GL
    /// ids reach GetAsync as 0, and a null result leaves the matching account number null. The
    /// autocomplete DTOs are rebuilt with only an id and a non-farm level. The VendorId,
    /// CheckNumber and GL number setters rerun UpdateAutoCheck along the way.
    /// </summary>
    public async Task UpdateFrom(DebitCreditTransactionDto transaction, ModalMode mode, int transactionSequenceNumber)
    {
        DepartmentId = transaction.DepartmentId;
        AccountId = transaction.AccountId;
        Amount = transaction.Amount;
        EffectiveDate = transaction.EffectiveDate;
        PostDate = transaction.PostDate;
        VendorId = transaction.VendorId;
        DebitGLAccountId = transaction.DebitGLAccountId;
        DebitGLAccountTypeId = transaction.DebitGLAccountType;
        CreditGLAccountId = transaction.CreditGLAccountId;
        CreditGLAccountTypeId = transaction.CreditGLAccountType;
        SecurityId = transaction.SecurityId;
        Units = transaction.Units;
        CheckNumber = transaction.CheckNumber;
        InvoiceNumber = transaction.InvoiceNumber;
        AutoCheck = transaction.AutoCheck;
        Description = TransactionDescriptionHelper.GetDescriptionWithoutGLName(transaction.Description);
        BulkPost = transaction.BulkPost;
        SuppressFee = transaction.SuppressFee;
        TransactionStatusId = transaction.TransactionStatusId;
        // A missing reversal flag becomes 0.
        ReversalFlagId = transaction.ReversalFlagId ?? 0;
        TransactionSequenceNumber = transactionSequenceNumber;
        Mode = mode;
        _postingCodeId = transaction.PostingCodeId;
        var debitGlAccount = await _glAccountService.GetAsync(DebitGLAccountId.GetValueOrDefault());
        var creditGlAccount  = await _glAccountService.GetAsync(CreditGLAccountId.GetValueOrDefault());
        DebitGLAccountNumber = debitGlAccount?.Number;
        CreditGLAccountNumber = creditGlAccount?.Number;
        FarmId = transaction.FarmId;
        DebitGlAccountDto = new AutocompleteItemDto
        {
            Id = DebitGLAccountId.GetValueOrDefault(),
            GlAccountNonFarmLevel = debitGlAccount?.NonFarmLevelId
        };
        CreditGlAccountDto = new AutocompleteItemDto
        {
            Id = CreditGLAccountId.GetValueOrDefault(),
            GlAccountNonFarmLevel = creditGlAccount?.NonFarmLevelId
        };
        SetCheckStatus(transaction);
    }
    
    /// <summary>
    /// Builds a new party pre-marked as a vendor with vendor type id 3. Setting IsAddPartyVisible
    /// then shows the modal and redraws.
    /// </summary>
    public async Task ShowAddPartyForm()
    {
        Party = await _partyCreateOrEditViewModelFactory.CreatePartyCreateViewModelAsync(null, null);
        Party.AssignAsVendor = true;
        Party.VendorTypeIds = new List<int> {3};
        IsAddPartyVisible = true;
    }

    public void OnAddPartyModalVisibleChanged(bool isVisible)
    {
        IsAddPartyVisible = isVisible;
    }

    public void OnAddPartyCancel()
    {
        IsAddPartyVisible = false;
    }

    /// <summary>
    /// Clears the farm as well as refreshing the balance, since the farm choice depends on the
    /// account.
    /// </summary>
    public override async Task OnAccountChangedAsync()
    {
        var balance = await _accountService.GetAccountCashBalance(AccountId);
        AccountBalance = balance.ToString("N2", new CultureInfo("en-US"));
        FarmId = null;
        StateHasChanged();
    }

    /// <summary>
    /// Runs after every change to a GL account number and recomputes AutoCheck,
    /// TransactionSubTypeId and the money market flags. For example, debit 10000 with credit 38110
    /// gives sub-type 1 and sets the credit money market flag.
    /// </summary>
    private void OnGlAccountChanged()
    {
        UpdateAutoCheck();
        // The two numbers are equal here, so the OR means both are non-null. When both are null,
        // the code falls through, which yields a null sub-type and false flags.
        if (CreditGLAccountNumber == DebitGLAccountNumber && (CreditGLAccountNumber != null || DebitGLAccountNumber != null))
        {
            IsCreditGLAccountForMoneyMarketInterest = false;
            IsDebitGLAccountForMoneyMarketInterest = false;
            TransactionSubTypeId = null;
            return;
        }
        
        HashSet<int> mmInterestAccounts = new HashSet<int>()
        {
            38110, 38315, 38310, 38314
        };

        // The credit test comes before the debit test. Sub-type 3 needs exactly credit 10400 with
        // debit 15000.
        if (this.CreditGLAccountNumber == 10000)
        {
            TransactionSubTypeId = 2;
        }
        else if (this.DebitGLAccountNumber == 10000)
        {
            TransactionSubTypeId = 1;
        }
        else if (this.CreditGLAccountNumber == 10400
                 && this.DebitGLAccountNumber == 15000)
        {
            TransactionSubTypeId = 3;
        }
        else
        {
            TransactionSubTypeId = null;
        }

        this.IsCreditGLAccountForMoneyMarketInterest = this.CreditGLAccountNumber.HasValue && mmInterestAccounts.Contains(this.CreditGLAccountNumber.Value);
        this.IsDebitGLAccountForMoneyMarketInterest = this.DebitGLAccountNumber.HasValue && mmInterestAccounts.Contains(this.DebitGLAccountNumber.Value);
    }
    
    /// <summary>
    /// A null id sets the empty tooltip without redrawing. After each await, the result is dropped
    /// if _vendorId has changed, so an older, slower lookup cannot overwrite a newer vendor's
    /// tooltip. Failures are written to the console and fall back to the empty tooltip.
    /// </summary>
    private async Task CreateVendorToolTip(int? vendorId)
    {
        if (!vendorId.HasValue)
        {
            VendorToolTip = _emptyVendorToolTip;
            return;
        }

        try
        {
            var namedParty = await _namedPartyService.GetAsync(vendorId.Value);
            if (vendorId != _vendorId)
            {
                return;
            }
            // A null party passes a null address to Address. An empty string result falls back to
            // the vendor placeholder.
            var address = new Address(namedParty?.Address).ToString();
            VendorToolTip = string.IsNullOrEmpty(address) ? this._emptyVendorToolTip : address;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            if (vendorId != _vendorId)
            {
                return;
            }
            VendorToolTip = _emptyVendorToolTip;
        }
        this.StateHasChanged();
    }

    /// <summary>
    /// AutoCheck is true only when the credit number is 10000, the check number is absent or 0, a
    /// debit number exists and a vendor exists. For example, with credit 10000, debit 50000, vendor
    /// 7 and no check, AutoCheck is true; entering check 1234 turns it false.
    /// </summary>
    private void UpdateAutoCheck()
    {
        if (CreditGLAccountNumber == 10000 
            && (!CheckNumber.HasValue || CheckNumber == 0)
            && DebitGLAccountNumber.HasValue && VendorId.HasValue)
        {
            AutoCheck = true;
            return;
        }

        AutoCheck = false;
    }
    #endregion
}
