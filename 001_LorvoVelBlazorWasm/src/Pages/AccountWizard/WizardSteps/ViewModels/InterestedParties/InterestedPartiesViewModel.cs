/*
 * Drives the interested-parties step of the account wizard. LoadAsync fetches the account and the
 * type lookups and fixes an account filter; after that, the grid pulls pages through OnReadItems
 * and the service search. Add, edit and delete actions open an add or edit form model or a
 * confirmation dialog. The view is told to redraw or refetch through the StateHasChanged and
 * RebindData delegates. LoadAsync must run before any grid read, because it sets the account
 * filter and the account the forms use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Utilities;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;

public class InterestedPartiesViewModel : IAccountWizardStepViewModel
{
    private readonly AccountService _accountService;
    private readonly InterestedPartyService _interestedPartyService;
    private readonly NamedPartyService _namedPartyService;
    private readonly LookupService _lookupService;
    private readonly OwnerService _ownerService;

    public IReadOnlyList<InterestedPartyGridItemViewModel> InterestedPartiesViewModels { get; }

    public bool IsLoading { get; set; } = true;

    public InterestedPartyAddOrEditViewModel? AddOrEditViewModel { get; set; }

    public int AccountId { get; private set; }

    public AccountOutDto Account { get; private set; } = null!;

    public bool HasActiveFilters { get; set; }

    public IList<QueryFilter>? AdditionalFilters { get; set; }

    public bool HasItems { get; set; }

    public bool IsAddEditFormVisible { get; set; }

    public ICollection<LookupWithEnableDto>? InterestedPartyTypes { get; set; }

    /// <summary>
    /// LoadAsync sets this to a no-op, so a view that wants redraws must assign its own callback
    /// after LoadAsync returns; otherwise its callback is replaced.
    /// </summary>
    public Action StateHasChanged { get; set; } = default!;

    public Action RebindData { get; set; } = default!;

    public Func<GridReadEventArgs, Task> ReadItems { get; set; } = default!;

    public ConfirmationDialog? DeleteConfirmationDialog { get; set; }

    public InterestedPartiesViewModel(AccountService accountService, InterestedPartyService interestedPartyService, NamedPartyService namedPartyService, LookupService lookupService, OwnerService ownerService)
    {
        _accountService = accountService;
        _interestedPartyService = interestedPartyService;
        _namedPartyService = namedPartyService;
        _lookupService = lookupService;
        _ownerService = ownerService;

        InterestedPartiesViewModels = new List<InterestedPartyGridItemViewModel>();
    }

    public async Task LoadAsync(int? accountId)
    {
        if (accountId == null)
        {
            throw new Exception("The accountId should not be null");
        }

        IsLoading = true;
        AccountId = accountId.Value;
        // Every search in this step, whether a grid page or the emptiness probe, is narrowed to
        // this account by an AccountId equals filter.
        AdditionalFilters = new List<QueryFilter>
        {
            new("AccountId", "eq", AccountId)
        };

        Account = await _accountService.GetAsync(accountId.Value);

        StateHasChanged = () => { };
        RebindData = () => { };
        ReadItems = async x => await OnReadItems(x);

        var lookupsModel = await _lookupService.GetLookupsAsync();
        InterestedPartyTypes = lookupsModel.InterestedPartyTypes.ToList();

        HasItems = true;
        IsLoading = false;
    }

    public async Task OnReadItems(GridReadEventArgs args)
    {
        var request = args.Request.ToSearchRequest(AdditionalFilters);
        // Only the grid's own filters count here; the account filter added above does not make
        // HasActiveFilters true.
        HasActiveFilters = args.Request.Filters != null && args.Request.Filters.Any();

        var listResult = await _interestedPartyService.SearchAsync(request);

        args.Data = listResult.Items.Select(dto => new InterestedPartyGridItemViewModel(dto)).ToList();
        args.Total = listResult.TotalItemCount;
        // A second one-row query decides HasItems, so it shows whether the account has any parties
        // at all, even when the grid filters return zero rows.
        HasItems = await GetHasItems();
        StateHasChanged();
    }

    public async Task OnInterestedPartyAddedAsync()
    {
        // This is set without a query because a party was just added; the rebind then fetches
        // fresh rows.
        HasItems = true;
        StateHasChanged();
        RebindData();

        await Task.CompletedTask;
    }

    public async Task OnAddInterestedPartyClicked()
    {
        AddOrEditViewModel = new InterestedPartyAddViewModel(_interestedPartyService, _namedPartyService, _ownerService, Account)
        {
            Types = InterestedPartyTypes,
            Close = CloseForm
        };
        await AddOrEditViewModel.LoadAsync();

        ShowForm();
    }

    public async Task OnEditInterestedPartyClicked(object item)
    {
        if (item is not InterestedPartyGridItemViewModel itemViewModel)
        {
            return;
        }

        AddOrEditViewModel = new InterestedPartyEditViewModel(_interestedPartyService, _namedPartyService, _ownerService, Account)
        {
            Types = InterestedPartyTypes,
            Close = CloseForm
        };
            
        await AddOrEditViewModel.LoadAsync();

        // This runs after LoadAsync, whose default reset would otherwise overwrite AccountId, so
        // the form shows the row's stored values.
        AddOrEditViewModel.UpdateFrom(itemViewModel.Dto);

        ShowForm();
    }

    public void OnItemDelete(object item)
    {
        if (item is not InterestedPartyGridItemViewModel itemViewModel)
        {
            return;
        }

        var namedPartyName = new PartyName(itemViewModel.NamedParty.FirstName, itemViewModel.NamedParty.LastName, itemViewModel.NamedParty.OrgName);
        // The view must assign DeleteConfirmationDialog first. The callback runs only on confirm,
        // deletes by the row's DTO id and refetches the grid.
        DeleteConfirmationDialog!.Show("Remove Interested Party?", $"Are you sure you want to Remove {namedPartyName.OrganizationOrNameWithComma}? This action cannot be undone.", async () =>
            {
                var id = itemViewModel.Dto.Id;
                await _interestedPartyService.DeleteAsync(id);
                RebindData();
            }, "Delete", "Cancel");
    }

    public void OnFormVisibleChanged(bool isVisible)
    {
        IsAddEditFormVisible = isVisible;
        StateHasChanged();
    }

    public void CloseForm()
    {
        OnFormVisibleChanged(false);
    }

    private void ShowForm()
    {
        OnFormVisibleChanged(true);
    }

    private async Task<bool> GetHasItems()
    {
        // Page 1 with size 1 and no sorts is enough to learn whether at least one party exists for
        // the account, while fetching the least data.
        var searchModel = new Telerik.DataSource.DataSourceRequest
        {
            PageSize = 1,
            Page = 1,
            Sorts = new List<SortDescriptor>()
        };
        var request = searchModel.ToSearchRequest(AdditionalFilters);
        var list = await _interestedPartyService.SearchAsync(request);
        return list?.Items.Any() == true;
    }
}
