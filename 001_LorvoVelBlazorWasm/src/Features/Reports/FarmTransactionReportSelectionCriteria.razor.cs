/*
 * Builds, in code, a report-criteria form with a department drop-down, officer drop-down, account
 * and G.L. account autocompletes, a start and end date, sort choices, and Cancel, Export and Run
 * Report buttons, all bound to an injected view model. While the view model reports loading, only
 * a spinner is drawn; otherwise a Telerik form is drawn, using the view model's EditContext and
 * FluentValidation. Each input writes back through a ValueChanged callback, and the view model's
 * PropertyChanged event triggers a re-render. A confirmation dialog is drawn in both states, and
 * its instance is handed to the view model.
 */
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

/// <summary>
/// Access to the component is gated on the named authorization policy.
/// </summary>
[Authorize(Policy = "CydeNexUser")]
public class FarmTransactionReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// The view model holds all form state and the component keeps no fields of its own, so every
    /// render reads current values from it.
    /// </summary>
    [Inject]
    private FarmTransactionReportSelectionCriteriaViewModel ViewModel { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Until IsLoading is false, the form and its inputs are left out of the tree entirely.
        if (ViewModel.IsLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
            builder.OpenComponent<TelerikLoader>(2);
            builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
            builder.AddAttribute(4, "Size", "lg");
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<TelerikForm>(5);
            builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            builder.AddAttribute(7, "Model", (object)ViewModel);
            // The FluentValidationValidator placed in FormValidation works against this
            // EditContext, which lets the TelerikValidationMessage entries added by
            // AddValidationMessage show its errors.
            builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
            builder.AddAttribute(9, "FormValidation", (RenderFragment)(validation =>
            {
                validation.OpenComponent<FluentValidationValidator>(0);
                validation.CloseComponent();
            }));
            builder.AddAttribute(10, "FormItems", (RenderFragment)RenderFormItems);
            builder.AddAttribute(11, "FormButtons", (RenderFragment)RenderFormButtons);
            builder.CloseComponent();
        }

        // This sits outside the if/else, so the dialog exists whether or not the view model is
        // loading; the reference capture gives view model code the dialog instance.
        builder.OpenComponent<ConfirmationDialog>(12);
        builder.AddComponentReferenceCapture(13, dialog => ViewModel.ConfirmationDialog = (ConfirmationDialog)dialog);
        builder.CloseComponent();
    }

    /// <summary>
    /// If InitializeAsync yields, Blazor renders once in between, which is when the loader branch
    /// can show. The handler is attached only after initialization, so changes raised inside
    /// InitializeAsync do not call StateHasChanged; the render that follows OnInitializedAsync
    /// picks them up instead.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The bound property and data list are passed by name as strings, so renaming either view
    /// model member means nameof keeps these in step.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId),
            nameof(ViewModel.Departments));
    }

    /// <summary>
    /// Draws a heading label with the view model's Name, then a two-column criteria group, then a
    /// separate two-column Sort group.
    /// </summary>
    private void RenderFormItems(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-content");

        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "k-label k-form-label");
        builder.AddContent(4, ViewModel.Name);
        builder.CloseElement();

        builder.OpenComponent<FormGroup>(5);
        builder.AddAttribute(6, "Columns", 2);
        builder.AddAttribute(7, "ColumnSpacing", "15px");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderCriteriaItems);
        builder.CloseComponent();

        builder.OpenComponent<FormGroup>(9);
        builder.AddAttribute(10, "Columns", 2);
        builder.AddAttribute(11, "ColumnSpacing", "15px");
        builder.AddAttribute(12, "LabelText", "Sort");
        // The Sort group holds a single item that spans both columns.
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(group =>
            AddFormItem(group, 0, "SortIndex", 2, RenderSortOptions)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Sequence numbers step by ten because AddFormItem uses up to four numbers from its base. For
    /// example, OfficerId at 10 uses 10 through 13. The date items pass no column span, so each
    /// takes one column and Start and End sit side by side in the two-column group.
    /// </summary>
    private void RenderCriteriaItems(RenderTreeBuilder builder)
    {
        AddFormItem(builder, 0, "DepartmentId", 2, RenderDepartment);
        AddFormItem(builder, 10, "OfficerId", 2, RenderOfficer);
        AddFormItem(builder, 20, "AccountId", 2, RenderAccount);
        AddFormItem(builder, 30, "GLAccountId", 2, RenderGlAccount);
        AddFormItem(builder, 40, "StartDate", null, RenderStartDate);
        AddFormItem(builder, 50, "EndDate", null, RenderEndDate);
    }

    private void RenderDepartment(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
        // The Value, ValueChanged and ValueExpression trio gives two-way binding. ValueExpression
        // also tells validation which field the input belongs to.
        builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Departments);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
        // Each drop-down item is passed through the shared helper as it renders.
        builder.AddAttribute(6, "OnItemRender",
            new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
        builder.AddAttribute(7, "Id", "department");
        builder.AddAttribute(8, "Value", ViewModel.DepartmentId);
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        builder.CloseComponent();
        // Sequence 11 follows the 1 to 10 used by the drop-down and its attributes.
        AddValidationMessage(builder, 11, () => ViewModel.DepartmentId);
    }

    private void RenderOfficer(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>");
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Officers);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        // With OfficerId null, the list shows "(All)" as its default item.
        builder.AddAttribute(5, "DefaultText", "(All)");
        builder.AddAttribute(6, "Id", "accountOfficer");
        builder.AddAttribute(7, "Value", ViewModel.OfficerId);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
        // The popup height is set to auto so the officer list is not held to a fixed height.
        builder.AddAttribute(10, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(0);
            settings.AddAttribute(1, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        AddValidationMessage(builder, 11, () => ViewModel.OfficerId);
    }

    private void RenderAccount(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
        // The autocomplete receives the current officer and department ids as parameters. It also
        // has a callback that can write DepartmentId back, which then changes the department
        // drop-down on the next render.
        builder.OpenComponent<Autocomplete>(1);
        builder.AddAttribute(2, "RouteEntity", "account");
        builder.AddAttribute(3, "Id", "account");
        builder.AddAttribute(4, "OfficerId", ViewModel.OfficerId);
        builder.AddAttribute(5, "IgnoreStatus", (bool?)true);
        builder.AddAttribute(6, "Placeholder", "(All)");
        builder.AddAttribute(7, "SelectedId", ViewModel.AccountId);
        // SelectedIdChanged is typed int, so this callback always stores a non-null account id.
        builder.AddAttribute(8, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
        builder.AddAttribute(9, "DepartmentId", ViewModel.DepartmentId);
        builder.AddAttribute(10, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.CloseComponent();
        AddValidationMessage(builder, 11, () => ViewModel.AccountId);
    }

    private void RenderGlAccount(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"GLAccountId\">G.L. Account</label>");
        builder.OpenComponent<Autocomplete>(1);
        builder.AddAttribute(2, "RouteEntity", "glAccount");
        builder.AddAttribute(3, "Id", "GLAccountId");
        // The selected account id is passed with the Account filter, and the nullable selected-id
        // pair lets GLAccountId stay null.
        builder.AddAttribute(4, "AccountId", (int?)ViewModel.AccountId);
        builder.AddAttribute(5, "GlAccountFilter", (GlAccountFilters?)GlAccountFilters.Account);
        builder.AddAttribute(6, "SelectedIdNullable", ViewModel.GLAccountId);
        builder.AddAttribute(7, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.GLAccountId = value));
        builder.CloseComponent();
        // Sequence 8 follows the 0 to 7 used above.
        AddValidationMessage(builder, 8, () => ViewModel.GLAccountId);
    }

    private void RenderStartDate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>");
        // Both dates are nullable and shown as MM/dd/yyyy; any rule between start and end lives in
        // the validation behind the EditContext.
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(1);
        builder.AddAttribute(2, "Format", "MM/dd/yyyy");
        builder.AddAttribute(3, "Id", "startDate");
        builder.AddAttribute(4, "Value", ViewModel.StartDate);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.StartDate = value));
        builder.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
        builder.CloseComponent();
        AddValidationMessage(builder, 7, () => ViewModel.StartDate);
    }

    private void RenderEndDate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>");
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(1);
        builder.AddAttribute(2, "Format", "MM/dd/yyyy");
        builder.AddAttribute(3, "Id", "endDate");
        builder.AddAttribute(4, "Value", ViewModel.EndDate);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.EndDate = value));
        builder.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
        builder.CloseComponent();
        AddValidationMessage(builder, 7, () => ViewModel.EndDate);
    }

    private void RenderSortOptions(RenderTreeBuilder builder)
    {
        // Each entry in SortOptions is a TransactionReportSort item whose int value is bound to
        // SortIndex.
        builder.OpenComponent<TelerikRadioGroup<TransactionReportSort, int>>(0);
        builder.AddAttribute(1, "Data", ViewModel.SortOptions);
        builder.AddAttribute(2, "Layout", RadioGroupLayout.Vertical);
        builder.AddAttribute(3, "Value", ViewModel.SortIndex);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.SortIndex = value));
        builder.AddAttribute(5, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SortIndex));
        builder.CloseComponent();
    }

    /// <summary>
    /// Cancel is always enabled, while Export and Run Report are enabled only while CanRun is true.
    /// All three call view model methods directly.
    /// </summary>
    private void RenderFormButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-footer");

        builder.OpenComponent<TelerikButton>(2);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
        builder.AddAttribute(4, "Class", "primary-link");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(6);
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
        builder.AddAttribute(8, "Rounded", "full");
        builder.AddAttribute(9, "Class", "primary-transparent");
        builder.AddAttribute(10, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(12);
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
        builder.AddAttribute(14, "Rounded", "full");
        builder.AddAttribute(15, "ThemeColor", "primary");
        builder.AddAttribute(16, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Reserves four sequence numbers from the base. When colSpan is null the ColSpan attribute is
    /// omitted and the FormItem default applies. For example, StartDate at 40 emits 40, 41 and 43,
    /// which is valid because sequence numbers only need to stay fixed and ascending per source
    /// position.
    /// </summary>
    private static void AddFormItem(RenderTreeBuilder builder, int sequence, string field, int? colSpan, RenderFragment template)
    {
        builder.OpenComponent<FormItem>(sequence);
        builder.AddAttribute(sequence + 1, "Field", field);
        if (colSpan.HasValue)
        {
            builder.AddAttribute(sequence + 2, "ColSpan", colSpan.Value);
        }
        builder.AddAttribute(sequence + 3, "Template", template);
        builder.CloseComponent();
    }

    /// <summary>
    /// The For expression must point at the same property as the input's ValueExpression for the
    /// message to pick up that field's errors from the EditContext.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<TelerikValidationMessage<TValue>>(sequence);
        builder.AddAttribute(sequence + 1, "For", field);
        builder.CloseComponent();
    }
}
