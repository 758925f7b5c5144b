/*
 * Renders the owners step of an account wizard: a grid of the current account's owners, an
 * add/edit window, a delete confirmation and OFAC result and detail modals. OnInitialized limits
 * the grid to the account and makes the view model's OFAC-update callback reload the grid. Add and
 * edit both build a form model through the factory, store it in Owner, then set
 * _isAddEditFormVisible so the window shows the OwnerCreateOrEdit form. Grid row actions arrive
 * from OwnersGridColumns as plain objects and act only on OwnerGridItemViewModel items. References
 * to the grid and dialogs are captured while rendering, so handlers that use them depend on a
 * completed render.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Components.OFAC;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Shared.Components.Grids;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.Shared.Grids;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Owners;

/// <summary>
/// The markup is written by hand in BuildRenderTree, so every child component, parameter and
/// callback is wired there.
/// </summary>
public class Owners : ComponentBase
{
    /// <summary>
    /// Must be supplied before initialization, because OnInitialized reads ViewModel.Account.Id and
    /// rendering reads ViewModel.OFACResultsViewModel.
    /// </summary>
    [Parameter] public OwnersViewModel ViewModel { get; set; }

    [Inject] private AccountService AccountService { get; set; }
    [Inject] private OwnerService OwnerService { get; set; }
    [Inject] private OwnerAddOrEditViewModelFactory OwnerAddOrEditViewModelFactory { get; set; }
    [Inject] private LookupService LookupService { get; set; }
    
    /// <summary>
    /// Replaced each time add or edit starts, and handed to OwnerCreateOrEdit and to the window
    /// title.
    /// </summary>
    [Parameter] public OwnerAddOrEditViewModel Owner { get; set; }

    /// <summary>
    /// Bound to the window's Visible parameter and changed only through
    /// OnAddOwnerModalVisibleChanged.
    /// </summary>
    private bool _isAddEditFormVisible;
    /// <summary>
    /// Passed to OwnersGrid as AdditionalFilters, and holds the single account filter added in
    /// OnInitialized.
    /// </summary>
    private List<QueryFilter> _gridAdditionalFilters = new();

    protected override void OnInitialized()
    {
        // Restricts the grid to one account, for example an account Id of 7 produces the filter
        // AccountId eq 7.
        _gridAdditionalFilters.Add(
            new QueryFilter(nameof(OwnerOutDto.AccountId), "eq", ViewModel.Account.Id));

        // The grid reference may still be null before the first render, hence the
        // null-conditional, and the rebind task is not awaited.
        ViewModel.OnOFACResultsUpdated = () =>
        {
            _grid?.RebindAsync();
        };
    }

    /// <summary>
    /// Save handler: re-renders and reloads the grid, but leaves the window visibility as it is.
    /// </summary>
    private void OnOwnerAddedAsync()
    {
        StateHasChanged();
        _grid?.RebindAsync();
    }

    private void OnAddOwnerCancel()
    {
        OnAddOwnerModalVisibleChanged(false);
    }

    private async Task OnAddOwnerClicked()
    {
        // With a null ViewModel the factory receives a null account, and it gets the cascaded
        // ErrorHandler for reporting failures.
        Owner = await OwnerAddOrEditViewModelFactory.CreateOwnerCreateViewModelAsync(ViewModel?.Account, ErrorHandler);
        OnAddOwnerModalVisibleChanged(true);
    }
    
    /// <summary>
    /// Declared async void because the grid columns call it as an Action&lt;object&gt;, so no
    /// caller awaits it.
    /// </summary>
    private async void OnItemEditAsync(object item)
    {
        if (item is not OwnerGridItemViewModel ownerVM)
            return;

        Owner = await OwnerAddOrEditViewModelFactory.CreateOwnerEditViewModelAsync(ownerVM.Dto, ViewModel?.Account, ErrorHandler);
        OnAddOwnerModalVisibleChanged(true);
    }

    private void OnItemDelete(object item)
    {
        if (item is OwnerGridItemViewModel owner)
        {
            // The confirmation text uses this name built from the owner's party fields.
            PartyName partyName = new PartyName(owner.Dto.OwnerParty.FirstName, owner.Dto.OwnerParty.LastName, owner.Dto.OwnerParty.OrgName);
            DeleteConfirmationDialog.Show("Remove Owner?",
                $"Are you sure you want to Remove {partyName.OrganizationOrNameWithComma}? This action cannot be undone.",
                async () =>
                {
                    // Runs only after the user confirms; the delete is awaited before the rebind,
                    // so the reloaded grid no longer lists the owner.
                    int ownerId = owner.Dto.Id;
                    await OwnerService.DeleteAsync(ownerId);
                    await _grid.RebindAsync();
                },
                "Delete",
                "Cancel");
        }
    }

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree.
    /// </summary>
    private OwnersGrid _grid;

    private ConfirmationDialog DeleteConfirmationDialog { get; set; }
    
    private IOFACDetailsModal OFACDetailsModal { get; set; }
    
    private IOFACDetailsModalForPass OFACDetailsModalForPass { get; set; }
    
    [CascadingParameter] 
    public DialogFactory Dialogs { get; set; }

    [CascadingParameter]
    public ErrorHandler ErrorHandler { get; set; }    
    
    /// <summary>
    /// Owners without OFAC info open nothing; error or overridden results go to the full details
    /// modal, and all others to the modal for passed checks.
    /// </summary>
    void OnViewOFACDetails(object item)
    {
        if (item is OwnerGridItemViewModel itemViewModel)
        {
            if (itemViewModel.Dto.OFACAccountInfo is not  null)
            {
                if (itemViewModel.Dto.OFACAccountInfo.IsError || itemViewModel.Dto.OFACAccountInfo.IsOverridden)
                {
                    OFACDetailsModal.Show(itemViewModel.Dto.OFACAccountInfo);
                }
                else
                {
                    OFACDetailsModalForPass.Show(itemViewModel.Dto.OFACAccountInfo);
                }
            }
        }
    }

    void OnOverrideOFAC(object item)
    {
        if (item is OwnerGridItemViewModel itemViewModel)
        {
            if (itemViewModel.Dto.OFACAccountInfo is not  null)
            {
                // The view model is asked by owner id; the results modal rendered below reads
                // ViewModel.OFACResultsViewModel.
                ViewModel.ShowOFACResults(itemViewModel.Dto.Id);
            }
        }
    }

    /// <summary>
    /// Shared by add, edit, cancel and the window's VisibleChanged, so a single flag controls the
    /// window.
    /// </summary>
    private void OnAddOwnerModalVisibleChanged(bool isVisible)
    {
        _isAddEditFormVisible = isVisible;
        // Needed because some callers, such as the async void edit handler, run outside Blazor's
        // own event handling.
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Shows a hover tooltip below any element matching #partyNotes.
        builder.OpenComponent<TelerikTooltip>(0);
        builder.AddAttribute(1, "TargetSelector", "#partyNotes");
        builder.AddAttribute(2, "Position", TooltipPosition.Bottom);
        builder.AddAttribute(3, "ShowOn", TooltipShowEvent.Hover);
        builder.CloseComponent();

        // Sequence numbers are literal constants so the diff stays stable between renders.
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "owners");
        builder.AddMarkupContent(8, "<h1>Add Owners</h1>");

        builder.OpenComponent<OwnersGrid>(9);
        builder.AddAttribute(10, "AdditionalFilters", _gridAdditionalFilters);
        // Wrapped as a plain Action, so the grid starts the add without awaiting it.
        builder.AddAttribute(11, "OnItemAdd", new Action(async () => await OnAddOwnerClicked()));
        builder.AddAttribute(12, "HasEmptyStateTemplate", true);
        builder.AddAttribute(13, "Columns", new RenderFragment(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<OwnersGridColumns>(14);
            columnsBuilder.AddAttribute(15, "OnViewOFACResults", new Action<object>(OnViewOFACDetails));
            columnsBuilder.AddAttribute(16, "OnOverrideOFAC", new Action<object>(OnOverrideOFAC));
            columnsBuilder.AddAttribute(17, "OnItemEdit", new Action<object>(OnItemEditAsync));
            columnsBuilder.AddAttribute(18, "OnItemDelete", new Action<object>(OnItemDelete));
            columnsBuilder.CloseComponent();
        }));
        builder.AddAttribute(19, "EmptyGridTemplate", new RenderFragment(emptyBuilder =>
        {
            emptyBuilder.OpenComponent<EmptyGrid>(20);
            emptyBuilder.AddAttribute(21, "Description", "No owners added yet");
            emptyBuilder.AddAttribute(22, "ButtonTitle", "Add Owner");
            emptyBuilder.AddAttribute(23, "OnClick", new Action(async () => await OnAddOwnerClicked()));
            emptyBuilder.CloseComponent();
        }));
        // Fills _grid after render, which the rebind calls rely on.
        builder.AddComponentReferenceCapture(24, value => _grid = (OwnersGrid)value);
        builder.CloseComponent();

        builder.OpenComponent<ConfirmationDialog>(26);
        builder.AddComponentReferenceCapture(27, value => DeleteConfirmationDialog = (ConfirmationDialog)value);
        builder.CloseComponent();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "owners-button-container");
        builder.OpenComponent<TelerikButton>(32);
        builder.AddAttribute(33, "Rounded", "full");
        builder.AddAttribute(34, "ThemeColor", "primary");
        // An EventCallback re-renders this component after the handler completes.
        builder.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddOwnerClicked));
        builder.AddAttribute(36, "ChildContent", new RenderFragment(contentBuilder =>
        {
            contentBuilder.AddContent(37, "Add Owner");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<TelerikWindow>(39);
        builder.AddAttribute(40, "Width", "600px");
        builder.AddAttribute(41, "Centered", true);
        builder.AddAttribute(42, "Modal", true);
        builder.AddAttribute(43, "Draggable", false);
        builder.AddAttribute(44, "Resizable", false);
        builder.AddAttribute(45, "Height", "calc(100% - 200px)");
        // Visible flows in one way, and VisibleChanged writes the window's own close back into the
        // flag.
        builder.AddAttribute(46, "Visible", _isAddEditFormVisible);
        builder.AddAttribute(47, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnAddOwnerModalVisibleChanged));
        builder.AddAttribute(48, "WindowTitle", new RenderFragment(titleBuilder =>
        {
            // The title comes from the model the factory built for the current add or edit.
            titleBuilder.AddContent(49, Owner.Title);
        }));
        builder.AddAttribute(50, "WindowActions", new RenderFragment(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<WindowAction>(51);
            actionsBuilder.AddAttribute(52, "Name", "Close");
            actionsBuilder.CloseComponent();
        }));
        builder.AddAttribute(53, "WindowContent", new RenderFragment(contentBuilder =>
        {
            contentBuilder.OpenComponent<OwnerCreateOrEdit>(54);
            // Closing the form hides the window, while saving only refreshes it and the grid.
            contentBuilder.AddAttribute(55, "OnClose", new Action(OnAddOwnerCancel));
            contentBuilder.AddAttribute(56, "OnSave", new Action(OnOwnerAddedAsync));
            contentBuilder.AddAttribute(57, "Owner", Owner);
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<OFACResultsModal>(59);
        // The results modal receives its state from the view model, not from this component.
        builder.AddAttribute(60, "ViewModel", ViewModel.OFACResultsViewModel);
        builder.CloseComponent();

        builder.OpenComponent<OFACDetailsModal>(62);
        // Captured through interfaces, so OnViewOFACDetails calls Show on them without the
        // concrete component types.
        builder.AddComponentReferenceCapture(63, value => OFACDetailsModal = (IOFACDetailsModal)value);
        builder.CloseComponent();

        builder.OpenComponent<OFACDetailsModalForPass>(65);
        builder.AddComponentReferenceCapture(66, value => OFACDetailsModalForPass = (IOFACDetailsModalForPass)value);
        builder.CloseComponent();
    }
}
