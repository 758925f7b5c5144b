/*
 * Drives a farm add-or-edit form. On initialization it gives the injected view model a new
 * FarmUpdateDto, binds an EditContext to the view model, sets the title and loads data for either
 * an existing farm or just the account. Both save handlers show the loader and validate first;
 * when the view model reports the farm is closing, saving waits for a Yes/No dialog. A successful
 * save raises OnSave and then either closes the form or resets it for another entry.
 */
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using System;
using LorvoVel.BlazorWasm.ViewModels.Farms;
using LorvoVel.Shared.Dtos.FarmDtos;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.Farms;

public partial class FarmCreateOrEdit
{
    [Inject] public FarmCreateOrEditViewModel ViewModel { get; set; }
    /// <summary>
    /// Validation runs against the whole view model, not only Farm. The context is rebuilt after
    /// Reset so old validation and modified state do not carry into the next entry.
    /// </summary>
    private EditContext _editContext;
    [Inject] private ILoaderAccessor _loaderAccessor { get; set; }

    [Parameter] public bool IsEdit { get; set; } //parameters
    [Parameter] public int? EntityId { get; set; }
    [Parameter] public int AccountId { get; set; }
    [Parameter] public Action OnClose { get; set; }
    [Parameter] public Action OnSave { get; set; }

    [CascadingParameter] public ErrorHandler ErrorHandler { get; set; }

    private string _closeFarmModalTitle = "Close Farm?";
    private string _closeFarmModalText = "Are you sure you want to Close this Farm?";
    private ConfirmationDialog CloseFarmConfirmationDialog { get; set; }
    public string Title { get; set; }

    public void Cancel()
    {
        OnClose?.Invoke();
    }

    public async Task SaveAndCloseAsync()
    {
        _loaderAccessor.Loader.Show(string.Empty);
        try
        {
            // If any rule fails, Validate returns false and nothing is saved, so the form stays
            // open.
            if (_editContext.Validate())
            {
                if (ViewModel.IsClosing)
                {
                    // Show is not awaited, so the finally block hides the loader once the dialog
                    // opens. The save itself runs only inside the callback passed to Show.
                    CloseFarmConfirmationDialog.Show(_closeFarmModalTitle, _closeFarmModalText, async () =>
                    {
                        // OnSave is raised before OnClose, and only when SaveAsync returns true. A
                        // false result leaves the form open.
                        if (await ViewModel.SaveAsync())
                        {
                            OnSave?.Invoke();

                            OnClose?.Invoke();
                        }
                    }, "Yes", "No");
                }
                else
                {
                    if (await ViewModel.SaveAsync())
                    {
                        OnSave?.Invoke();

                        OnClose?.Invoke();
                    }
                }
            }
        }
        finally
        {
            _loaderAccessor.Loader.Hide();
        }
    }

    public async Task SaveAndAnotherAsync()
    {
        _loaderAccessor.Loader.Show(string.Empty);
        try
        {
            if (_editContext.Validate())
            {
                if (ViewModel.IsClosing)
                {
                    CloseFarmConfirmationDialog.Show(_closeFarmModalTitle, _closeFarmModalText, async () =>
                    {
                        if (await ViewModel.SaveAsync())
                        {
                            // Reset must come before the new EditContext so that the context wraps
                            // the cleared view model. StateHasChanged then re-renders the form
                            // against it.
                            ViewModel.Reset(AccountId);

                            _editContext = new EditContext(this.ViewModel);

                            OnSave?.Invoke();

                            StateHasChanged();
                        }
                    }, "Yes", "No");
                }
                else
                {
                    if (await ViewModel.SaveAsync())
                    {
                        ViewModel.Reset(AccountId);

                        _editContext = new EditContext(this.ViewModel);

                        OnSave?.Invoke();

                        StateHasChanged();
                    }
                }
            }
        }
        finally
        {
            _loaderAccessor.Loader.Hide();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Farm is set before the EditContext and the load, so the form has a non-null model to
        // bind while LoadDataAsync is awaited.
        ViewModel.Farm = new FarmUpdateDto();

        _editContext = new EditContext(ViewModel);

        // If IsEdit is true but EntityId is null, this falls to the add branch and the title is
        // "Add Farm".
        if (IsEdit && EntityId.HasValue)
        {
            Title = "Edit Farm";

            await ViewModel.LoadDataAsync(EntityId.Value, AccountId);
        }
        else
        {
            Title = "Add Farm";

            await ViewModel.LoadDataAsync(AccountId);
        }

        await base.OnInitializedAsync();
    }

    public void OnClassDropDownChange(object valueId)
    {
        // The nameof concatenation yields the dotted path "Farm.FarmClassId", passed along with
        // the options list name "Classes".
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId,
            nameof(ViewModel.Farm) + "." + nameof(ViewModel.Farm.FarmClassId),
            nameof(ViewModel.Classes));
    }

    public void OnCloseReasonDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId,
            nameof(ViewModel.Farm) + "." + nameof(ViewModel.Farm.CloseReasonId),
            nameof(ViewModel.CloseReasons));
    }

    public void OnOpenReasonDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId,
            nameof(ViewModel.Farm) + "." + nameof(ViewModel.Farm.OpenReasonId),
            nameof(ViewModel.OpenReasons));
    }

    public void OnFarmFeatureMultiSelectChange(object values)
    {
        // Same pattern for a multi-select: the path is "Farm.FarmFeatures" and values holds the
        // selection.
        DropDownDisableHelper.OnMultiSelectChange(ViewModel, values,
            nameof(ViewModel.Farm) + "." + nameof(ViewModel.Farm.FarmFeatures),
            nameof(ViewModel.FarmFeatures));
    }
}
