/*
 * Drives the taxable acreage step of the account wizard, and LoadAsync must run first. LoadAsync
 * sets the account id, the AccountId filter, the account, the callbacks and the state lookups. The
 * grid calls ReadItemsAction, which searches with that filter, wraps each result as a grid item,
 * and refreshes the used-state list and HasItems. Add and edit build a form view model that shares
 * States and CloseForm. Delete goes through the confirmation dialog and then rebinds the grid.
 * Form visibility changes only through OnFormVisibleChanged, which also requests a re-render.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using LorvoVel.Shared.Queries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;

public class TaxableAcreagesViewModel : IAccountWizardStepViewModel
{
    private readonly AccountService _accountService;
    private readonly TaxableAcreageService _taxableAcreageService;
    private readonly LookupService _lookupService;
    private readonly FarmService _farmService;
    private readonly NamedPartyService _namedPartyService;

    public TaxableAcreagesViewModel(AccountService accountService,
                                    TaxableAcreageService taxableAcreageService,
                                    FarmService farmService, 
                                    NamedPartyService namedPartyService,
                                    LookupService lookupService)
    {
        _accountService = accountService;
        _taxableAcreageService = taxableAcreageService;
        _farmService = farmService;
        _namedPartyService = namedPartyService;
        _lookupService = lookupService;
        States = new List<LookupDto>();
        StatesFilter = new List<LookupDto>();
    }

    /// <summary>
    /// The step reports itself valid unconditionally.
    /// </summary>
    public bool IsValid => true;

    public AccountOutDto Account { get; set; }

    public bool HasActiveFilters { get; set; }
    public IList<QueryFilter> AdditionalFilters { get; set; }
    public bool HasItems { get; set; }
    public bool IsLoading { get; set; }

    public int AccountId { get; set; }
    
    public bool IsAddEditFormVisible { get; set; }

    public TaxableAcreageAddOrEditViewModel? TaxableAcreageAddOrEdit { get; set; }
    public Action StateHasChanged { get; set; }
    public Action RebindData { get; set; }

    public ICollection<LookupDto> States { get; set; }
    public ICollection<LookupDto> StatesFilter { get; set; }

    public Func<GridReadEventArgs, Task> ReadItemsAction { get; set; }

    public ConfirmationDialog DeleteConfirmationDialog { get; set; }

    public async Task LoadAsync(int? accountId = null)
    {
        // A null id is rejected before any state changes, so IsLoading stays false.
        if (accountId is null) throw new Exception("The accountId should not be null");

        IsLoading = true;

        AccountId = accountId.Value;

        // This filter is appended to every search, both grid reads and GetHasItems, so results
        // never leave this account.
        AdditionalFilters = new List<QueryFilter>
        {
            new QueryFilter("AccountId", "eq", AccountId),
        };

        Account = await _accountService.GetAsync(accountId.Value);

        // These no-ops keep later calls from hitting null delegates. Because they are reset on
        // each LoadAsync, anything assigned earlier is replaced.
        StateHasChanged = () => { };
        RebindData = () => { };
        ReadItemsAction = async x => await ReadItems(x);

        var lookups = await _lookupService.GetLookupsAsync();
        States = lookups.States.ToList();

        // HasItems starts true until the first grid read replaces it with the real answer.
        HasItems = true;

        IsLoading = false;
    }

    public async Task ReadItems(GridReadEventArgs args)
    {
        var searchRequest = args.Request.ToSearchRequest(AdditionalFilters);
        // This reflects only the user's grid filters, not the AdditionalFilters account filter.
        HasActiveFilters = args.Request.Filters != null && args.Request.Filters.Any();

        var result = await _taxableAcreageService.SearchAsync(searchRequest);

        var items = result.Items.Select(dto => new TaxableAcreageGridItemViewModel(dto)).ToList();

        StatesFilter = await GetStatesFilter();

        args.Data = items;
        args.Total = result.TotalItemCount;

        // This uses a separate one-item search without the user's filters. It tells whether the
        // account has any acreage at all, not whether the current filtered page is empty.
        HasItems = await GetHasItems();

        StateHasChanged();
    }

    /// <summary>
    /// This only re-renders and rebinds the grid; the awaited task is already completed.
    /// </summary>
    public async Task OnTaxableAcreageAddedAsync()
    {
        StateHasChanged();
        RebindData();

        await Task.CompletedTask;
    }

    public async Task OnAddTaxableAcreageClicked()
    {
        TaxableAcreageAddOrEdit = new TaxableAcreageAddViewModel(_taxableAcreageService, _namedPartyService, _farmService)
        {
            States = States,
            Close = CloseForm
        };

        // The form loads account data before it becomes visible.
        await TaxableAcreageAddOrEdit.LoadAsync(Account);
        ShowForm();
    }

    public async Task OnEditTaxableAcreageClicked(object item)
    {
        // Arguments that are not grid rows are ignored silently.
        if (item is not TaxableAcreageGridItemViewModel taxableAcreage)
        {
            return;
        }

        TaxableAcreageAddOrEdit = new TaxableAcreageEditViewModel(_taxableAcreageService, _namedPartyService, _farmService)
        {
            States = States,
            Close = CloseForm,
        };

        await TaxableAcreageAddOrEdit.LoadAsync(Account);
        // UpdateFrom runs after LoadAsync and fills the form from the selected row's DTO.
        TaxableAcreageAddOrEdit.UpdateFrom(taxableAcreage.Dto);

        ShowForm();
    }

    public void OnItemDelete(object item)
    {
        if (item is not TaxableAcreageGridItemViewModel taxableAcreage)
        {
            return;
        }

        // DeleteConfirmationDialog must be assigned before this call. The delete and rebind run
        // only in the confirm callback.
        DeleteConfirmationDialog.Show($"Remove Taxable Acreage?",
            $"Are you sure you want to remove Taxable Acreage of {taxableAcreage.Farm.ShortName}? This action cannot be undone.",
            async () =>
            {
                var id = taxableAcreage.Dto.Id;

                await _taxableAcreageService.DeleteAsync(id);
                RebindData();
            },
            "Delete", "Cancel");
    }

    public void OnFormVisibleChanged(bool isVisible)
    {
        IsAddEditFormVisible = isVisible;
        StateHasChanged();
    }

    /// <summary>
    /// This is handed to each form as its Close action, so closing goes through the same visibility
    /// path.
    /// </summary>
    public void CloseForm()
    {
        OnFormVisibleChanged(false);
    }

    private void ShowForm()
    {
        OnFormVisibleChanged(true);
    }

    private async Task<ICollection<LookupDto>> GetStatesFilter()
    {
        return await _taxableAcreageService.GetUsedStates(AccountId);
    }

    private async Task<bool> GetHasItems()
    {
        var result = await _taxableAcreageService.SearchAsync(new DataSourceRequest()
        {
            PageSize = 1,
            Page = 1,
            Sorts = new List<Telerik.DataSource.SortDescriptor>(),
        }.ToSearchRequest(AdditionalFilters));

        // A null result counts as no items. Otherwise a page of size 1 with any entry means the
        // account has at least one acreage.
        return (result?.Items.Any() ?? false);
    }
}
