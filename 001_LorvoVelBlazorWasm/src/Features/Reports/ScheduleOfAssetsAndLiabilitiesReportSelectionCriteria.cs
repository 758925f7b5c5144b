/*
 * Builds, directly in a render tree, a Telerik form that collects the department, officer, account
 * and date range for a schedule of assets and liabilities report. An injected view model holds
 * every field value and supplies the EditContext, the dropdown lists, the end date limit and the
 * CanRun flag. Each input writes back to the view model through its ValueChanged callback. Once
 * the view model has initialized, any PropertyChanged it raises triggers a re-render, and the
 * footer buttons hand off to its Cancel, ExportReport and RunReport methods.
 */
using System.Linq.Expressions;
using BlazorDownloadFile;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

/// <summary>
/// The component renders only for users who meet the named authorization policy.
/// </summary>
[Authorize(Policy = "CydeNexUser")]
public class ScheduleOfAssetsAndLiabilitiesReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// The injector sets this before any lifecycle method runs, so the null-forgiving default is
    /// never read.
    /// </summary>
    [Inject] private ScheduleOfAssetsAndLiabilitiesSelectionCriteriaViewModel ViewModel { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "ButtonsLayout", FormButtonsLayout.Stretch);
        builder.AddAttribute(2, "Model", ViewModel);
        builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
        // The FluentValidation validator attaches the model's rules to the form's EditContext. The
        // per-field TelerikValidationMessage components added later show the errors it produces.
        builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
        {
            validation.OpenComponent<FluentValidationValidator>(0);
            validation.CloseComponent();
        }));
        builder.AddAttribute(5, "FormItems", (RenderFragment)RenderFormItems);
        builder.AddAttribute(6, "FormButtons", (RenderFragment)RenderFormButtons);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Initialization is awaited before the handler is attached, so changes made during setup
        // do not each cause a render. Blazor still renders again once this task completes.
        await ViewModel.InitializeAsync();
        // Re-rendering on any view model change keeps values read during rendering, such as CanRun
        // and MaxEndDate, current on the buttons and date picker.
        ViewModel.PropertyChanged += (_, _) =>
        {
            StateHasChanged();
        };
        await base.OnInitializedAsync();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        // The raw selected value and the property names, not the values themselves, go to
        // DropDownDisableHelper, so it acts on the view model by name.
        DropDownDisableHelper.OnDropDownChange(
            ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }

    /// <summary>
    /// Sequence numbers restart at 0 inside each nested fragment because every RenderFragment gets
    /// its own builder scope.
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
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(group =>
        {
            // Each item uses sequence numbers from its base to base plus 3, so bases spaced 10
            // apart never collide; for example, the officer item uses 10 to 13. The first three
            // items span both columns, and the two dates keep the FormItem's default span.
            AddFormItem(group, 0, nameof(ViewModel.DepartmentId), 2, RenderDepartmentField);
            AddFormItem(group, 10, nameof(ViewModel.OfficerId), 2, RenderOfficerField);
            AddFormItem(group, 20, nameof(ViewModel.AccountId), 2, RenderAccountField);
            AddFormItem(group, 30, nameof(ViewModel.StartDate), null, RenderStartDateField);
            AddFormItem(group, 40, nameof(ViewModel.EndDate), null, RenderEndDateField);
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Sequence numbers are fixed offsets from the base rather than a running counter. When ColSpan
    /// is skipped, base plus 2 simply goes unused, and Blazor's diffing still sees the same number
    /// for each attribute on every render.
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
    /// The For expression points the message at one field of the EditContext. TValue is inferred
    /// from the lambda, for example int? for DepartmentId.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<TelerikValidationMessage<TValue>>(sequence);
        builder.AddAttribute(sequence + 1, "For", field);
        builder.CloseComponent();
    }

    private void RenderDepartmentField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
        // The list holds BankDto items keyed by a nullable int. While DepartmentId is null, the
        // list shows "(All)".
        builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Departments);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "DefaultText", "(All)");
        builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
        // Each item render is passed to the shared helper, which can alter how individual
        // department entries appear.
        builder.AddAttribute(7, "OnItemRender",
            new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
        builder.AddAttribute(8, "Id", "department");
        builder.AddAttribute(9, "Value", ViewModel.DepartmentId);
        // Value, ValueChanged and ValueExpression together form a two-way binding. The expression
        // also tells validation which model field this input belongs to.
        builder.AddAttribute(10, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.AddAttribute(11, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        builder.CloseComponent();
        AddValidationMessage(builder, 12, () => ViewModel.DepartmentId);
    }

    private void RenderOfficerField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>");
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Officers);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "DefaultText", "(All)");
        builder.AddAttribute(6, "Id", "accountOfficer");
        builder.AddAttribute(7, "Value", ViewModel.OfficerId);
        builder.AddAttribute(8, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
        // The popup settings fragment sets the officer list's popup height to auto, so it sizes to
        // its contents instead of a fixed height.
        builder.AddAttribute(10, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(0);
            settings.AddAttribute(1, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        AddValidationMessage(builder, 11, () => ViewModel.OfficerId);
    }

    private void RenderAccountField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
        // The autocomplete reports its selection as a plain int, which is stored in AccountId.
        builder.OpenComponent<Autocomplete>(1);
        builder.AddAttribute(2, "RouteEntity", "account");
        builder.AddAttribute(3, "Id", "account");
        builder.AddAttribute(4, "IgnoreStatus", (bool?)true);
        builder.AddAttribute(5, "Placeholder", "(All)");
        builder.AddAttribute(6, "SelectedId", ViewModel.AccountId);
        builder.AddAttribute(7, "SelectedIdChanged",
            EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
        // Passing DepartmentId in and accepting changes back lets the autocomplete both read the
        // chosen department and push a department value into the view model.
        builder.AddAttribute(8, "DepartmentId", ViewModel.DepartmentId);
        builder.AddAttribute(9, "DepartmentIdChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.CloseComponent();
        AddValidationMessage(builder, 10, () => ViewModel.AccountId);
    }

    private void RenderStartDateField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>");
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(1);
        builder.AddAttribute(2, "Format", "MM/dd/yyyy");
        builder.AddAttribute(3, "Id", "startDate");
        builder.AddAttribute(4, "Value", ViewModel.StartDate);
        builder.AddAttribute(5, "ValueChanged",
            EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.StartDate = value));
        builder.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
        builder.CloseComponent();
        AddValidationMessage(builder, 7, () => ViewModel.StartDate);
    }

    private void RenderEndDateField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>");
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(1);
        builder.AddAttribute(2, "Format", "MM/dd/yyyy");
        // MaxEndDate is read on every render, so a view model change that moves the limit reaches
        // the picker through the PropertyChanged re-render.
        builder.AddAttribute(3, "Max", ViewModel.MaxEndDate);
        builder.AddAttribute(4, "Id", "endDate");
        builder.AddAttribute(5, "Value", ViewModel.EndDate);
        builder.AddAttribute(6, "ValueChanged",
            EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.EndDate = value));
        builder.AddAttribute(7, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
        builder.CloseComponent();
        AddValidationMessage(builder, 8, () => ViewModel.EndDate);
    }

    /// <summary>
    /// Cancel is always enabled. Export and Run Report are enabled only while CanRun is true, and
    /// that flag is checked again on every render.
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
        // Because the callback is created with this component as its receiver, Blazor re-renders
        // the component after ExportReport finishes, including when it is asynchronous.
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
        builder.AddAttribute(8, "Rounded", "full");
        builder.AddAttribute(9, "Class", "primary-transparent");
        builder.AddAttribute(10, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(12);
        // RunReport is wired the same way as export. Both actions depend on the same CanRun gate,
        // so they are always enabled or disabled together.
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
        builder.AddAttribute(14, "Rounded", "full");
        builder.AddAttribute(15, "ThemeColor", "primary");
        builder.AddAttribute(16, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
