/*
 * Builds the grain sales commitment window as a hand-written render tree over an injected view
 * model that holds all form values, lookup lists, the loading flag and the preview list. Show
 * loads the view model and then opens the window. The view model's PropertyChanged event
 * re-renders the component, so async work in the view model shows up without explicit calls from
 * here. Render methods pass the view model references to the child grids, dialogs, autocomplete
 * and the inventory-adjust modal, so the view model can drive them. Closing through any path ends
 * in VisibleChanged(false), which resets the view model with SetDefaults.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Components.SalesCommitment.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.InventoryDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using ContextMenuComponent = LorvoVel.BlazorWasm.Shared.Components.ContextMenu.ContextMenu;

namespace LorvoVel.BlazorWasm.Features.Components.SalesCommitment;

/// <summary>
/// A plain ComponentBase with no markup file: every element comes from BuildRenderTree, and every
/// input writes straight back to a view model property through its ValueChanged or
/// SelectedIdChanged callback.
/// </summary>
public class AddSalesCommitmentsModal : ComponentBase
{
    /// <summary>
    /// Single source of state for the window: form fields, lookup lists, IsLoading, CanSave, the
    /// preview list and the captured child component references all live here, so resetting it
    /// resets the whole window.
    /// </summary>
    [Inject] private AddSalesCommitmentsViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Any property change raised by the view model re-renders the window, which is how loading
        // spinners, list refreshes and enabled states follow async work started elsewhere.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
    }

    /// <summary>
    /// Saves through the view model and then runs Close. Close only prompts when CommitmentsList
    /// still has entries at that point, so whether a prompt appears after saving depends on what
    /// OnConfirmCommitments leaves in that list.
    /// </summary>
    public async void OnConfirmCommitments()
    {
        await ViewModel.OnConfirmCommitments();
        Close();
        StateHasChanged();
    }

    /// <summary>
    /// Same save as Confirm Commit, but keeps the window open and awaits RefreshAfterConfirmCommit
    /// so the grids and lists reflect the saved commitments before the next entry.
    /// </summary>
    public async void OnConfirmCommitmentsAndAddAnother()
    {
        await ViewModel.OnConfirmCommitments();
        await ViewModel.RefreshAfterConfirmCommit();
        StateHasChanged();
    }

    /// <summary>
    /// Used by the title-bar close action, the Cancel button and the confirm path. With preview
    /// entries present it asks before discarding them, and then hiding only happens inside the
    /// dialog's Proceed callback; without any it hides at once.
    /// </summary>
    public void Close()
    {
        if (ViewModel.CommitmentsList.Count > 0)
            ViewModel.CancelConfirmationDialog.Show("Abandon commitment(s)?","Do you want to leave this screen and abandon the commit(s)?", async () =>
            {
                // Proceed resets the view model and hides the window. VisibleChanged(false) calls
                // SetDefaults again, so the reset runs twice on this path.
                ViewModel.SetDefaults();
                VisibleChanged(false);
            }, "Proceed", "Cancel");
        else
            VisibleChanged(false);
    }

    /// <summary>
    /// InitializeAsync is awaited before the window becomes visible, so the first visible render
    /// already has the departments, officers and other lookups the view model loads.
    /// </summary>
    public async void Show()
    {
        await ViewModel.InitializeAsync();
        VisibleChanged(true);
        StateHasChanged();
    }

    /// <summary>
    /// Bound to the TelerikWindow Visible parameter. Only Show and VisibleChanged change it.
    /// </summary>
    private bool IsVisible { get; set; }

    /// <summary>
    /// Every hide goes through here, including the window's own VisibleChanged callback, so
    /// SetDefaults always runs when the window closes. Showing does not reset anything.
    /// </summary>
    private void VisibleChanged(bool visible)
    {
        if (!visible)
            ViewModel.SetDefaults();

        IsVisible = visible;
    }

    private void OnDepartmentDropDownChange(Object valueId)
    {
        // Hands the shared dropdown helper the view model, the picked value and two property names
        // as strings. nameof covers DepartmentId, but "Departments" is a literal, so renaming that
        // list in the view model must be mirrored here by hand.
        DropDownDisableHelper.OnDropDownChange<BlazorWasm.Features.Components.SalesCommitment.ViewModels.AddSalesCommitmentsViewModel>(this.ViewModel, valueId, nameof(this.ViewModel.DepartmentId), "Departments");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Modal, centered and fixed-size window. Its height is the viewport minus 200px, so the
        // content area has to scroll for long farm lists.
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddAttribute(1, "Width", "980px");
        builder.AddAttribute(2, "Centered", true);
        builder.AddAttribute(3, "Modal", true);
        builder.AddAttribute(4, "Draggable", false);
        builder.AddAttribute(5, "Resizable", false);
        builder.AddAttribute(6, "Height", "calc(100% - 200px)");
        builder.AddAttribute(7, "Visible", IsVisible);
        // Routes the window's own visibility changes into VisibleChanged, so closing from inside
        // the Telerik window also resets the view model.
        builder.AddAttribute(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(VisibleChanged)));
        builder.AddAttribute(9, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Add Sales Commitments")));
        // Replaces the default close button with a custom Close action whose click goes to Close,
        // so the title-bar X gets the same abandon prompt as the Cancel button.
        builder.AddAttribute(10, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(0);
            actions.AddAttribute(1, "Name", "Close");
            actions.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Close)));
            actions.CloseComponent();
        }));
        builder.AddAttribute(11, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();

        // The inventory-adjust modal sits beside the window, not inside it, so it exists even
        // while the window content shows the loader. Its InventoryUpdated callback goes straight
        // to the view model.
        builder.OpenComponent<AdjustActualInventoryModal>(12);
        builder.AddAttribute(13, "InventoryUpdated", EventCallback.Factory.Create<bool>(this, new Action<bool>(ViewModel.InventoryUpdated)));
        // The captured reference is stored on the view model, which lets view model code reach the
        // adjust modal without going through this component.
        builder.AddComponentReferenceCapture(14, reference => ViewModel.AdjustActualInventoryModal = (AdjustActualInventoryModal)reference);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        // While loading, only a centered large loader renders and the method returns early. The
        // form, footer and both confirmation dialogs are absent, so their captured references are
        // only set once loading has finished.
        if (ViewModel.IsLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
            builder.OpenComponent<TelerikLoader>(2);
            builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
            builder.AddAttribute(4, "Size", "lg");
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "modal-form-content");

        // Each child render method starts its sequence numbers at 0. Wrapping it in a region gives
        // it its own sequence space, so those numbers cannot clash with the ones used here.
        builder.OpenRegion(7);
        RenderSelectionForm(builder);
        builder.CloseRegion();

        builder.AddMarkupContent(8, "<div class=\"mb-1\">Select the farm you wish to apply this commitment to</div>");

        builder.OpenRegion(9);
        RenderFarmsGrid(builder);
        builder.CloseRegion();

        // The farm-specific entry form and the preview grid appear only after a farm is selected.
        // RenderCommitmentForm reads SelectedFarm.IsProjected and SelectedFarm.FarmId, so
        // SelectedFarm must be set whenever IsFarmSelected is true.
        if (ViewModel.IsFarmSelected)
        {
            builder.OpenRegion(10);
            RenderCommitmentForm(builder);
            builder.CloseRegion();

            builder.AddMarkupContent(11, "<div class=\"mt-2 mb-2\">Preview list of added sales commitments</div>");

            builder.OpenRegion(12);
            RenderCommitmentsGrid(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "modal-form-footer");

        // Cancel runs the same Close as the title-bar action, including the abandon prompt when
        // preview entries exist.
        builder.OpenComponent<TelerikButton>(15);
        builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Close)));
        builder.AddAttribute(17, "Class", "primary-link");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        // Both confirm buttons share CanSave, so they are enabled and disabled together. They
        // differ only in whether the window closes afterwards.
        builder.OpenComponent<TelerikButton>(19);
        builder.AddAttribute(20, "Rounded", "full");
        builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnConfirmCommitments)));
        builder.AddAttribute(22, "class", "primary-transparent");
        builder.AddAttribute(23, "Enabled", ViewModel.CanSave);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Confirm Commit")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(25);
        builder.AddAttribute(26, "Rounded", "full");
        builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnConfirmCommitmentsAndAddAnother)));
        builder.AddAttribute(28, "ThemeColor", "primary");
        builder.AddAttribute(29, "Enabled", ViewModel.CanSave);
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Confirm Commit and Add Another")));
        builder.CloseComponent();

        builder.CloseElement();

        // Two separate ConfirmationDialog instances, one for deleting preview rows and one for
        // abandoning. Each reference is written into its own view model property on render, and
        // Close uses CancelConfirmationDialog.
        builder.OpenComponent<ConfirmationDialog>(31);
        builder.AddComponentReferenceCapture(32, reference => ViewModel.DeleteConfirmationDialog = (ConfirmationDialog)reference);
        builder.CloseComponent();

        builder.OpenComponent<ConfirmationDialog>(33);
        builder.AddComponentReferenceCapture(34, reference => ViewModel.CancelConfirmationDialog = (ConfirmationDialog)reference);
        builder.CloseComponent();
    }

    private void RenderSelectionForm(RenderTreeBuilder builder)
    {
        // The top form binds to the view model without an EditContext or validator of its own. Its
        // TelerikValidationMessage elements therefore show only messages raised on whatever edit
        // context the form builds from this model.
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "Model", ViewModel);
        builder.AddAttribute(2, "FormItems", (RenderFragment)(items =>
        {
            items.OpenComponent<FormGroup>(0);
            items.AddAttribute(1, "Columns", 3);
            items.AddAttribute(2, "ColumnSpacing", "15px");
            items.AddAttribute(3, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(0);
                group.AddAttribute(1, "ColSpan", 2);
                group.AddAttribute(2, "Field", "DepartmentId");
                group.AddAttribute(3, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department *</label>");
                    item.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
                    item.AddAttribute(2, "Data", ViewModel.Departments);
                    item.AddAttribute(3, "TextField", "Name");
                    item.AddAttribute(4, "ValueField", "Id");
                    // OnChange fires in addition to ValueChanged. ValueChanged stores
                    // DepartmentId, and OnChange then hands the value to the shared dropdown
                    // helper.
                    item.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, new Action<object>(OnDepartmentDropDownChange)));
                    // The same helper supplies per-item render settings for the department list,
                    // applied to every BankDto row as it is drawn.
                    item.AddAttribute(6, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                    item.AddAttribute(7, "Id", "department");
                    item.AddAttribute(8, "Value", ViewModel.DepartmentId);
                    item.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                    item.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    item.CloseComponent();
                    AddValidationMessage(item, 11, () => ViewModel.DepartmentId);
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(4);
                group.AddAttribute(5, "ColSpan", 2);
                group.AddAttribute(6, "Field", "SecurityId");
                group.AddAttribute(7, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"security\">Security *</label>");
                    // The security list is filtered by the chosen department and a fixed
                    // SecurityType of 3. A department change reaches the autocomplete on the next
                    // render through its DepartmentId parameter.
                    item.OpenComponent<Autocomplete>(1);
                    item.AddAttribute(2, "RouteEntity", "security");
                    item.AddAttribute(3, "Id", "security");
                    item.AddAttribute(4, "DepartmentId", ViewModel.DepartmentId);
                    item.AddAttribute(5, "SecurityType", (int?)3);
                    item.AddAttribute(6, "SelectedId", ViewModel.SecurityId);
                    item.AddAttribute(7, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SecurityId = value));
                    item.CloseComponent();
                    AddValidationMessage(item, 8, () => ViewModel.SecurityId);
                }));
                group.CloseComponent();

                // An empty one-column cell that pads the three-column group, so the fields after
                // it start on a fresh row.
                group.AddMarkupContent(8, "<div class=\"k-colspan-1\"></div>");

                group.OpenComponent<FormItem>(9);
                group.AddAttribute(10, "Field", "SelectedOfficer");
                group.AddAttribute(11, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"security\">Officer</label>");
                    // Officer is a non-nullable int. While SelectedOfficer holds 0, the dropdown
                    // shows its DefaultText "All" instead of an officer.
                    item.OpenComponent<TelerikDropDownList<UserOutDto, int>>(1);
                    item.AddAttribute(2, "Data", ViewModel.Officers);
                    item.AddAttribute(3, "TextField", "Name");
                    item.AddAttribute(4, "ValueField", "Id");
                    // The "All" entry is only display text. The 0 behind it is passed on unchanged
                    // as OfficerId to the account autocomplete below, because (int?)0 is 0, not
                    // null.
                    item.AddAttribute(5, "DefaultText", "All");
                    item.AddAttribute(6, "Id", "officer");
                    item.AddAttribute(7, "Value", ViewModel.SelectedOfficer);
                    item.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SelectedOfficer = value));
                    item.AddAttribute(9, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedOfficer));
                    item.AddAttribute(10, "DropDownListSettings", (RenderFragment)RenderAutoHeightPopupSettings);
                    item.CloseComponent();
                    AddValidationMessage(item, 11, () => ViewModel.SelectedOfficer);
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(12);
                group.AddAttribute(13, "Field", "SelectedAccount");
                group.AddAttribute(14, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account *</label>");
                    // Accounts come from the with-yields route, narrowed by security, department
                    // and officer, with Projected set to true.
                    item.OpenComponent<Autocomplete>(1);
                    item.AddAttribute(2, "RouteEntity", "account/with-yields");
                    item.AddAttribute(3, "Id", "account");
                    item.AddAttribute(4, "SecurityId", (int?)ViewModel.SecurityId);
                    item.AddAttribute(5, "DepartmentId", ViewModel.DepartmentId);
                    item.AddAttribute(6, "OfficerId", (int?)ViewModel.SelectedOfficer);
                    // The account box stays disabled until a security is chosen (SecurityId above
                    // 0), so a security must be picked first.
                    item.AddAttribute(7, "Enabled", ViewModel.SecurityId > 0);
                    item.AddAttribute(8, "Projected", (bool?)true);
                    // Two callbacks fire on a pick: SelectedItemChanged passes the whole item to
                    // OnAccountChange, and SelectedIdChanged stores the id in SelectedAccount.
                    item.AddAttribute(9, "SelectedItemChanged", EventCallback.Factory.Create<AutocompleteItemDto>(this, new Action<AutocompleteItemDto>(ViewModel.OnAccountChange)));
                    item.AddAttribute(10, "SelectedId", ViewModel.SelectedAccount);
                    item.AddAttribute(11, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SelectedAccount = value));
                    // The autocomplete instance is handed to the view model as AutoCompleteRef, so
                    // view model code can act on the account box directly.
                    item.AddComponentReferenceCapture(12, reference => ViewModel.AutoCompleteRef = (Autocomplete)reference);
                    item.CloseComponent();
                    AddValidationMessage(item, 13, () => ViewModel.SelectedAccount);
                }));
                group.CloseComponent();
            }));
            items.CloseComponent();
        }));
        // An empty FormButtons fragment replaces Telerik's default submit button, so this form
        // never submits. Values reach the view model only through the per-field callbacks.
        builder.AddAttribute(3, "FormButtons", (RenderFragment)(buttons => { }));
        builder.CloseComponent();
    }

    private void RenderFarmsGrid(RenderTreeBuilder builder)
    {
        // Farms for the chosen account, one selectable row at a time. Selection is two-way bound
        // to ViewModel.SelectedItems.
        builder.OpenComponent<TelerikGrid<FarmWithYieldDto>>(0);
        builder.AddAttribute(1, "Width", "100%");
        builder.AddAttribute(2, "FilterMode", GridFilterMode.None);
        builder.AddAttribute(3, "Sortable", false);
        builder.AddAttribute(4, "Pageable", false);
        builder.AddAttribute(5, "SelectionMode", GridSelectionMode.Single);
        builder.AddAttribute(6, "ScrollMode", GridScrollMode.Scrollable);
        // Data comes only from ViewModel.ReadItems through OnRead. Filtering, sorting and paging
        // are off, and PageSize is 999 for the single read.
        builder.AddAttribute(7, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, new Func<GridReadEventArgs, Task>(ViewModel.ReadItems)));
        builder.AddAttribute(8, "PageSize", 999);
        builder.AddAttribute(9, "Resizable", true);
        builder.AddAttribute(10, "SelectedItems", ViewModel.SelectedItems);
        builder.AddAttribute(11, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<FarmWithYieldDto>>(this, value => ViewModel.SelectedItems = value));
        builder.AddAttribute(12, "GridColumns", (RenderFragment)(columns =>
        {
            // The checkbox column has SelectAll disabled, and with single selection mode, ticking
            // one farm clears any other.
            columns.OpenComponent<GridCheckboxColumn>(0);
            columns.AddAttribute(1, "SelectAll", false);
            columns.AddAttribute(2, "Title", "");
            columns.AddAttribute(3, "Width", "70px");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(4);
            columns.AddAttribute(5, "Field", "farmName");
            columns.AddAttribute(6, "Title", "Farm");
            columns.AddAttribute(7, "Template", (RenderFragment<object>)(context => cell =>
            {
                var farm = context as FarmWithYieldDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, farm.FarmName);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(8);
            columns.AddAttribute(9, "Field", "current");
            columns.AddAttribute(10, "Title", "Current inventory");
            columns.AddAttribute(11, "Width", "160px");
            columns.AddAttribute(12, "Template", (RenderFragment<object>)(context => cell =>
            {
                var farm = context as FarmWithYieldDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, string.Format("{0:#,##0.000}", farm.Current));
                cell.AddContent(2, " ");
                // Projected farms get a "(P)" suffix after the amount. For example, Current 1234.5
                // on a projected farm renders as "1,234.500 (P)", and the same value on an actual
                // farm renders as "1,234.500 ".
                cell.AddContent(3, farm.IsProjected ? "(P)" : "");
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(13);
            columns.AddAttribute(14, "Field", "commited");
            columns.AddAttribute(15, "Title", "Committed");
            columns.AddAttribute(16, "Template", (RenderFragment<object>)(context => cell =>
            {
                var farm = context as FarmWithYieldDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, string.Format("{0:#,##0.000}", farm.Commited));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(17);
            columns.AddAttribute(18, "Field", "unpriced");
            columns.AddAttribute(19, "Title", "Unpriced");
            columns.AddAttribute(20, "Template", (RenderFragment<object>)(context => cell =>
            {
                var farm = context as FarmWithYieldDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, string.Format("{0:#,##0.000}", farm.Unpriced));
                cell.CloseElement();
            }));
            columns.CloseComponent();
        }));
        // The grid reference is stored on the view model as FarmsForCommitmentGrid, letting view
        // model code act on this grid, for example after a refresh.
        builder.AddComponentReferenceCapture(13, reference => ViewModel.FarmsForCommitmentGrid = (TelerikGrid<FarmWithYieldDto>)reference);
        builder.CloseComponent();
    }

    private void RenderCommitmentForm(RenderTreeBuilder builder)
    {
        // Unlike the top form, this form uses the view model's FilterFormEditContext with a
        // FluentValidation validator. Validation state for elevator, location, bushels, price and
        // dates lives in that context, which the view model owns.
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "Model", ViewModel);
        builder.AddAttribute(2, "EditContext", ViewModel.FilterFormEditContext);
        builder.AddAttribute(3, "FormValidation", (RenderFragment)(validation =>
        {
            // FluentValidationValidator picks up a validator for the model type and reports
            // through the form's EditContext. The TelerikValidationMessage for each field reads
            // from there.
            validation.OpenComponent<FluentValidationValidator>(0);
            validation.CloseComponent();
        }));
        builder.AddAttribute(4, "FormItems", (RenderFragment)(items =>
        {
            items.OpenComponent<FormGroup>(0);
            items.AddAttribute(1, "Columns", 3);
            items.AddAttribute(2, "ColumnSpacing", "15px");
            items.AddAttribute(3, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(0);
                group.AddAttribute(1, "ColSpan", 2);
                group.AddAttribute(2, "Field", "SelectedElevator");
                group.AddAttribute(3, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"security\">Elevator *</label>");
                    item.OpenComponent<Autocomplete>(1);
                    // Elevator and delivery location both query the same named-party elevator
                    // vendor route, so one vendor can be chosen for both.
                    item.AddAttribute(2, "RouteEntity", "namedParty/elevatorVendors");
                    item.AddAttribute(3, "Id", "selectedElevator");
                    item.AddAttribute(4, "SelectedId", ViewModel.SelectedElevator);
                    item.AddAttribute(5, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SelectedElevator = value));
                    item.CloseComponent();
                    AddValidationMessage(item, 6, () => ViewModel.SelectedElevator);
                }));
                group.CloseComponent();

                group.AddMarkupContent(4, "<div class=\"k-colspan-1\"></div>");

                group.OpenComponent<FormItem>(5);
                group.AddAttribute(6, "Field", "SelectedDeliveryLocation");
                group.AddAttribute(7, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"selectedDeliveryLocation\">Delivery Location *</label>");
                    item.OpenComponent<Autocomplete>(1);
                    item.AddAttribute(2, "RouteEntity", "namedParty/elevatorVendors");
                    item.AddAttribute(3, "Id", "selectedDeliveryLocation");
                    item.AddAttribute(4, "SelectedId", ViewModel.SelectedDeliveryLocation);
                    item.AddAttribute(5, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SelectedDeliveryLocation = value));
                    item.CloseComponent();
                    AddValidationMessage(item, 6, () => ViewModel.SelectedDeliveryLocation);
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(8);
                group.AddAttribute(9, "Field", "SelectedLocation");
                group.AddAttribute(10, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"selectedLocation\">Inventory Location</label>");
                    // No TextField is set. What the user sees comes entirely from ValueTemplate
                    // and ItemTemplate, while the stored value is the inventory's LocationId.
                    item.OpenComponent<TelerikDropDownList<InventoryOutDto, int?>>(1);
                    item.AddAttribute(2, "Data", ViewModel.Inventories);
                    item.AddAttribute(3, "ValueField", "LocationId");
                    // Projected farms have no actual inventory locations, so the picker is
                    // disabled whenever the selected farm is projected.
                    item.AddAttribute(4, "Enabled", !ViewModel.SelectedFarm.IsProjected);
                    item.AddAttribute(5, "Value", ViewModel.SelectedLocation);
                    item.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.SelectedLocation = value));
                    item.AddAttribute(7, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.SelectedLocation));
                    item.AddAttribute(8, "ValueTemplate", (RenderFragment<InventoryOutDto>)(inventory => value =>
                    {
                        value.AddContent(0, inventory.Location);
                    }));
                    // Each option shows the location name and, beneath it, "beginning / unpriced".
                    // For example, BeginningInventory 5000 and Unpriced 1250.25 render as
                    // "5,000.000 / 1,250.250".
                    item.AddAttribute(9, "ItemTemplate", (RenderFragment<InventoryOutDto>)(inventory => row =>
                    {
                        row.AddContent(0, inventory.Location);
                        row.OpenElement(1, "div");
                        row.AddContent(2, string.Format("{0:#,##0.000}", inventory.BeginningInventory));
                        row.AddContent(3, " / ");
                        row.AddContent(4, string.Format("{0:#,##0.000}", inventory.Unpriced));
                        row.CloseElement();
                    }));
                    item.AddAttribute(10, "DropDownListSettings", (RenderFragment)RenderAutoHeightPopupSettings);
                    item.CloseComponent();
                    AddValidationMessage(item, 11, () => ViewModel.SelectedLocation);
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(11);
                group.AddAttribute(12, "Template", (RenderFragment)(item =>
                {
                    // The Adjust link only appears for a saved farm (FarmId above 0). Otherwise
                    // this form item renders nothing and just holds its grid cell.
                    if (ViewModel.SelectedFarm.FarmId > 0)
                    {
                        item.OpenElement(0, "div");
                        item.AddAttribute(1, "class", "mt-4 pt-2");
                        item.OpenElement(2, "a");
                        item.AddAttribute(3, "class", "general-link");
                        item.AddAttribute(4, "href", "");
                        // Clicking runs ViewModel.OnAdjust. The view model holds the captured
                        // AdjustActualInventoryModal reference, and updates come back through
                        // InventoryUpdated.
                        item.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.OnAdjust)));
                        // The anchor has an empty href. Preventing the default click action keeps
                        // the browser from following it, so only the Blazor handler runs.
                        item.AddEventPreventDefaultAttribute(6, "onclick", true);
                        item.AddContent(7, "Adjust");
                        item.CloseElement();
                        item.CloseElement();
                    }
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(13);
                group.AddAttribute(14, "Field", "Bushels");
                group.AddAttribute(15, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"bushels\">Bushels *</label>");
                    // Bushels allow three decimals and are displayed with thousands separators.
                    // For example, 2500.5 shows as "2,500.500".
                    item.OpenComponent<TelerikNumericTextBox<decimal>>(1);
                    item.AddAttribute(2, "Min", 0m);
                    // The upper limit comes from GetCurrentMaxBushels and is recalculated on every
                    // render, so it follows changes in the selected farm, the location or the
                    // preview list as the view model reports them.
                    item.AddAttribute(3, "Max", ViewModel.GetCurrentMaxBushels());
                    item.AddAttribute(4, "Decimals", 3);
                    item.AddAttribute(5, "Format", "#,##0.000");
                    item.AddAttribute(6, "Id", "bushels");
                    item.AddAttribute(7, "Value", ViewModel.Bushels);
                    item.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ViewModel.Bushels = value));
                    item.AddAttribute(9, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.Bushels));
                    item.CloseComponent();
                    AddValidationMessage(item, 10, () => ViewModel.Bushels);
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(16);
                group.AddAttribute(17, "Field", "Price");
                group.AddAttribute(18, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"price\">Price *</label>");
                    // Price accepts up to four decimals between 0 and 999999999, shown as culture
                    // currency. Under en-US, 3.25 displays as "$3.2500".
                    item.OpenComponent<TelerikNumericTextBox<decimal>>(1);
                    item.AddAttribute(2, "Min", 0m);
                    item.AddAttribute(3, "Max", 999999999m);
                    item.AddAttribute(4, "Decimals", 4);
                    item.AddAttribute(5, "Placeholder", " ");
                    item.AddAttribute(6, "Format", "C4");
                    item.AddAttribute(7, "Id", "price");
                    item.AddAttribute(8, "Value", ViewModel.Price);
                    item.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ViewModel.Price = value));
                    item.AddAttribute(10, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.Price));
                    item.CloseComponent();
                    AddValidationMessage(item, 11, () => ViewModel.Price);
                }));
                group.CloseComponent();

                group.AddMarkupContent(19, "<div class=\"k-colspan-1\"></div>");

                group.OpenComponent<FormItem>(20);
                group.AddAttribute(21, "Field", "SaleDate");
                group.AddAttribute(22, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"saleDate\">Sale Date *</label>");
                    // Sale Date is a full date in month/day/year display format. The month fields
                    // below use the same DateTime type but a coarser calendar.
                    item.OpenComponent<TelerikDatePicker<DateTime>>(1);
                    item.AddAttribute(2, "Id", "saleDate");
                    item.AddAttribute(3, "Format", "MM/dd/yyyy");
                    item.AddAttribute(4, "Value", ViewModel.SaleDate);
                    item.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => ViewModel.SaleDate = value));
                    item.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.SaleDate));
                    item.CloseComponent();
                    AddValidationMessage(item, 7, () => ViewModel.SaleDate);
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(23);
                group.AddAttribute(24, "Field", "DeliveryMonth");
                group.AddAttribute(25, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"deliveryMonth\">Delivery Month *</label>");
                    item.OpenComponent<TelerikDatePicker<DateTime>>(1);
                    // BottomView Year stops the calendar at the month grid, so the user picks a
                    // month rather than a day, and the field displays as abbreviated month and
                    // year.
                    item.AddAttribute(2, "BottomView", CalendarView.Year);
                    item.AddAttribute(3, "Id", "deliveryMonth");
                    item.AddAttribute(4, "Format", "MMM yyyy");
                    item.AddAttribute(5, "Value", ViewModel.DeliveryMonth);
                    item.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => ViewModel.DeliveryMonth = value));
                    item.AddAttribute(7, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.DeliveryMonth));
                    item.CloseComponent();
                    AddValidationMessage(item, 8, () => ViewModel.DeliveryMonth);
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(26);
                group.AddAttribute(27, "Field", "SaleDate");
                group.AddAttribute(28, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"price\">Pay Month *</label>");
                    item.OpenComponent<TelerikDatePicker<DateTime>>(1);
                    item.AddAttribute(2, "BottomView", CalendarView.Year);
                    item.AddAttribute(3, "Id", "deliveryMonth");
                    item.AddAttribute(4, "Format", "MMM yyyy");
                    item.AddAttribute(5, "Value", ViewModel.PayMonth);
                    item.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => ViewModel.PayMonth = value));
                    item.AddAttribute(7, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.PayMonth));
                    item.CloseComponent();
                    AddValidationMessage(item, 8, () => ViewModel.PayMonth);
                }));
                group.CloseComponent();
            }));
            items.CloseComponent();

            items.OpenComponent<FormGroup>(4);
            items.AddAttribute(5, "Columns", 3);
            items.AddAttribute(6, "ColumnSpacing", "15px");
            items.AddAttribute(7, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(0);
                group.AddAttribute(1, "Field", "SendDeliveryToOwner");
                group.AddAttribute(2, "Template", (RenderFragment)(item =>
                {
                    item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"sendDeliveryToOwner\">Send delivery notice to</label>");
                    item.OpenComponent<TelerikCheckBox<bool>>(1);
                    item.AddAttribute(2, "Id", "sendDeliveryToOwner");
                    item.AddAttribute(3, "Value", ViewModel.SendDeliveryToOwner);
                    item.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ViewModel.SendDeliveryToOwner = value));
                    item.AddAttribute(5, "ValueExpression", (Expression<Func<bool>>)(() => ViewModel.SendDeliveryToOwner));
                    item.CloseComponent();
                    item.AddMarkupContent(6, "<label class=\"k-checkbox-label\" for=\"sendDeliveryToOwner\">Owner(s)</label>");
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(3);
                group.AddAttribute(4, "Template", (RenderFragment)(item =>
                {
                    item.OpenComponent<TelerikButton>(0);
                    // Func<Task> makes the EventCallback await OnAddCommitmentToList before the
                    // component re-renders. Adding to the preview list is the view model's job,
                    // including any validation it runs on FilterFormEditContext.
                    item.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.OnAddCommitmentToList)));
                    item.AddAttribute(2, "Rounded", "full");
                    item.AddAttribute(3, "class", "primary-transparent");
                    item.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Add Commit to List")));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(5);
                group.AddAttribute(6, "Field", "SendDeliveryToPrimaryTenant");
                // Spanning all three columns puts the Primary Tenant checkbox on its own row,
                // directly under the Owner(s) checkbox.
                group.AddAttribute(7, "ColSpan", 3);
                group.AddAttribute(8, "Template", (RenderFragment)(item =>
                {
                    item.OpenComponent<TelerikCheckBox<bool>>(0);
                    item.AddAttribute(1, "Id", "sendDeliveryToPrimaryTenant");
                    item.AddAttribute(2, "Value", ViewModel.SendDeliveryToPrimaryTenant);
                    item.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ViewModel.SendDeliveryToPrimaryTenant = value));
                    item.AddAttribute(4, "ValueExpression", (Expression<Func<bool>>)(() => ViewModel.SendDeliveryToPrimaryTenant));
                    item.CloseComponent();
                    item.AddMarkupContent(5, "<label class=\"k-checkbox-label\" for=\"sendDeliveryToPrimaryTenant\">Primary Tenant</label>");
                }));
                group.CloseComponent();
            }));
            items.CloseComponent();
        }));
        builder.AddAttribute(5, "FormButtons", (RenderFragment)(buttons => { }));
        builder.CloseComponent();
    }

    private void RenderCommitmentsGrid(RenderTreeBuilder builder)
    {
        // The preview list uses the shared NorroLin wrapper. Its rows come from ReadCommitmentItems,
        // not from a Data parameter, so the view model decides what the preview grid shows on each
        // read.
        builder.OpenComponent<NorroLin<CommitmentCreateDto>>(0);
        builder.AddAttribute(1, "Pageable", false);
        builder.AddAttribute(2, "FilterMode", GridFilterMode.None);
        builder.AddAttribute(3, "OnReadItems", new Func<GridReadEventArgs, Task>(ViewModel.ReadCommitmentItems));
        builder.AddAttribute(4, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(0);
            columns.AddAttribute(1, "Title", "Farm");
            columns.AddAttribute(2, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as CommitmentCreateDto;
                cell.OpenElement(0, "span");
                // Farm names are looked up by FarmId in FarmsForCommitment. First throws if no
                // farm matches, so every previewed commitment's farm must still be in that list
                // when the grid renders.
                cell.AddContent(1, ViewModel.FarmsForCommitment.First(farm => farm.FarmId == item.FarmId)?.FarmName);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(3);
            columns.AddAttribute(4, "Title", "Bushels");
            columns.AddAttribute(5, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as CommitmentCreateDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, string.Format("{0:#,##0.000}", item.Bushels));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(6);
            columns.AddAttribute(7, "Title", "Price");
            columns.AddAttribute(8, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as CommitmentCreateDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, "$ ");
                cell.AddContent(2, string.Format("{0:#,##0.0000}", item.Price));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(9);
            columns.AddAttribute(10, "Title", "Inventory Location");
            columns.AddAttribute(11, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as CommitmentCreateDto;
                // A positive LocationId picks a lookup list, and anything else renders "No
                // Location". Each branch uses its own sequence numbers (0–1, 2–3, 4), so Blazor
                // can tell the three outputs apart when a row switches branches.
                if (item.LocationId > 0)
                {
                    // The list chosen depends on the IsProjected flag of the row's own farm.
                    // Projected looks the id up as a NamedPartyId in
                    // Locations, and actual looks it up as a LocationId in Inventories, which holds the
                    // selected farm's rows only. An id missing from the chosen list shows no name.
                    if (ViewModel.FarmsForCommitment.FirstOrDefault(farm => farm.FarmId == item.FarmId)?.IsProjected == true)
                    {
                        cell.OpenElement(0, "span");
                        cell.AddContent(1, ViewModel.Locations.FirstOrDefault(location => location.NamedPartyId == item.LocationId)?.Name);
                        cell.CloseElement();
                        return;
                    }

                    cell.OpenElement(2, "span");
                    cell.AddContent(3, ViewModel.Inventories.FirstOrDefault(inventory => inventory.LocationId == item.LocationId)?.Location);
                    cell.CloseElement();
                    return;
                }

                cell.AddMarkupContent(4, "<span>No Location</span>");
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(12);
            columns.AddAttribute(13, "Title", "Delivery Month");
            columns.AddAttribute(14, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as CommitmentCreateDto;
                cell.OpenElement(0, "span");
                // Delivery and pay months show only abbreviated month and four-digit year,
                // matching the month-only pickers above. PayDate is the row's field for the form's
                // Pay Month.
                cell.AddContent(1, item.DeliveryMonth.ToString("MMM yyyy"));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(15);
            columns.AddAttribute(16, "Title", "Pay Month");
            columns.AddAttribute(17, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as CommitmentCreateDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, item.PayDate.ToString("MMM yyyy"));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(18);
            columns.AddAttribute(19, "Width", "46px");
            columns.AddAttribute(20, "Template", (RenderFragment<object>)(context => cell =>
            {
                // Each row gets the shared context menu with the row object and the view model's
                // action list, so row actions such as removal are defined entirely in the view
                // model.
                cell.OpenComponent<ContextMenuComponent>(0);
                cell.AddAttribute(1, "Item", context);
                cell.AddAttribute(2, "Actions", ViewModel.ContextMenuActions);
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        // The preview grid reference is stored as CommitmentsListGrid, so view model code can act
        // on the grid after the list changes.
        builder.AddComponentReferenceCapture(5, reference => ViewModel.CommitmentsListGrid = (NorroLin<CommitmentCreateDto>)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// Static popup settings shared by the officer and inventory dropdowns. An auto height lets the
    /// popup size itself to its items instead of using a fixed height.
    /// </summary>
    private static void RenderAutoHeightPopupSettings(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DropDownListPopupSettings>(0);
        builder.AddAttribute(1, "Height", "auto");
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits a field's validation message bound by expression. It uses two sequence numbers,
    /// sequence and sequence + 1, so a caller passing 11 also takes 12 and must keep that number
    /// free in the same fragment.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<TelerikValidationMessage<TValue>>(sequence);
        // The For expression has to point at the same view model property the input binds through
        // ValueExpression, or the message will not match that field's validation state.
        builder.AddAttribute(sequence + 1, "For", field);
        builder.CloseComponent();
    }
}
