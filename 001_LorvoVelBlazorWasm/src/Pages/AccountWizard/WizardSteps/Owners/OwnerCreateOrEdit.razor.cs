/*
 * Code-behind for a Blazor form that adds or edits an owner, with a modal for creating a party.
 * Saving first validates the `EditContext` built from the `Owner` parameter, then awaits
 * `Owner.SaveAsync` while a loader is shown. A successful save either notifies the parent through
 * `OnSave` and closes through `OnClose`, or resets the form for the next entry. The dropdown
 * handlers pass `Owner` to `DropDownDisableHelper` along with a property name and a list name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Owners;

public partial class OwnerCreateOrEdit
{
    /// <summary>
    /// Created once from the `Owner` instance given at initialization, and validated before every
    /// save.
    /// </summary>
    private EditContext _editContext;
    private bool _showAddPartyModal;

    [Inject]
    private ILoaderAccessor LoaderAccessor { get; set; }

    [Parameter]
    public OwnerAddOrEditViewModel Owner { get; set; }

    /// <summary>
    /// Set by `OnAddPartyClicked` to a new view model from the factory each time the party modal
    /// opens.
    /// </summary>
    public PartyCreateOrEditViewModel Party { get; set; }

    [Inject]
    private PartyCreateOrEditViewModelFactory PartyCreateOrEditViewModelFactory { get; set; }

    [Parameter]
    [EditorRequired]
    public Action OnClose { get; set; }

    [Parameter]
    [EditorRequired]
    public Action OnSave { get; set; }

    [Inject]
    private LookupService LookupService { get; set; }

    [Inject]
    private OwnerService OwnerService { get; set; }

    [Inject]
    private NamedPartyService NamedPartyService { get; set; }

    private IEnumerable<PartyOutDto> _ownerParties;

    protected override void OnInitialized()
    {
        _editContext = new EditContext(Owner);
        base.OnInitialized();
    }

    protected override async Task OnInitializedAsync()
    {
        StateHasChanged();
        await base.OnInitializedAsync();
    }

    public void Cancel()
    {
        OnClose?.Invoke();
    }

    public async Task SaveAndCloseAsync()
    {
        // The loader is hidden in the `finally` block, so it goes away when validation fails, when
        // the save returns false, and when `SaveAsync` throws.
        LoaderAccessor.Loader.Show();
        try
        {
            if (_editContext.Validate())
            {
                var saved = await Owner.SaveAsync();
                if (saved)
                {
                    // `OnSave` runs before `OnClose`, so the parent hears of the save before the
                    // form closes.
                    OnSave();
                    OnClose();
                }
            }
        }
        finally
        {
            LoaderAccessor.Loader.Hide();
        }
    }

    public async Task SaveAndAnotherAsync()
    {
        LoaderAccessor.Loader.Show();
        try
        {
            if (_editContext.Validate())
            {
                var saved = await Owner.SaveAsync();
                if (saved)
                {
                    // `Reset` clears the saved entry so the same form can take another owner, and
                    // `StateHasChanged` redraws it empty.
                    Owner.Reset();
                    OnSave();
                    StateHasChanged();
                }
            }
        }
        finally
        {
            LoaderAccessor.Loader.Hide();
        }
    }

    private async void OnAddPartyClicked()
    {
        // The view model is awaited before the modal is made visible, so the modal opens with
        // `Party` already set.
        Party = await PartyCreateOrEditViewModelFactory.CreatePartyCreateViewModelAsync();
        OnAddPartyModalVisibleChanged(true);
    }

    private void OnAddPartyModalVisibleChanged(bool isVisible)
    {
        _showAddPartyModal = isVisible;
        StateHasChanged();
    }

    private void OnAddPartyCancel()
    {
        OnAddPartyModalVisibleChanged(false);
    }

    public void OnBankAccountTypeDropDownChange(object valueId)
    {
        // The helper gets the owner's property name and the name of its option list as strings, so
        // both must match `Owner`'s members.
        DropDownDisableHelper.OnDropDownChange(Owner, valueId, "BankAccountTypeId", "BankAccountTypes");
    }

    public void OnManagementCapacityDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(Owner, valueId, "ManagementCapacityId", "ManagementCapacities");
    }

    public void OnOwnerTypeDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(Owner, valueId, "TypeId", "Types");
    }
}
