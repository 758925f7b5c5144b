/*
 * Renders the selection form for a grain settlement report. It builds the Blazor render tree by
 * hand, and every value and change handler comes from an injected view model. The component first
 * awaits the view model's initialization and shows a loader while the view model reports
 * IsLoading. After that it draws a Telerik form with department, security, officer, account and
 * farm pickers, a multi-select grid of sales commitments, and Cancel, Export and Run buttons. Each
 * input writes straight back to the view model. Any PropertyChanged event the view model raises
 * triggers a re-render.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

/// <summary>
/// Users must satisfy the named authorization policy to reach this component.
/// </summary>
[Authorize(Policy = "CydeNexUser")]
public class GrainSettlementReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// Blazor's dependency injection sets this before OnInitializedAsync runs, so the null!
    /// initializer is never the value seen at render time.
    /// </summary>
    [Inject]
    private GrainSettlementReportSelectionCriteriaViewModel ViewModel { get; set; } = null!;

    /// <summary>
    /// The handler is attached only after InitializeAsync finishes, so changes raised during
    /// loading do not trigger it. The render that follows initialization picks up that state
    /// anyway.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        // Every property change on the view model, whatever its name, re-renders the whole
        // component.
        ViewModel.PropertyChanged += new PropertyChangedEventHandler((_, _) => StateHasChanged());
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Passes the chosen value to the shared helper along with the names of the department id
    /// property and the departments list. The helper reads or writes these by name, so renaming
    /// either property changes what it works on.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }

    /// <summary>
    /// Sequence numbers 0–4 belong to the loader branch and 5–11 to the form branch. The two
    /// branches never share numbers, which lets Blazor's diff tell them apart when IsLoading flips.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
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

        builder.OpenComponent<TelerikForm>(5);
        builder.AddAttribute(6, "ButtonsLayout", FormButtonsLayout.Stretch);
        builder.AddAttribute(7, "Model", ViewModel);
        builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
        // This places a FluentValidation validator inside the form so that the EditContext is
        // validated by the FluentValidation rules for the view model.
        builder.AddAttribute(9, "FormValidation", (RenderFragment)(validation =>
        {
            validation.OpenComponent<FluentValidationValidator>(0);
            validation.CloseComponent();
        }));
        builder.AddAttribute(10, "FormItems", new RenderFragment(BuildFormItems));
        builder.AddAttribute(11, "FormButtons", new RenderFragment(BuildFormButtons));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each BuildFormItem call uses sequence numbers from its base up to base + 4, so the bases are
    /// spaced by 5 (0, 5, …, 25) to keep them from overlapping inside the group fragment.
    /// </summary>
    private void BuildFormItems(RenderTreeBuilder builder)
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
            BuildFormItem(group, 0, "DepartmentId", BuildDepartmentTemplate);
            BuildFormItem(group, 5, "SecurityId", BuildSecurityTemplate);
            BuildFormItem(group, 10, "OfficerId", BuildOfficerTemplate);
            BuildFormItem(group, 15, "AccountId", BuildAccountTemplate);
            // The farm item is enabled only when the view model reports an account as specified.
            // The other items pass no value and keep FormItem's default.
            BuildFormItem(group, 20, "FarmId", BuildFarmTemplate, ViewModel.AccountSpecified);
            BuildFormItem(group, 25, "CommitmentListGrid", BuildCommitmentTemplate);
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Enabled takes base + 3 only when a value is given. Skipping a sequence number is allowed,
    /// and Template always keeps base + 4, so its number stays stable whether or not Enabled is
    /// present.
    /// </summary>
    private static void BuildFormItem(RenderTreeBuilder builder, int sequence, string field, RenderFragment template, bool? enabled = null)
    {
        builder.OpenComponent<FormItem>(sequence);
        builder.AddAttribute(sequence + 1, "Field", field);
        builder.AddAttribute(sequence + 2, "ColSpan", 2);
        if (enabled.HasValue)
        {
            builder.AddAttribute(sequence + 3, "Enabled", enabled.Value);
        }
        builder.AddAttribute(sequence + 4, "Template", template);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses two sequence numbers, sequence and sequence + 1. Callers pick a base past the numbers
    /// already used in their template, such as 11 after attributes ending at 10.
    /// </summary>
    private static void BuildValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<TelerikValidationMessage<TValue>>(sequence);
        builder.AddAttribute(sequence + 1, "For", field);
        builder.CloseComponent();
    }

    private void BuildDepartmentTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n");
        builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Departments);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        // The receiver is this, so after the callback the EventCallback re-renders this component
        // as well as running the helper.
        builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
        builder.AddAttribute(6, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
        builder.AddAttribute(7, "Id", "department");
        builder.AddAttribute(8, "Value", ViewModel.DepartmentId);
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        // The ValueExpression identifies the bound field, which lets validation messages and the
        // FluentValidation validator tie errors to ViewModel.DepartmentId.
        builder.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        builder.CloseComponent();
        BuildValidationMessage(builder, 11, () => ViewModel.DepartmentId);
    }

    private void BuildSecurityTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"security\">Security</label>\n");
        builder.OpenComponent<Autocomplete>(1);
        builder.AddAttribute(2, "RouteEntity", "security");
        builder.AddAttribute(3, "Id", "security");
        // The security autocomplete receives the current department id, so choosing a different
        // department re-renders it with the new value.
        builder.AddAttribute(4, "DepartmentId", ViewModel.DepartmentId);
        builder.AddAttribute(5, "Placeholder", "(All)");
        builder.AddAttribute(6, "SelectedIdNullable", ViewModel.SecurityId);
        builder.AddAttribute(7, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.SecurityId = value));
        builder.CloseComponent();
    }

    private void BuildOfficerTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>\n");
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Officers);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "DefaultText", "(All)");
        builder.AddAttribute(6, "Id", "accountOfficer");
        builder.AddAttribute(7, "Value", ViewModel.OfficerId);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
        builder.AddAttribute(10, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(0);
            settings.AddAttribute(1, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        BuildValidationMessage(builder, 11, () => ViewModel.OfficerId);
    }

    private void BuildAccountTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>\n");
        builder.OpenComponent<Autocomplete>(1);
        builder.AddAttribute(2, "RouteEntity", "account");
        builder.AddAttribute(3, "Id", "account");
        // The account autocomplete gets both the officer and the department. Its
        // DepartmentIdChanged callback writes back to the view model, so picking an account can
        // also change the department shown in the first dropdown.
        builder.AddAttribute(4, "OfficerId", ViewModel.OfficerId);
        builder.AddAttribute(5, "IgnoreStatus", (bool?)true);
        builder.AddAttribute(6, "Placeholder", "(All)");
        builder.AddAttribute(7, "SelectedId", ViewModel.AccountId);
        // SelectedId is a non-nullable int here, unlike the SelectedIdNullable used by the
        // security and farm pickers.
        builder.AddAttribute(8, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
        builder.AddAttribute(9, "DepartmentId", ViewModel.DepartmentId);
        builder.AddAttribute(10, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.CloseComponent();
        BuildValidationMessage(builder, 11, () => ViewModel.AccountId);
    }

    private void BuildFarmTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>\n");
        builder.OpenComponent<Autocomplete>(1);
        builder.AddAttribute(2, "RouteEntity", "farm");
        builder.AddAttribute(3, "Id", "farm");
        builder.AddAttribute(4, "Placeholder", "(All)");
        // The account id is cast to int? before being passed as the farm autocomplete's AccountId.
        builder.AddAttribute(5, "AccountId", (int?)ViewModel.AccountId);
        builder.AddAttribute(6, "SelectedIdNullable", ViewModel.FarmId);
        builder.AddAttribute(7, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
        builder.CloseComponent();
        BuildValidationMessage(builder, 8, () => ViewModel.FarmId);
    }

    private void BuildCommitmentTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\">Sales Commitments</label>\n");
        builder.OpenComponent<NorroLin<CommitmentOutDto>>(1);
        builder.AddAttribute(2, "Pageable", false);
        builder.AddAttribute(3, "FilterMode", GridFilterMode.None);
        // The grid pulls its rows through the view model's read handler. Paging and filtering are
        // off, so one read supplies all rows it shows.
        builder.AddAttribute(4, "OnReadItems", new Func<GridReadEventArgs, Task>(ViewModel.ReadCommitmentItems));
        builder.AddAttribute(5, "GridSelectionMode", GridSelectionMode.Multiple);
        builder.AddAttribute(6, "OnSelectedItemsChangedAction", new Action<IEnumerable<CommitmentOutDto>>(ViewModel.OnSelectedItemsChangedAction));
        builder.AddAttribute(7, "Columns", new RenderFragment(BuildCommitmentColumns));
        // Once rendered, the grid instance is stored on the view model, so view-model code can
        // call the grid directly. The reference is only set after this render completes.
        builder.AddComponentReferenceCapture(8, grid => ViewModel.CommitmentListGrid = (NorroLin<CommitmentOutDto>)grid);
        builder.CloseComponent();
    }

    private void BuildCommitmentColumns(RenderTreeBuilder builder)
    {
        // With CheckBoxOnlySelection set, rows are selected only through the checkbox column, and
        // SelectAll adds a header checkbox. Selection changes reach the view model through
        // OnSelectedItemsChangedAction.
        builder.OpenComponent<GridCheckboxColumn>(0);
        builder.AddAttribute(1, "SelectAll", true);
        builder.AddAttribute(2, "Width", "40px");
        builder.AddAttribute(3, "CheckBoxOnlySelection", true);
        builder.CloseComponent();

        // Sale numbers count from one by list position: the first item in CommitmentItems shows 1,
        // and an item not found there would show 0 because IndexOf returns -1. Column sequence
        // bases are spaced by 5 after the checkbox column's 0–3, for the same reason as the form
        // items.
        BuildTemplateColumn(builder, 5, "Sale #", "50px", SpanTemplate(commitment => ViewModel.CommitmentItems.IndexOf(commitment) + 1), ColumnTextAlign.Right);
        BuildTemplateColumn(builder, 10, "Elevator", "200px", SpanTemplate(commitment => commitment.ElevatorName));
        // The format uses thousands separators and three decimals, so 1234.5 bushels displays as
        // 1,234.500.
        BuildTemplateColumn(builder, 15, "Sold Bushels", "100px", SpanTemplate(commitment => $"{commitment.Bushels:#,##0.000}"));
        // The c4 format is the current culture's currency with four decimals. Under en-US, 5.1234
        // shows as $5.1234.
        BuildTemplateColumn(builder, 20, "Price", "100px", SpanTemplate(commitment => $"{commitment.Price:c4}"));
        // In a custom date format, / is replaced by the culture's date separator, so the output
        // can differ by culture.
        BuildTemplateColumn(builder, 25, "Date Sold", "120px", SpanTemplate(commitment => commitment.SaleDate.ToString("MM/dd/yyyy")));
        BuildTemplateColumn(builder, 30, "Location", "200px", SpanTemplate(commitment => commitment.LocationName));
        BuildTemplateColumn(builder, 35, "Delivery Month", "130px", SpanTemplate(commitment => commitment.DeliveryMonth.ToString("MMM yyyy")));
    }

    /// <summary>
    /// Uses the same base + 0 to + 4 layout as BuildFormItem. TextAlign is added only when a value
    /// is given, and Template keeps base + 4.
    /// </summary>
    private static void BuildTemplateColumn(RenderTreeBuilder builder, int sequence, string title, string width, RenderFragment<object> template, ColumnTextAlign? textAlign = null)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddAttribute(sequence + 1, "Title", title);
        builder.AddAttribute(sequence + 2, "Width", width);
        if (textAlign.HasValue)
        {
            builder.AddAttribute(sequence + 3, "TextAlign", textAlign.Value);
        }
        builder.AddAttribute(sequence + 4, "Template", template);
        builder.CloseComponent();
    }

    /// <summary>
    /// The grid passes each row to the template as object. It is cast with as, so a row that is not
    /// a CommitmentOutDto reaches the content function as null.
    /// </summary>
    private static RenderFragment<object> SpanTemplate(Func<CommitmentOutDto, object?> content) =>
        context => span =>
        {
            span.OpenElement(0, "span");
            span.AddContent(1, content((context as CommitmentOutDto)!));
            span.CloseElement();
        };

    private void BuildFormButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-footer");

        builder.OpenComponent<TelerikButton>(2);
        // Cancel takes a synchronous Action, while Export and Run take Func<Task> delegates that
        // the EventCallback awaits before re-rendering.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.Cancel)));
        builder.AddAttribute(4, "Class", "primary-link");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(6);
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.ExportReport)));
        builder.AddAttribute(8, "Rounded", "full");
        builder.AddAttribute(9, "Class", "primary-transparent");
        // Export and Run share the view model's CanRun flag. Both are disabled together until the
        // view model reports the criteria runnable.
        builder.AddAttribute(10, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(12);
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.RunReport)));
        builder.AddAttribute(14, "Rounded", "full");
        builder.AddAttribute(15, "ThemeColor", "primary");
        builder.AddAttribute(16, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
