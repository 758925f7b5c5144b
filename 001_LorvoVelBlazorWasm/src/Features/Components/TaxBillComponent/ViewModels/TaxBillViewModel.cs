/*
 * Backs a tax bill form by holding the values the form binds to, loading the departments and the
 * taxable acreages of the chosen farm, and saving the bill through the tax bill service. The
 * setters for department, account, farm and acreage raise PropertyChanged only when the value
 * differs, and the constructor subscribes PropertyChangedHandler, so each such change clears every
 * field below it in that chain. The record-loading LoadAsync overloads and Clear write the private
 * backing fields directly, so restoring a saved selection does not set off that clearing.
 * EditContext is rebuilt on every load, and Save validates through it, so a LoadAsync overload
 * must run before Save.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using LorvoVel.Shared.Dtos.TaxBill;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;

public class TaxBillViewModel : INotifyPropertyChanged
{
    private readonly OrgService _organizationService;
    private readonly FarmService _farmService;
    private readonly TaxableAcreageService _taxableAcreageService;
    private readonly TaxBillService _taxBillService;
    private readonly UsersService _usersService;
    /// <summary>
    /// Backing fields for the four cascading selections; assigning them directly skips the change
    /// event and therefore skips the clearing in PropertyChangedHandler.
    /// </summary>
    private int? _departmentId;
    private int _accountId;
    private int? _farmId;
    private int? _taxableAcreageId;

    public event PropertyChangedEventHandler? PropertyChanged;

    public TaxBillViewModel(OrgService organizationService, FarmService farmService, TaxableAcreageService taxableAcreageService,
        TaxBillService taxBillService, UsersService usersService)
    {
        _organizationService = organizationService;
        _farmService = farmService;
        _taxableAcreageService = taxableAcreageService;
        _taxBillService = taxBillService;
        _usersService = usersService;
        // Only changes made through the property setters reach this handler; direct field writes
        // and the plain auto-properties never do.
        PropertyChanged += PropertyChangedHandler;
    }

    public int? Id { get; set; }
    public bool IsLoading { get; set; }
    public ModalMode Mode { get; set; } = ModalMode.Add;
    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            if (_departmentId != value)
            {
                _departmentId = value;
                OnPropertyChanged(nameof(DepartmentId));
            }
        }
    }
    public int AccountId
    {
        get => _accountId;
        set
        {
            if (_accountId == value) return;
            _accountId = value;
            OnPropertyChanged(nameof(AccountId));
        }
    }
    public int? FarmId
    {
        get => _farmId;
        set
        {
            if (_farmId != value)
            {
                _farmId = value;
                OnPropertyChanged(nameof(FarmId));
            }
        }
    }
    public int? TaxableAcreageId
    {
        get => _taxableAcreageId;
        set
        {
            if (_taxableAcreageId != value)
            {
                _taxableAcreageId = value;
                OnPropertyChanged(nameof(TaxableAcreageId));
            }
        }
    }
    public DateTime? DateDue { get; set; }
    public decimal? AssessedValue { get; set; }
    public short? TaxYear { get; set; }
    public decimal? AmountDue { get; set; }
    public string? Vendor { get; set; }
    public DateTime? DatePaid { get; set; }
    public int? CheckNumber { get; set; }
    public bool IsSaveEnabled { get; set; }
    public ObservableCollection<BankDto> Departments { get; set; } = new();
    public ObservableCollection<AccountOutDto> Accounts { get; set; } = new();
    public ObservableCollection<TaxableAcreageOutDto> TaxableAcreages { get; set; } = new();
    public Action? OnSave { get; set; }
    /// <summary>
    /// Stays null until a LoadAsync overload assigns it, so calling Save before loading would fail
    /// on the Validate call.
    /// </summary>
    public EditContext EditContext { get; private set; } = default!;

    public async Task LoadAsync()
    {
        IsLoading = true;
        EditContext = new EditContext(this);
        var userOutDto = await _usersService.GetCurrentUser();
        await LoadDepartments();
        // Going through the setter fires the DepartmentId cascade, which resets the account, farm,
        // acreage and bill fields whenever the department actually changes.
        DepartmentId = userOutDto.Department.Id;
        IsSaveEnabled = true;
        IsLoading = false;
        OnPropertyChanged(nameof(LoadAsync));
    }

    public async Task LoadAsync(TaxableAcreageOutDto taxableAcreage)
    {
        IsLoading = true;
        IsSaveEnabled = false;
        var userOutDto = await _usersService.GetCurrentUser();
        await LoadDepartments();
        DepartmentId = userOutDto.Department.Id;
        // Written to the field after the setter, so the acreage's own department replaces the
        // user's without triggering another reset; if the acreage has no account, the department
        // becomes null.
        _departmentId = taxableAcreage.Account?.DepartmentId;
        _accountId = taxableAcreage.AccountId;
        _farmId = taxableAcreage.FarmId;
        // Must run after _farmId is set, because the search filters on that field, and before the
        // acreage id is restored.
        await UpdateTaxableAcreagesList();
        _taxableAcreageId = taxableAcreage.Id;
        Vendor = VendorName(taxableAcreage);
        EditContext = new(this);
        IsSaveEnabled = true;
        IsLoading = false;
        OnPropertyChanged(nameof(LoadAsync));
    }

    public async Task LoadAsync(int id)
    {
        IsLoading = true;
        Id = id;
        IsSaveEnabled = false;
        await LoadDepartments();
        var taxBill = await _taxBillService.GetAsync(id);
        // If no bill comes back, the form stays empty but still gets a fresh EditContext and an
        // enabled save.
        if (taxBill is not null)
        {
            _departmentId = taxBill.DepartmentId;
            _accountId = taxBill.TaxableAcreage.AccountId;
            _farmId = taxBill.TaxableAcreage.FarmId;
            await UpdateTaxableAcreagesList();
            _taxableAcreageId = taxBill.TaxableAcreageId;
            Vendor = VendorName(taxBill.TaxableAcreage);
            DateDue = taxBill.DateDue;
            TaxYear = taxBill.TaxYear;
            AssessedValue = taxBill.AssessedValue;
            AmountDue = taxBill.AmountDue;
        }
        EditContext = new(this);
        IsSaveEnabled = true;
        IsLoading = false;
        OnPropertyChanged(nameof(LoadAsync));
    }

    public async Task<bool> Save()
    {
        // Save stays disabled while the request runs and is re-enabled afterwards, whether it
        // succeeded or failed.
        IsSaveEnabled = false;
        var result = false;
        // When validation fails, nothing is sent and false is returned.
        if (EditContext.Validate())
        {
            // A set Id means an existing bill loaded by LoadAsync(int), so it is updated;
            // otherwise a new bill is created.
            if (Id.HasValue)
            {
                // Each .Value throws InvalidOperationException if its field is still null; the due
                // date is cut to its day before ToUtcDate.
                var dto = new TaxBillUpdateDto
                {
                    TaxableAcreageId = TaxableAcreageId!.Value,
                    DateDue = DateDue!.Value.Date.ToUtcDate(),
                    TaxYear = TaxYear!.Value,
                    AmountDue = AmountDue!.Value,
                    AssessedValue = AssessedValue!.Value
                };
                result = await _taxBillService.UpdateAsync(Id.Value, dto); 
            } else
            {
                var dto = new TaxBillCreateDto
                {
                    TaxableAcreageId = TaxableAcreageId!.Value,
                    DateDue = DateDue!.Value.Date.ToUtcDate(),
                    TaxYear = TaxYear!.Value,
                    AmountDue = AmountDue!.Value,
                    AssessedValue = AssessedValue!.Value
                };
                // The create call counts as successful whenever it returns any object.
                result = await _taxBillService.CreateAsync(dto) is not null;
            }
        }
        IsSaveEnabled = true;
        return result;
    }

    /// <summary>
    /// With all set to false, only the due date and the loading and save flags are reset, and the
    /// selections and lists are kept.
    /// </summary>
    public void Clear(bool all = true)
    {
        if (all)
        {
            Id = null;
            _departmentId = null;
            // Fields are cleared rather than properties, so no cascade runs, and the two lists are
            // emptied explicitly instead.
            _accountId = 0;
            _farmId = null;
            _taxableAcreageId = null;
            AssessedValue = null;
            TaxYear = null;
            AmountDue = null;
            Vendor = string.Empty;
            DatePaid = null;
            CheckNumber = null;
            Accounts.Clear();
            TaxableAcreages.Clear();
        }
        DateDue = null;
        IsSaveEnabled = true;
        IsLoading = false;
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters could omit the argument;
    /// the class still passes it with nameof.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null!)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            // Each reset below goes through a setter and can fire its own case. For example,
            // changing the department from 3 to 5 sets AccountId from 7 to 0, which then sets
            // FarmId to null, which then empties TaxableAcreages.
            case nameof(DepartmentId):
                AccountId = 0;
                FarmId = null;
                TaxableAcreageId = null;
                AssessedValue = null;
                TaxYear = null;
                AmountDue = null;
                Vendor = string.Empty;
                DateDue = null;
                break;
            case nameof(AccountId):
                FarmId = null;
                TaxableAcreageId = null;
                AssessedValue = null;
                TaxYear = null;
                AmountDue = null;
                Vendor = string.Empty;
                DateDue = null;
                break;
            case nameof(FarmId):
                TaxableAcreageId = null;
                AssessedValue = null;
                TaxYear = null;
                AmountDue = null;
                Vendor = string.Empty;
                DateDue = null;
                // A newly chosen farm reloads its acreages, while a cleared farm just empties the
                // list.
                if (FarmId is not null)
                {
                    // The reload is not awaited, so the handler returns before the list is
                    // refilled.
                    ReloadTaxableAcreages();
                }
                else
                {
                    TaxableAcreages.Clear();
                }

                break;
            case nameof(TaxableAcreageId):
                AssessedValue = null;
                TaxYear = null;
                AmountDue = null;
                DateDue = null;
                // The vendor is the county party's organization name for the selected acreage; it
                // becomes empty if no loaded acreage matches the id or the acreage lacks a county
                // party.
                Vendor = VendorName(TaxableAcreages.FirstOrDefault(x => x.Id == _taxableAcreageId));
                break;
        }
    }
    private async Task LoadDepartments()
    {
        var banks = await _organizationService.GetBanksAsync();
        // A null result keeps whatever departments were already loaded.
        if (banks is null) return;
        Departments.Clear();
        Departments.AddRange(banks);
    }
    private async Task UpdateTaxableAcreagesList()
    {
        // Filters the acreages on FarmId equal to the current _farmId, then replaces the list
        // wholesale unless the farm changed meanwhile; a null result leaves it empty.
        var farmId = _farmId;
        var res = await _taxableAcreageService.SearchAsync(new SearchRequest(0, 0, null,
            new List<QueryFilter> { new("FarmId", "eq", farmId) }));
        if (farmId != _farmId) return;
        TaxableAcreages.Clear();
        if (res is not null)
            TaxableAcreages.AddRange(res.Items);
    }
    private async void ReloadTaxableAcreages()
    {
        await UpdateTaxableAcreagesList();
    }
    private string VendorName(TaxableAcreageOutDto? taxableAcreage)
    {
        return taxableAcreage?.CountyParty?.OrgName ?? string.Empty;
    }
}
