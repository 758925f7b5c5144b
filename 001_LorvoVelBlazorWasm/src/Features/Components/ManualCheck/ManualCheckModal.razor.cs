/*
 * Renders a modal window for creating and printing a manual check, built directly with
 * RenderTreeBuilder calls. An injected ManualCheckViewModel holds all form state, the visibility
 * and loading flags and the EditContext. Every input reads its value from the view model and
 * writes back through a ValueChanged callback, and FluentValidation checks the result. On
 * initialization the component checks the current user's permissions and hands its StateHasChanged
 * to the view model. Show opens the window and then loads data; closing through the window's Close
 * action or Cancel resets the view model.
 */
using AutoMapper;
using Blazored.FluentValidation;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.ManualCheck.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.OFAC;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Validation;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.UserGroup;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.ManualCheck;

public class ManualCheckModal : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to every element this component emits itself, including those
    /// written as raw markup strings, so style rules keyed on that attribute match them.
    /// </summary>
    private const string ScopeId = "b-a5x32d2oji";

    [Inject] public UsersService UsersService { get; set; }
    [Inject] private ManualCheckViewModel ViewModel { get; set; }
    /// <summary>
    /// Stays false, its default, until CheckPermissions completes in OnInitializedAsync. If the
    /// window is visible and not loading during that time, it shows the no-permission message.
    /// </summary>
    public bool IsUserHavePermission { get; set; }
    /// <summary>
    /// Set by the component reference captures in BuildRenderTree, so it is null until the first
    /// render has run.
    /// </summary>
    private IOFACDetailsModal OFACDetailsModal { get; set; }
    private IOFACDetailsModalForPass OFACDetailsModalForPass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A fixed-width, centered, modal window whose height is the viewport minus 250px. Visible
        // is bound to ViewModel.IsVisible, and every visibility change from the window passes
        // through VisibleChanged.
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddAttribute(1, "Width", "800px");
        builder.AddAttribute(2, "Centered", true);
        builder.AddAttribute(3, "Modal", true);
        builder.AddAttribute(4, "Draggable", false);
        builder.AddAttribute(5, "Resizable", false);
        builder.AddAttribute(6, "Height", "calc(100% - 250px)");
        builder.AddAttribute(7, "Visible", ViewModel.IsVisible);
        builder.AddAttribute(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChanged));
        builder.AddAttribute(9, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Create Manual Check")));
        // Close is the only window action; clicking it raises VisibleChanged with false, which
        // resets the view model.
        builder.AddAttribute(10, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(0);
            actions.AddAttribute(1, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddAttribute(11, "WindowContent", (RenderFragment)BuildWindowContent);
        builder.CloseComponent();

        // The OFAC modals are siblings of the window rather than children, so they stay in the
        // tree whether or not the window is shown. The results modal is driven by the view model's
        // own OFACResultsViewModel.
        builder.OpenComponent<OFACResultsModal>(12);
        builder.AddAttribute(13, "ViewModel", ViewModel.OFACResultsViewModel);
        builder.CloseComponent();

        builder.OpenComponent<OFACDetailsModal>(14);
        builder.AddComponentReferenceCapture(15, value => OFACDetailsModal = (IOFACDetailsModal)value);
        builder.CloseComponent();

        builder.OpenComponent<OFACDetailsModalForPass>(16);
        builder.AddComponentReferenceCapture(17, value => OFACDetailsModalForPass = (IOFACDetailsModalForPass)value);
        builder.CloseComponent();
    }

    private void BuildWindowContent(RenderTreeBuilder builder)
    {
        // Returns early, so neither the form nor the footer buttons render while loading.
        if (ViewModel.IsLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
            builder.AddAttribute(2, ScopeId);
            builder.OpenComponent<TelerikLoader>(3);
            builder.AddAttribute(4, "Visible", ViewModel.IsLoading);
            builder.AddAttribute(5, "Size", "lg");
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // Permission is checked only after loading, so a loading spinner takes precedence over the
        // no-permission message.
        if (!IsUserHavePermission)
        {
            builder.AddMarkupContent(6, $"<div class=\"modal-form-content\" {ScopeId}>You do not have permission to print a manual check.</div>");
            return;
        }

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "modal-form-content");
        builder.AddAttribute(9, ScopeId);
        builder.OpenComponent<TelerikForm>(10);
        // The form receives the view model's EditContext, so the validator and every validation
        // message share that one context.
        builder.AddAttribute(11, "Model", (object)ViewModel);
        builder.AddAttribute(12, "EditContext", ViewModel.EditContext);
        builder.AddAttribute(13, "FormValidation", (RenderFragment)(validation =>
        {
            // Blazored's validator attaches to the cascaded EditContext and validates the model
            // with a FluentValidation validator for its type.
            validation.OpenComponent<FluentValidationValidator>(0);
            validation.CloseComponent();
        }));
        builder.AddAttribute(14, "FormItems", (RenderFragment)BuildFormItems);
        // An empty FormButtons fragment replaces the form's own button area, so the only actions
        // are the ones in the footer below.
        builder.AddAttribute(15, "FormButtons", (RenderFragment)(buttons => { }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "modal-form-footer");
        builder.AddAttribute(18, ScopeId);
        builder.OpenComponent<NavLink>(19);
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(21, "class", "btn btn-link primary-link");
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();
        builder.OpenComponent<TelerikButton>(23);
        builder.AddAttribute(24, "Rounded", "full");
        builder.AddAttribute(25, "ThemeColor", "primary");
        // Print goes straight to the view model's handler and does not go through a form submit.
        builder.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.PrintManualCheck));
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Print Manual Check")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildFormItems(RenderTreeBuilder builder)
    {
        // Layout in two columns: items with ColSpan 2 (department and the checkbox) take a full
        // row. Every other item takes one column, pairing account with farm, the two names, date
        // with amount, and vendor with invoice number.
        builder.OpenComponent<FormGroup>(0);
        builder.AddAttribute(1, "Columns", 2);
        builder.AddAttribute(2, "ColumnSpacing", "15px");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(group =>
        {
            AddFormItem(group, "DepartmentId", 2, "mt-3", item =>
            {
                AddLabel(item, "department", "Department *");
                item.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
                item.AddAttribute(2, "Data", ViewModel.Departments);
                item.AddAttribute(3, "TextField", "Name");
                item.AddAttribute(4, "ValueField", "Id");
                // The change handler and the item renderer both come from DropDownDisableHelper
                // and are typed for BankDto items. Value and ValueChanged are bound separately
                // from these two.
                item.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                item.AddAttribute(6, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                item.AddAttribute(7, "Id", "department");
                item.AddAttribute(8, "Value", ViewModel.DepartmentId);
                item.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                // ValueExpression identifies the bound property, so validation messages for
                // DepartmentId reach this input.
                item.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                item.CloseComponent();
                AddValidationMessage(item, () => ViewModel.DepartmentId);
            });

            AddFormItem(group, "AccountId", null, null, item =>
            {
                AddLabel(item, "account", "Account");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "account");
                item.AddAttribute(3, "Id", "account");
                item.AddAttribute(4, "IgnoreStatus", (bool?)false);
                item.AddAttribute(5, "Placeholder", "(All)");
                item.AddAttribute(6, "SelectedId", ViewModel.AccountId);
                // The account id arrives as a non-nullable int through SelectedIdChanged.
                item.AddAttribute(7, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
                item.AddAttribute(8, "DepartmentId", ViewModel.DepartmentId);
                // If the account autocomplete raises DepartmentIdChanged, the value is written to
                // the same DepartmentId the department dropdown shows.
                item.AddAttribute(9, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                item.CloseComponent();
                AddValidationMessage(item, () => ViewModel.AccountId);
            });

            AddFormItem(group, "FarmId", null, null, item =>
            {
                AddLabel(item, "farm", "Farm");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "farm");
                item.AddAttribute(3, "Id", "farm");
                // The farm lookup is filtered by the chosen account, and CanChooseFarm from the
                // view model decides whether it is enabled.
                item.AddAttribute(4, "AccountId", (int?)ViewModel.AccountId);
                item.AddAttribute(5, "Enabled", ViewModel.CanChooseFarm);
                // Selecting a farm fires two callbacks: the whole item goes to
                // FarmAutocompleteItemChanged on the view model, and the nullable id is written to
                // FarmId.
                item.AddAttribute(6, "SelectedItemChanged", EventCallback.Factory.Create<AutocompleteItemDto>(this, ViewModel.FarmAutocompleteItemChanged));
                item.AddAttribute(7, "SelectedIdNullable", ViewModel.FarmId);
                item.AddAttribute(8, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
                item.CloseComponent();
                AddValidationMessage(item, () => ViewModel.FarmId);
            });

            AddFormItem(group, "AccountName", null, null, item =>
            {
                AddLabel(item, "AccountName", "Account Name *");
                AddTextBox(item, "AccountName", ViewModel.AccountName, value => ViewModel.AccountName = value, () => ViewModel.AccountName);
                AddValidationMessage(item, () => ViewModel.AccountName);
            });

            AddFormItem(group, "FarmName", null, null, item =>
            {
                AddLabel(item, "FarmName", "Farm Name");
                AddTextBox(item, "FarmName", ViewModel.FarmName, value => ViewModel.FarmName = value, () => ViewModel.FarmName);
                AddValidationMessage(item, () => ViewModel.FarmName);
            });

            AddFormItem(group, "Date", null, null, item =>
            {
                AddLabel(item, "Date", "Date *");
                item.OpenComponent<TelerikDatePicker<DateTime>>(1);
                item.AddAttribute(2, "Id", "Date");
                // Display format only; the bound value remains a DateTime, including its time
                // part.
                item.AddAttribute(3, "Format", "MM/dd/yyyy");
                item.AddAttribute(4, "Value", ViewModel.Date);
                item.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => ViewModel.Date = value));
                item.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.Date));
                item.CloseComponent();
                AddValidationMessage(item, () => ViewModel.Date);
            });

            AddFormItem(group, "Amount", null, null, item =>
            {
                AddLabel(item, "amount", "Amount *");
                item.OpenComponent<TelerikNumericTextBox<decimal>>(1);
                // Input is limited to non-negative values with two decimals and shown as currency.
                // For example, 1234.5 displays as $1,234.50 under an en-US culture.
                item.AddAttribute(2, "Min", 0m);
                item.AddAttribute(3, "Id", "amount");
                item.AddAttribute(4, "Decimals", 2);
                item.AddAttribute(5, "Format", "C2");
                item.AddAttribute(6, "Value", ViewModel.Amount);
                item.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ViewModel.Amount = value));
                item.AddAttribute(8, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.Amount));
                item.CloseComponent();
                AddValidationMessage(item, () => ViewModel.Amount);
            });

            AddFormItem(group, null, 2, null, item =>
            {
                // The checkbox comes before its label, which uses the checkbox label class instead
                // of the default form label class.
                item.OpenComponent<TelerikCheckBox<bool>>(0);
                item.AddAttribute(1, "Id", "RealEstate");
                item.AddAttribute(2, "Value", ViewModel.RealEstate);
                item.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ViewModel.RealEstate = value));
                item.AddAttribute(4, "ValueExpression", (Expression<Func<bool>>)(() => ViewModel.RealEstate));
                item.CloseComponent();
                AddLabel(item, "RealEstate", "Real Estate Escrow", "k-checkbox-label");
            });

            AddFormItem(group, "VendorId", null, null, item =>
            {
                AddLabel(item, "vendor", "Pay to the order of *");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "namedParty");
                item.AddAttribute(3, "Id", "owner");
                item.AddAttribute(4, "SelectedId", ViewModel.VendorId);
                item.AddAttribute(5, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.VendorId = value));
                item.CloseComponent();
                AddValidationMessage(item, () => ViewModel.VendorId);
            });

            AddFormItem(group, "InvoiceNumber", null, null, item =>
            {
                AddLabel(item, "InvoiceNumber", "Invoice Number");
                AddTextBox(item, "InvoiceNumber", ViewModel.InvoiceNumber, value => ViewModel.InvoiceNumber = value, () => ViewModel.InvoiceNumber);
                AddValidationMessage(item, () => ViewModel.InvoiceNumber);
            });

            // No Field name is given, so this item is tied to its field only through the
            // template's bindings and validation message.
            AddFormItem(group, null, null, null, item =>
            {
                AddLabel(item, "Description", "Description *");
                item.OpenComponent<TelerikTextArea>(1);
                item.AddAttribute(2, "AutoSize", true);
                item.AddAttribute(3, "PlaceHolder", "Description *");
                item.AddAttribute(4, "Value", ViewModel.Description);
                item.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.Description = value));
                item.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.Description));
                item.CloseComponent();
                AddValidationMessage(item, () => ViewModel.Description);
            });
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each optional argument left null omits its attribute, leaving the FormItem's own default for
    /// that parameter. Sequence numbers are fixed for each attribute, so skipped ones leave gaps,
    /// which is acceptable for diffing.
    /// </summary>
    private static void AddFormItem(RenderTreeBuilder builder, string field, int? colSpan, string cssClass, RenderFragment template)
    {
        builder.OpenComponent<FormItem>(0);
        if (cssClass != null)
        {
            builder.AddAttribute(1, "class", cssClass);
        }
        if (field != null)
        {
            builder.AddAttribute(2, "Field", field);
        }
        if (colSpan.HasValue)
        {
            builder.AddAttribute(3, "ColSpan", colSpan.Value);
        }
        builder.AddAttribute(4, "Template", template);
        builder.CloseComponent();
    }

    private static void AddLabel(RenderTreeBuilder builder, string forId, string text, string cssClass = "k-label k-form-label")
    {
        // Written as raw markup so the scope attribute can sit on the label. The text and ids are
        // inserted into it as given.
        builder.AddMarkupContent(0, $"<label class=\"{cssClass}\" for=\"{forId}\" {ScopeId}>{text}</label>");
    }

    /// <summary>
    /// An instance method because EventCallback.Factory.Create needs this component as receiver, so
    /// the callback re-renders it after each change.
    /// </summary>
    private void AddTextBox(RenderTreeBuilder builder, string id, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenComponent<TelerikTextBox>(0);
        builder.AddAttribute(1, "Id", id);
        builder.AddAttribute(2, "Value", value);
        builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddAttribute(4, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// TValue is inferred from the expression; for example, () =&gt; ViewModel.DepartmentId gives a
    /// message typed for int?.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<TelerikValidationMessage<TValue>>(0);
        builder.AddAttribute(1, "For", field);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Permission is awaited before the view model gets the re-render delegate, so
        // view-model-triggered renders before that point go nowhere new.
        IsUserHavePermission = await CheckPermissions();
        ViewModel.StateHasChanged = this.StateHasChanged;
        await base.OnInitializedAsync();
    }

    public async Task<bool> CheckPermissions()
    {
        var currentUser = await UsersService.GetCurrentUser();
        // A null anywhere along the user, group or permission list chain gives null and thus
        // false; a permission whose Id matches grants access.
        var result = currentUser?.UserGroup?.PermissionDtos?.FirstOrDefault(x => x.Id.Equals(304)); //Print manual check
        return result != null;
    }

    private void VisibleChanged(bool visible)
    {
        // Opening only sets the flag; state is reset solely on close, so the next opening starts
        // from SetDefault.
        ViewModel.IsVisible = visible;

        if (!visible)
        {
            ViewModel.SetDefault();
        }
    }

    public void Cancel()
    {
        // Takes the same path as the window's Close action, so cancelling also resets the form.
        VisibleChanged(false);
    }

    public async void Show()
    {
        // The component re-renders as visible before InitializeAsync is awaited, so the window
        // appears before the data load finishes.
        VisibleChanged(true);
        this.StateHasChanged();

        await ViewModel.InitializeAsync();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        // Passes the view model together with the names of its selected-value and list properties
        // as strings.
        DropDownDisableHelper.OnDropDownChange<ManualCheckViewModel>(ViewModel, valueId, "DepartmentId", "Departments");

    }

    private void OnOverrideOFAC(object item)
    {
        // Acts only when the argument is a ManualCheckViewModel with a non-null
        // OFACResultsViewModel. It then asks this view model to show OFAC results for that model's
        // account and vendor ids; any other argument, including null, does nothing.
        var otherResultsModel = item as ManualCheckViewModel;

        if (otherResultsModel?.OFACResultsViewModel != null)
        {
            ViewModel.ShowOFACResults(otherResultsModel.AccountId, otherResultsModel.VendorId);
        }
    }
}
