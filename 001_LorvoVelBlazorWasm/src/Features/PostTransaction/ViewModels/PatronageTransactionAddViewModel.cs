/*
 * Backs the form for adding, editing or viewing a patronage transaction that posts to four fixed
 * GL accounts: 10000, 15000, 31500 and 31502. InitializeAsync loads those GL names, operation
 * types and departments, then clears and defaults the fields. UpdateFrom fills the form from a
 * stored PatronageTransactionDto. SaveAsync maps the view model through AutoMapper and creates or
 * updates depending on Mode. Setting VendorId starts a background lookup that fills the tooltip
 * and any empty line descriptions, and setting DepartmentId clears the account and farm.
 * InitializeAsync must run first, because SetDefaults and Reset read _currentUser.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;
using LorvoVel.Shared.Dtos.TransactionDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Transactions;
using LorvoVel.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;

public class PatronageTransactionAddViewModel : TransactionAddViewModelBase
{
    /// <summary>
    /// Text, not a number: OnAccountChangedAsync and Refresh write the cash balance with en-US "N2"
    /// formatting, so 1234.5 becomes "1,234.50".
    /// </summary>
    public string AccountBalance { get; set; } = "0.00";
    /// <summary>
    /// The CheckNumber setter turns this off whenever a number is assigned, and SetDefaults turns
    /// it back on.
    /// </summary>
    public bool AutoCheck { get; set; } = true;
    public bool BulkPost { get; set; } = true;

    private readonly OrgService _orgService;
    private readonly NamedPartyService _namedPartyService;
    private readonly LookupService _lookupService;
    private readonly PartyCreateOrEditViewModelFactory _partyCreateOrEditViewModelFactory;
    private readonly GLAccountService _glAccountService;
    private readonly AccountService _accountService;
    private readonly IMapper _mapper;

    private bool _isAddPartyVisible = false;
    private int? _farmId;
    private int? _vendorId;
    private int? _checkNumber;
    private int? _departmentId;
    private UserOutDto? _currentUser;
    /// <summary>
    /// Element id passed to JSHelper.ScrollToElement at the end of Reset.
    /// </summary>
    private const string _scrollToElement = "account";
    /// <summary>
    /// Fallback tooltip used when no vendor is chosen, the vendor has no address, or the vendor
    /// lookup faults.
    /// </summary>
    private string _emptyVendorToolTip = "Vendor";

    public PatronageTransactionAddViewModel(
        TransactionsService postTransactionService,
        OrgService orgService,
        NamedPartyService namedPartyService,
        LookupService lookupService,
        PartyCreateOrEditViewModelFactory partyCreateOrEditViewModelFactory,
        IMapper mapper, TransactionsMediator transactionsMediator,
        IPostTransactionAddViewModel postTransactionAddViewModel,
        JSHelper JSHelper, ILoaderAccessor loaderAccessor, GLAccountService glAccountService,
        AccountService accountService) : base(postTransactionAddViewModel, postTransactionService, transactionsMediator, JSHelper, loaderAccessor)
    {
        _orgService = orgService;
        _namedPartyService = namedPartyService;
        _lookupService = lookupService;
        _partyCreateOrEditViewModelFactory = partyCreateOrEditViewModelFactory;
        _mapper = mapper;
        _glAccountService = glAccountService;
        _accountService = accountService;

        // Starts as an empty list so the view can bind before InitializeAsync runs;
        // InitializeAsync keeps this list if GetBanksAsync returns null.
        Departments = new List<BankDto>();
    }

    public override int OperationTypeId => 4;
    public IEnumerable<LookupDto> OperationTypes { get; set; }
    public int? TransactionSubTypeId { get; set; }
    /// <summary>
    /// Every assignment, even of the same value, calls OnDepartmentChanged and wipes AccountId and
    /// FarmId. UpdateFrom therefore sets DepartmentId before AccountId and FarmId.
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
    public string? VendorToolTip { get; set; }
    public decimal? Units { get; set; }
    public string? InvoiceNumber { get; set; }
    public bool SuppressFee { get; set; }
    public decimal DebitAmount_CashAccount10000 { get; set; }
    public string? DebitDescription_CashAccount10000 { get; set; }
    public decimal DebitAmount_CashAccount15000 { get; set; }
    public string? DebitDescription_CashAccount15000 { get; set; }
    public decimal CreditAmount_TaxableGrainPatronage { get; set; }
    public string? CreditDescription_TaxableGrainPatronage { get; set; }
    public decimal CreditAmount_TaxableSupplies { get; set; }
    public string? CreditDescription_TaxableSupplies { get; set; }
    public PartyCreateOrEditViewModel? Party { get; set; } = null;
    /// <summary>
    /// The farm can be picked only when the current mode allows FarmId and an account is selected
    /// (AccountId &gt; 0).
    /// </summary>
    public bool IsFarmEditable => IsEditableProperty(nameof(FarmId)) && AccountId > 0;
    public bool IsPosted => TransactionStatusId == (int)TransactionStatusCode.Posted;
    public PatronageGls PatronageGlAccounts { get; set; }

    /// <summary>
    /// Assigning null leaves AutoCheck as it was; only a value switches it off.
    /// </summary>
    public int? CheckNumber
    {
        get => _checkNumber;
        set
        {
            _checkNumber = value;
            if (_checkNumber.HasValue)
            {
                AutoCheck = false;
            }
        }
    }
    /// <summary>
    /// The setter returns at once and OnVendorChanged runs on the thread pool, so the tooltip and
    /// descriptions update later. The continuation runs only on fault: it logs the exception,
    /// restores the fallback tooltip and re-renders.
    /// </summary>
    public int? VendorId
    {
        get => _vendorId;
        set
        {
            _vendorId = value;
            Task.Run(async () => await OnVendorChanged(_vendorId))
                .ContinueWith(t =>
                {
                    Console.Error.WriteLine(t.Exception);
                    VendorToolTip = _emptyVendorToolTip;
                    StateHasChanged();
                }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
    public int? FarmId
    {
        get => _farmId;
        set
        {
            _farmId = value;
        }
    }

    /// <summary>
    /// The equality check skips a re-render when the visibility does not change.
    /// </summary>
    public bool IsAddPartyVisible
    {
        get => _isAddPartyVisible;
        set
        {
            if (_isAddPartyVisible == value) return;
            _isAddPartyVisible = value;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Order matters here: _currentUser is stored before Reset and SetDefaults, which dereference
    /// it. SetDefaults runs after departments load.
    /// </summary>
    public async Task InitializeAsync(UserOutDto currentUser, ModalMode mode = ModalMode.Add)
    {
        Mode = mode;
        _currentUser = currentUser;
        // These numbers must match the ones searched in the PatronageGls constructor; a number
        // missing from the result gets an empty name.
        var gls = await _glAccountService.ByNumbersAsync(new List<int> { 
            10000,
            15000,
            31500,
            31502
        });
        PatronageGlAccounts = new PatronageGls(gls);

        Reset();

        OperationTypes = await _lookupService.GetPostingTransactionTypesAsync();
        var departments = await _orgService.GetBanksAsync();
        Departments = departments ?? Departments;

        SetDefaults();
        RefreshContext();

        StateHasChanged();
    }

    /// <summary>
    /// Returns true only when the service returns a non-null result. In View mode neither branch
    /// runs, so nothing is sent and the result is false.
    /// </summary>
    public override async Task<bool> SaveAsync()
    {
        var dto = _mapper.Map<PatronageTransactionDto>(this);
        dto.EffectiveDate = EffectiveDate.ToUtcDate();
        // Only a Posted transaction carries the current processing date as its post date; any
        // other status sends null.
        dto.PostDate = IsPosted ? CurrentProcessingDate : null;
        var result = false;
        if (Mode == ModalMode.Add)
        {
            result = await PostTransactionService.CreatePatronageTransactionAsync(dto) is not null;
        }
        else if (Mode == ModalMode.Edit)
        {
            // In Edit mode TransactionSequenceNumber must already be set, as UpdateFrom does; if
            // it is null, .Value throws InvalidOperationException.
            dto.Sequence = TransactionSequenceNumber!.Value;
            result = await PostTransactionService.UpdatePatronageTransactionAsync(dto) is not null;
        }

        // Other listeners are told to refresh only after a successful save.
        if (result)
            TransactionsMediator.NotifyStateChanged();

        return result;
    }

    /// <summary>
    /// Restores new-entry values and does not touch the four debit and credit lines, which Reset
    /// clears. Assigning VendorId = null triggers OnVendorChanged, which also sets the fallback
    /// tooltip. Assigning DepartmentId again clears AccountId and FarmId.
    /// </summary>
    public void SetDefaults()
    {
        AccountId = 0;
        FarmId = null;
        Amount = 0;
        VendorId = null;
        Units = null;
        CheckNumber = null;
        InvoiceNumber = null;
        Description = null;
        DepartmentId = _currentUser!.Department.Id;
        AutoCheck = true;
        BulkPost = true;
        TransactionStatusId = (int)TransactionStatusCode.Posted;
        EffectiveDate = CurrentProcessingDate;
        VendorToolTip = _emptyVendorToolTip;
    }

    /// <summary>
    /// Clears the department, account, vendor and the four debit and credit lines, then scrolls to
    /// the account element. Because the method is async void, callers such as InitializeAsync
    /// continue without waiting for the scroll.
    /// </summary>
    public override async void Reset()
    {
        DepartmentId = _currentUser!.Department.Id;
        AccountId = 0;
        FarmId = null;
        VendorId = null;
        EffectiveDate = CurrentProcessingDate;
        DebitAmount_CashAccount10000 = 0;
        // The descriptions are reset to empty because OnVendorChanged fills only null or empty
        // descriptions; clearing them lets the next vendor produce fresh text.
        DebitDescription_CashAccount10000 = string.Empty;
        DebitAmount_CashAccount15000 = 0;
        DebitDescription_CashAccount15000 = string.Empty;
        CreditAmount_TaxableGrainPatronage = 0;
        CreditDescription_TaxableGrainPatronage = string.Empty;
        CreditAmount_TaxableSupplies = 0;
        CreditDescription_TaxableSupplies = string.Empty;
        SuppressFee = false;
        await JSHelper.ScrollToElement(_scrollToElement);
    }

    /// <summary>
    /// Loads a stored transaction into the form. EffectiveDate is copied only in Edit or View;
    /// other modes keep the date set earlier.
    /// </summary>
    public void UpdateFrom(PatronageTransactionDto transaction, ModalMode mode, int sequenceNumber)
    {
        Mode = mode;
        if (Mode == ModalMode.Edit || Mode == ModalMode.View)
        {
            EffectiveDate = transaction.EffectiveDate;
        }
        DepartmentId = transaction.DepartmentId;
        AccountId = transaction.AccountId;
        FarmId = transaction.FarmId;
        // This starts the vendor lookup. The stored descriptions are assigned right after, so the
        // lookup will not overwrite non-empty ones.
        VendorId = transaction.VendorId;
        DebitAmount_CashAccount10000 = transaction.DebitAmount_CashAccount10000;
        // Stored descriptions pass through
        // TransactionDescriptionHelper.GetDescriptionWithoutGLName before they are shown for
        // editing.
        DebitDescription_CashAccount10000 = TransactionDescriptionHelper.GetDescriptionWithoutGLName(transaction.DebitDescription_CashAccount10000!);
        DebitAmount_CashAccount15000 = transaction.DebitAmount_CashAccount15000;
        DebitDescription_CashAccount15000 = TransactionDescriptionHelper.GetDescriptionWithoutGLName(transaction.DebitDescription_CashAccount15000!);
        CreditAmount_TaxableGrainPatronage = transaction.CreditAmount_TaxableGrainPatronage;
        CreditDescription_TaxableGrainPatronage = TransactionDescriptionHelper.GetDescriptionWithoutGLName(transaction.CreditDescription_TaxableGrainPatronage!);
        CreditAmount_TaxableSupplies = transaction.CreditAmount_TaxableSupplies;
        CreditDescription_TaxableSupplies = TransactionDescriptionHelper.GetDescriptionWithoutGLName(transaction.CreditDescription_TaxableSupplies!);
        TransactionStatusId = transaction.TransactionStatusId;
        TransactionSequenceNumber = sequenceNumber;
        SuppressFee = transaction.SuppressFee;
        // A missing reversal flag becomes 0.
        ReversalFlagId = transaction.ReversalFlagId ?? 0;
        PostDate = transaction.PostDate;
        SetCheckStatus(transaction);
    }

    /// <summary>
    /// Builds an empty party form, preset as a vendor with a single vendor type, then shows the
    /// modal through IsAddPartyVisible.
    /// </summary>
    public async Task ShowAddPartyForm()
    {
        Party = await _partyCreateOrEditViewModelFactory.CreatePartyCreateViewModelAsync(null, null);
        Party.AssignAsVendor = true;
        Party.VendorTypeIds = new List<int> { (int)VendorTypeCode.GrainMerchandiseScaleTicket };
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

    #region HELPER METHODS
    /// <summary>
    /// Resolves the vendor's address for the tooltip and seeds empty line descriptions from the
    /// vendor's name.
    /// </summary>
    private async Task OnVendorChanged(int? vendorId)
    {
        if (!vendorId.HasValue)
        {
            VendorToolTip = _emptyVendorToolTip;
            return;
        }

        var dto = await _namedPartyService.GetAsync(vendorId!.Value);
        // Drops stale replies. For example, if vendor 5 is chosen and then vendor 9 before 5's
        // lookup returns, the reply for 5 finds _vendorId == 9 and exits.
        if (vendorId != _vendorId)
        {
            return;
        }
        // A null dto still yields an Address, whose empty text selects the fallback tooltip.
        var address = new Address(dto?.Address);
        VendorToolTip = string.IsNullOrEmpty(address.ToString()) ? _emptyVendorToolTip : address.ToString();
        StateHasChanged();

        // Each description is filled only when empty, so text the user typed is kept. The 15000,
        // 31500 and 31502 lines append a fixed explanation after the name and a newline.
        if (string.IsNullOrEmpty(DebitDescription_CashAccount10000))
        {
            DebitDescription_CashAccount10000 = new PartyName(dto?.FirstName, dto?.LastName, dto?.OrgName).OrganizationOrName ?? string.Empty;
        }
        if (string.IsNullOrEmpty(DebitDescription_CashAccount15000))
        {
            DebitDescription_CashAccount15000 = $"{new PartyName(dto?.FirstName, dto?.LastName, dto?.OrgName).OrganizationOrName ?? string.Empty}{Environment.NewLine}Retained Co-op Earnings from Patronage Dividend";
        }
        if (string.IsNullOrEmpty(CreditDescription_TaxableGrainPatronage))
        {
            CreditDescription_TaxableGrainPatronage = $"{new PartyName(dto?.FirstName, dto?.LastName, dto?.OrgName).OrganizationOrName ?? string.Empty}{Environment.NewLine}Patronage Received From Sale of Grain";
        }
        if (string.IsNullOrEmpty(CreditDescription_TaxableSupplies))
        {
            CreditDescription_TaxableSupplies = $"{new PartyName(dto?.FirstName, dto?.LastName, dto?.OrgName).OrganizationOrName ?? string.Empty}{Environment.NewLine}Patronage Received On Services and Supplies";
        }
    }

    /// <summary>
    /// Runs on every DepartmentId assignment, including those in SetDefaults, Reset and UpdateFrom.
    /// </summary>
    private void OnDepartmentChanged()
    {
        AccountId = 0;
        FarmId = null;
    }

    /// <summary>
    /// In Add mode every field is editable, and in View or any other mode none is. In Edit mode
    /// nothing is editable if the transaction was posted in the last fiscal year. OperationTypeId
    /// is never editable in Edit mode. After a check is printed or a date roll, only the four
    /// descriptions stay editable; for example, DebitAmount_CashAccount10000 returns false while
    /// DebitDescription_CashAccount10000 returns true.
    /// </summary>
    public override bool IsEditableProperty(string propertyName)
    {
        List<string> partiallyEditable = new() {
            nameof(CreditDescription_TaxableGrainPatronage),
            nameof(CreditDescription_TaxableSupplies),
            nameof(DebitDescription_CashAccount15000),
            nameof(DebitDescription_CashAccount10000)
        };

        switch (Mode)
        {
            case ModalMode.Edit:
                {
                    if (IsPostedLastFiscalYear())
                        return false;

                    if (propertyName == nameof(OperationTypeId))
                        return false;

                    if (IsCheckPrinted || IsAfterDateRoll())
                    {
                        return partiallyEditable.Contains(propertyName);
                    }

                    return true;
                }
            case ModalMode.Add:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Loads the selected account's cash balance and clears FarmId on every account change, then
    /// re-renders.
    /// </summary>
    public override async Task OnAccountChangedAsync()
    {
        var balance = await _accountService.GetAccountCashBalance(AccountId);
        AccountBalance = balance.ToString("N2", new CultureInfo("en-US"));
        FarmId = null;
        StateHasChanged();
    }

    /// <summary>
    /// Unlike OnAccountChangedAsync, this only reloads the balance: FarmId is kept and no re-render
    /// is requested.
    /// </summary>
    public override async Task Refresh()
    {
        var balance = await _accountService.GetAccountCashBalance(AccountId);
        AccountBalance = balance.ToString("N2", new CultureInfo("en-US"));
    }

    /// <summary>
    /// Pairs each of the four GL numbers with its name from the lookup result; a number absent from
    /// the result gets an empty name rather than null.
    /// </summary>
    public class PatronageGls
    {
        public PatronageGls(IEnumerable<GLAccountOutDto> gls)
        {
            Cash = new PatronageGl(10000, gls.FirstOrDefault(x => x.Number == 10000)?.Name ?? "");
            RetainedEarnings = new PatronageGl(15000, gls.FirstOrDefault(x => x.Number == 15000)?.Name ?? "");
            PatronageRefundsGrain = new PatronageGl(31500, gls.FirstOrDefault(x => x.Number == 31500)?.Name ?? "");
            PatronageRefundsSupplies = new PatronageGl(31502, gls.FirstOrDefault(x => x.Number == 31502)?.Name ?? "");
        }
        public PatronageGl Cash { get; }
        public PatronageGl RetainedEarnings { get; }
        public PatronageGl PatronageRefundsGrain { get; }
        public PatronageGl PatronageRefundsSupplies { get; }

        /// <summary>
        /// Immutable number and name pair for one GL account.
        /// </summary>
        public class PatronageGl
        {
            public PatronageGl(int glNumber, string glName)
            {
                GlNumber = glNumber;
                GlName = glName;
            }

            public int GlNumber { get; }
            public string GlName { get; }
        }
    }
    #endregion
}
