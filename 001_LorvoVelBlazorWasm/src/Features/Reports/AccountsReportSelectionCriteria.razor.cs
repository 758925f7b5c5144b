/*
 * A report selection form, built as a hand-written Blazor render tree, whose state all lives in an
 * injected view model that is initialized first and then triggers a re-render on every
 * PropertyChanged. The form shows department and officer drop-downs and start and end date
 * pickers, each bound two-way to a view model property and paired with a validation message.
 * FluentValidation runs through the view model's EditContext. The Cancel, Export and Run Report
 * buttons call view model methods, and a ConfirmationDialog rendered after the form is captured
 * into the view model.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public class AccountsReportSelectionCriteria : ComponentBase
{
    [Inject]
    private ViewModels.AccountsReportSelectionCriteriaViewModel ViewModel { get; set; }

    /// <summary>
    /// InitializeAsync finishes before the PropertyChanged handler is attached, so changes raised
    /// during initialization are picked up by the first render rather than by this handler.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The department and list property names are passed as strings, so renaming either view model
    /// property through nameof keeps this call in step.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId)
    {
        Shared.DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }

    /// <summary>
    /// Sequence numbers are fixed literals at each call site so Blazor's diff can match frames
    /// across renders. They must not be computed from loop counters or runtime data. The form gets
    /// the view model's EditContext, so validation state is owned by the view model.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        builder.AddAttribute(2, "Model", ViewModel);
        builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
        builder.AddAttribute(4, "FormValidation", (RenderFragment)RenderFormValidation);
        builder.AddAttribute(5, "FormItems", (RenderFragment)RenderFormItems);
        builder.AddAttribute(6, "FormButtons", (RenderFragment)RenderFormButtons);
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\n");
        builder.OpenComponent<ConfirmationDialog>(8);
        // The reference is assigned after the component renders, so ViewModel.ConfirmationDialog
        // stays null until the first render has completed.
        builder.AddComponentReferenceCapture(9, dialog => ViewModel.ConfirmationDialog = (ConfirmationDialog)dialog);
        builder.CloseComponent();
    }

    private static void RenderFormValidation(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentValidationValidator>(0);
        builder.CloseComponent();
    }

    /// <summary>
    /// The label above the two-column group shows ViewModel.Name as plain text content.
    /// </summary>
    private void RenderFormItems(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-content");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "k-label k-form-label");
        builder.AddContent(4, ViewModel.Name);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenComponent<FormGroup>(6);
        builder.AddAttribute(7, "Columns", 2);
        builder.AddAttribute(8, "ColumnSpacing", "15px");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderFormGroupItems);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Each RenderFormItem call uses up to four sequence numbers from its start, so the blocks are
    /// 0–3, 5–8, 10–13 and 15–18, with the separators at 4, 9 and 14 between them. Both drop-downs
    /// span two columns and so fill a row each. The two date pickers pass no ColSpan and share one
    /// row.
    /// </summary>
    private void RenderFormGroupItems(RenderTreeBuilder builder)
    {
        RenderFormItem(builder, 0, "DepartmentId", 2, RenderDepartmentTemplate);
        builder.AddMarkupContent(4, "\n");
        RenderFormItem(builder, 5, "OfficerId", 2, RenderOfficerTemplate);
        builder.AddMarkupContent(9, "\n");
        RenderFormItem(builder, 10, "StartDate", null,
            template => RenderDateTemplate(template, "startDate", "Start Date", ViewModel.StartDate, value => ViewModel.StartDate = value, () => ViewModel.StartDate));
        builder.AddMarkupContent(14, "\n");
        RenderFormItem(builder, 15, "EndDate", null,
            template => RenderDateTemplate(template, "endDate", "End Date", ViewModel.EndDate, value => ViewModel.EndDate = value, () => ViewModel.EndDate));
    }

    /// <summary>
    /// When colSpan is null, sequence + 2 is skipped. For example, a start of 10 emits 10, 11 and
    /// 13, which stay distinct and increasing, as Blazor needs.
    /// </summary>
    private static void RenderFormItem(RenderTreeBuilder builder, int sequence, string field, int? colSpan, RenderFragment template)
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

    private void RenderDepartmentTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n");
        builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Departments);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "DefaultText", "(All)");
        builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
        // Every rendered department item is passed to the shared helper, which receives the item's
        // render event args.
        builder.AddAttribute(7, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(Shared.DropDownDisableHelper.OnDropDownItemRender));
        builder.AddAttribute(8, "Id", "department");
        builder.AddAttribute(9, "Value", ViewModel.DepartmentId);
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.AddAttribute(11, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\n");
        RenderValidationMessage(builder, 13, () => ViewModel.DepartmentId);
    }

    /// <summary>
    /// This follows the department pattern but has no change or item-render hooks, so officer
    /// selection only sets OfficerId.
    /// </summary>
    private void RenderOfficerTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Account Officer</label>\n");
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Officers);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "DefaultText", "(All)");
        builder.AddAttribute(6, "Id", "accountOfficer");
        builder.AddAttribute(7, "Value", ViewModel.OfficerId);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
        // The settings fragment gets its own builder, so its sequence numbers restart at 0
        // independently of the outer template.
        builder.AddAttribute(10, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(0);
            settings.AddAttribute(1, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\n");
        RenderValidationMessage(builder, 12, () => ViewModel.OfficerId);
    }

    /// <summary>
    /// The value is read once per render, and the setter lambda writes back to the view model. The
    /// same expression drives both the picker binding and its validation message, so both refer to
    /// the same property.
    /// </summary>
    private void RenderDateTemplate(RenderTreeBuilder builder, string id, string label, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
    {
        builder.AddMarkupContent(0, $"<label class=\"k-label k-form-label\" for=\"{id}\">{label}</label>\n");
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(1);
        builder.AddAttribute(2, "Format", "MM/dd/yyyy");
        builder.AddAttribute(3, "Id", id);
        builder.AddAttribute(4, "Value", value);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
        builder.AddAttribute(6, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\n");
        RenderValidationMessage(builder, 8, valueExpression);
    }

    /// <summary>
    /// Being generic, the message's type argument matches the field's type, int? for the drop-downs
    /// and DateTime? for the dates.
    /// </summary>
    private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<TelerikValidationMessage<TValue>>(sequence);
        builder.AddAttribute(sequence + 1, "For", field);
        builder.CloseComponent();
    }

    /// <summary>
    /// Only Export is gated, by ViewModel.CanRun. Cancel and Run Report have no Enabled attribute
    /// and can always be clicked.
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
        builder.AddMarkupContent(6, "\n");

        builder.OpenComponent<TelerikButton>(7);
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
        builder.AddAttribute(9, "Rounded", "full");
        builder.AddAttribute(10, "Class", "primary-transparent");
        builder.AddAttribute(11, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export")));
        builder.CloseComponent();
        builder.AddMarkupContent(13, "\n");

        builder.OpenComponent<TelerikButton>(14);
        builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
        builder.AddAttribute(16, "Rounded", "full");
        builder.AddAttribute(17, "ThemeColor", "primary");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
