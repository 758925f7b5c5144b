/*
 * Holds the state of a form that adds or edits one taxable acreage record for an account, and
 * copies it from and to the shared acreage DTOs. Setting the account reloads that account's farms
 * and selects the farm when exactly one comes back. Subclasses supply the title, the form type and
 * the save call. UpdateFrom fills the form from a loaded record, UpdateTo writes it into an
 * outgoing DTO, and Reset returns to empty fields with the single-farm default applied again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;

public abstract class TaxableAcreageAddOrEditViewModel : INotifyPropertyChanged
{
    private readonly NamedPartyService _namedPartyService;
    private readonly FarmService _farmService;
    private int _accountId;
    private string _zipCode;
    private Task _farmsLoad;

    protected TaxableAcreageAddOrEditViewModel(TaxableAcreageService taxableAcreageService, NamedPartyService namedPartyService, FarmService farmService)
    {
        TaxableAcreageService = taxableAcreageService;
        _namedPartyService = namedPartyService;
        _farmService = farmService;
        States = new List<LookupDto>();
        Farms = new ObservableCollection<FarmOutDto>();
        // A no-op default lets callers invoke Close without a null check until the page assigns
        // its own action.
        Close = () => { };

        SetDefaultValues();
    }

    public abstract string Title { get; }
    public abstract FormType FormType { get; }

    public int Id { get; set; }

    public bool IsEdit => FormType == FormType.Edit;

    public int AccountId
    {
        get => _accountId;
        set
        {
            // Only a real change resets the farm: FarmId returns to zero and a reload starts
            // without being awaited, so Farms may still be filling when the setter returns.
            if (_accountId != value)
            {
                _accountId = value;
                FarmId = default;
                _farmsLoad = LoadFarmsAsync();
                _farmsLoad.ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
        }
    }

    public AccountOutDto Account { get; set; }

    public int FarmId { get; set; }

    public FarmOutDto Farm { get; set; }

    public string ParcelNumber { get; set; }

    public decimal NumberOfAcres { get; set; }

    public string TownshipNumber { get; set; }

    public string TownshipName { get; set; }

    public int? CountyPartyId { get; set; }

    public int? Section { get; set; }

    public int StateId { get; set; }

    public LookupDto State { get; set; }

    public string Range { get; set; }

    public string LegalDescription { get; set; }

    public string ZipCode
    {
        get => _zipCode;
        // Surrounding spaces are dropped on every assignment, so " 55401 " is stored as "55401";
        // null stays null.
        set => _zipCode = value?.Trim();
    }

    public string AccountSummary { get; set; }

    public TaxableAcreageService TaxableAcreageService { get; set; }

    public ICollection<LookupDto> States { get; set; }

    public ObservableCollection<FarmOutDto> Farms { get; set; }

    public Action Close { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    public abstract Task<bool> SaveAsync();

    public virtual void Reset()
    {
        // Blanking every field sets FarmId to 0, then SetDefaultValues picks the farm again, so an
        // account with one farm of id 7 ends with FarmId 7.
        UpdateFrom(new TaxableAcreageOutDto());
        SetDefaultValues();
    }

    public async Task LoadAsync(AccountOutDto account = null)
    {
        Account = account;
        _farmsLoad = null;
        AccountId = account?.Id ?? 0;
        // Awaited here so Farms is complete before SetDefaultValues checks its count; with no
        // account, AccountId is 0 and Farms ends empty.
        await (_farmsLoad ?? LoadFarmsAsync());

        SetDefaultValues();
    }

    public void UpdateFrom(TaxableAcreageOutDto taxableAcreage)
    {
        // Defaults run first so that the record's own FarmId, set below, always wins over the
        // single-farm pick.
        SetDefaultValues();

        Id = taxableAcreage.Id;
        FarmId = taxableAcreage.FarmId;
        ParcelNumber = taxableAcreage.ParcelNumber;
        NumberOfAcres = taxableAcreage.NumberOfAcres;
        TownshipNumber = taxableAcreage.TownshipNumber;
        TownshipName = taxableAcreage.TownshipName;
        CountyPartyId = taxableAcreage.CountyPartyId;
        Section = taxableAcreage.Section;
        StateId = taxableAcreage.StateId;
        Range = taxableAcreage.Range;
        LegalDescription = taxableAcreage.LegalDescription;
        ZipCode = taxableAcreage.ZipCode;
    }

    protected void UpdateTo<T>(TaxableAcreageDtoBase<T> taxableAcreage)
        where T : PartyDtoBase
    {
        taxableAcreage.Id = Id;
        taxableAcreage.AccountId = AccountId;
        taxableAcreage.FarmId = FarmId;
        taxableAcreage.ParcelNumber = ParcelNumber;
        taxableAcreage.NumberOfAcres = NumberOfAcres;
        taxableAcreage.TownshipNumber = TownshipNumber;
        taxableAcreage.TownshipName = TownshipName;
        // The county and state objects are cleared so that only the ids carry those choices in the
        // outgoing DTO.
        taxableAcreage.CountyParty = default;
        taxableAcreage.CountyPartyId = CountyPartyId;
        taxableAcreage.Section = Section;
        taxableAcreage.State = default;
        taxableAcreage.StateId = StateId;
        taxableAcreage.Range = Range;
        taxableAcreage.LegalDescription = LegalDescription;
        taxableAcreage.ZipCode = ZipCode;
    }

    /// <summary>
    /// Needs Account set as well as exactly one farm; in the constructor Account is still null, so
    /// the call there changes nothing.
    /// </summary>
    private void SetDefaultValues()
    {
        // if there is only a single farm, default to it
        if (Account != null && Farms.Count == 1)
            FarmId = Farms.First().Id;
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private async Task LoadFarmsAsync()
    {
            if(AccountId != 0)
            {
                // Clearing before the call keeps farms of a previous account from showing
                // alongside the new one.
                Farms.Clear();
                var farms = await _farmService.GetAccountFarmsAsync(AccountId);
                Farms.AddRange(farms);
                if (farms.Count == 1)
                {
                    FarmId = Farms.First().Id;
                    // Only this path raises PropertyChanged, because the other setters raise
                    // nothing, so views bound to FarmId learn of the automatic pick here.
                    OnPropertyChanged(nameof(FarmId));
                }
            }
            else
            {
                Farms.Clear();
            }
    } 
}
