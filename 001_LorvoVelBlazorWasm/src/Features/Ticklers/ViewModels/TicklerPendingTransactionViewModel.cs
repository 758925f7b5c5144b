/*
 * The pending debit/credit transaction of a Pending Transaction tickler. It keeps the G.L. account
 * ids, vendor and check number in the tickler's transaction DTO, and from the chosen G.L. account
 * numbers works out the transaction sub type, the money market interest notes and whether an auto
 * check can be asked for. The account's cash balance and the vendor's address are read for display.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.TransactionDtos;

namespace LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;

public class TicklerPendingTransactionViewModel
{
    /// <summary>
    /// This G.L. account number is compared with both the debit and the credit numbers to choose
    /// the sub type and the auto check rules.
    /// </summary>
    private const int CashGLAccountNumber = 10000;
    private static readonly HashSet<int> MoneyMarketInterestAccounts = new() { 38110, 38315, 38310, 38314 };

    private readonly DebitCreditTransactionDto _dto;
    private readonly bool _isAdd;
    private readonly GLAccountService _glAccountService;
    private readonly NamedPartyService _namedPartyService;
    private readonly AccountService _accountService;
    private IEditableView<TicklerCreateOrEditViewModel> _view;
    private int? _debitGLAccountNumber;
    private int? _creditGLAccountNumber;

    public TicklerPendingTransactionViewModel(DebitCreditTransactionDto dto, IEnumerable<PostingCodeDto> postingCodes, bool isAdd,
        GLAccountService glAccountService, NamedPartyService namedPartyService, SecurityService securityService,
        GLBalanceService glBalanceService, AccountService accountService)
    {
        _dto = dto;
        _isAdd = isAdd;
        _glAccountService = glAccountService;
        _namedPartyService = namedPartyService;
        _accountService = accountService;
    }

    public decimal AccountBalance { get; private set; }
    public string VendorToolTip { get; private set; } = "Vendor";
    public bool IsDebitGLAccountForMoneyMarketInterest { get; private set; }
    public bool IsCreditGLAccountForMoneyMarketInterest { get; private set; }
    public bool IsAutoCheckEnabled => CheckNumber is null && CreditGLAccountNumber != CashGLAccountNumber;

    public int? DebitGLAccountId
    {
        // The DTO stores 0 for no account. The property turns 0 into null, and turns null back
        // into 0.
        get => _dto.DebitGLAccountId is int id && id != 0 ? id : null;
        set => _dto.DebitGLAccountId = value ?? 0;
    }

    public int? CreditGLAccountId
    {
        get => _dto.CreditGLAccountId is int id && id != 0 ? id : null;
        set => _dto.CreditGLAccountId = value ?? 0;
    }

    public int? DebitGLAccountNumber
    {
        get => _debitGLAccountNumber;
        // Each setter reruns OnGLAccountChanged, so the sub type, the money market flags and the
        // auto check follow every pick.
        private set { _debitGLAccountNumber = value; OnGLAccountChanged(); }
    }

    public int? CreditGLAccountNumber
    {
        get => _creditGLAccountNumber;
        private set { _creditGLAccountNumber = value; OnGLAccountChanged(); }
    }

    public int? CheckNumber
    {
        // Uses the same 0-as-none mapping as the G.L. account ids. Setting it rechecks the auto
        // check flag.
        get => _dto.CheckNumber is int number && number != 0 ? number : null;
        set { _dto.CheckNumber = value ?? 0; UpdateAutoCheck(); }
    }

    public int? VendorId
    {
        get => _dto.VendorId;
        set
        {
            _dto.VendorId = value;
            UpdateAutoCheck();
            // Started without waiting. UpdateVendorToolTipAsync drops its result if the vendor
            // changes again before the lookup returns.
            _ = UpdateVendorToolTipAsync();
        }
    }

    /// <summary>
    /// A cleared autocomplete passes null, which clears the number.
    /// </summary>
    public void GlDebitAccountItemChanged(AutocompleteItemDto item) => DebitGLAccountNumber = item?.GlAccountNumber;

    public void GlCreditAccountItemChanged(AutocompleteItemDto item) => CreditGLAccountNumber = item?.GlAccountNumber;

    public async Task OnLoadAsync(IEditableView<TicklerCreateOrEditViewModel> view)
    {
        _view = view;
        if (!_isAdd)
        {
            // The debit number goes straight into its field and only the credit goes through its
            // setter. OnGLAccountChanged therefore runs once, with both numbers known.
            _debitGLAccountNumber = DebitGLAccountId is int debitId ? (await _glAccountService.GetAsync(debitId))?.Number : null;
            CreditGLAccountNumber = CreditGLAccountId is int creditId ? (await _glAccountService.GetAsync(creditId))?.Number : null;
            await UpdateVendorToolTipAsync();
        }
    }

    public async Task OnAccountChangedAsync(int accountId)
    {
        // An account id of 0 means none and gives a zero balance without a call.
        AccountBalance = accountId == 0 ? 0 : await _accountService.GetAccountCashBalance(accountId);
        _view?.UpdateView();
    }

    private void OnGLAccountChanged()
    {
        UpdateAutoCheck();
        // A debit and a credit on the same chosen account give no sub type and no money market
        // flags.
        var sameAccount = DebitGLAccountNumber == CreditGLAccountNumber && DebitGLAccountNumber != null;
        // Worked cases: a credit of 10000 gives 2, and a debit of 10000 with another credit gives
        // 1. A credit of 10400 with a debit of 15000 gives 3, and any other pair gives null. The
        // credit test comes first, but a pair of two 10000s is already caught as the same account.
        _dto.TransactionSubTypeId = sameAccount ? null
            : CreditGLAccountNumber == CashGLAccountNumber ? 2
            : DebitGLAccountNumber == CashGLAccountNumber ? 1
            : CreditGLAccountNumber == 10400 && DebitGLAccountNumber == 15000 ? 3
            : null;
        IsCreditGLAccountForMoneyMarketInterest = !sameAccount && CreditGLAccountNumber is int credit && MoneyMarketInterestAccounts.Contains(credit);
        IsDebitGLAccountForMoneyMarketInterest = !sameAccount && DebitGLAccountNumber is int debit && MoneyMarketInterestAccounts.Contains(debit);
    }

    /// <summary>
    /// With a credit of 10000, no check number, a chosen debit account and a vendor, the flag is
    /// forced on. A check number, or a credit of 10000 otherwise, forces it off. In every other
    /// case the user's choice is left alone.
    /// </summary>
    private void UpdateAutoCheck()
    {
        if (CreditGLAccountNumber == CashGLAccountNumber && CheckNumber is null && DebitGLAccountNumber.HasValue && VendorId.HasValue)
            _dto.AutoCheck = true;
        else if (!IsAutoCheckEnabled)
            _dto.AutoCheck = false;
    }

    private async Task UpdateVendorToolTipAsync()
    {
        // The vendor id is captured before the await, so a stale reply can be recognised and
        // ignored.
        var requested = VendorId;
        var vendor = requested is int vendorId ? await _namedPartyService.GetAsync(vendorId) : null;
        if (requested != VendorId) return;
        // With no vendor, or a vendor whose address formats to an empty string, the tool tip falls
        // back to the plain "Vendor".
        var address = vendor is null ? "" : new Address(vendor.Address).ToString();
        VendorToolTip = string.IsNullOrEmpty(address) ? "Vendor" : address;
        _view?.UpdateView();
    }
}
