/*
 * Builds a modal criteria form for an end-of-day balance report by hand in the render tree. The
 * form is a Telerik form bound to an injected view model, with FluentValidation, a department
 * drop-down and Cancel, Export and Run Report buttons. The inputs and buttons call into the view
 * model, which holds the edit context, the department list, the selected id and the report
 * actions. OnInitializedAsync initializes the view model first and then re-renders whenever the
 * view model raises PropertyChanged.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "FirstMidUser")]
public class EodBalanceSecionCriteria : ComponentBase
{
    [Inject]
    private EodBalanceSectionCriteriaViewModel ViewModel { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "ButtonsLayout", FormButtonsLayout.Stretch);
        builder.AddAttribute(2, "Model", ViewModel);
        // Passing the view model's own EditContext keeps validation state with the view model
        // rather than in a context the form would create from Model.
        builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
        builder.AddAttribute(4, "FormValidation", new RenderFragment(RenderFormValidation));
        builder.AddAttribute(5, "FormItems", new RenderFragment(RenderFormItems));
        builder.AddAttribute(6, "FormButtons", new RenderFragment(RenderFormButtons));
        builder.CloseComponent();
    }

    private void RenderFormValidation(RenderTreeBuilder builder)
    {
        // The validator is added with no parameters, so it works from the EditContext the form
        // provides to its content.
        builder.OpenComponent<FluentValidationValidator>(0);
        builder.CloseComponent();
    }

    private void RenderFormItems(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-content");

        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "k-label k-form-label");
        builder.AddContent(4, ViewModel.Name);
        builder.CloseElement();

        builder.OpenComponent<FormGroup>(5);
        // Two columns are set, and the department item below uses ColSpan 2, so the drop-down
        // fills a whole row.
        builder.AddAttribute(6, "Columns", 2);
        builder.AddAttribute(7, "ColumnSpacing", "15px");
        builder.AddAttribute(8, "ChildContent", new RenderFragment(RenderDepartmentGroup));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderDepartmentGroup(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FormItem>(0);
        builder.AddAttribute(1, "Field", "DepartmentId");
        builder.AddAttribute(2, "ColSpan", 2);
        builder.AddAttribute(3, "Template", new RenderFragment(RenderDepartmentTemplate));
        builder.CloseComponent();
    }

    private void RenderDepartmentTemplate(RenderTreeBuilder builder)
    {
        // ValueExpression and the validation message's For share this one expression, so both name
        // the same field, and errors for DepartmentId show under the drop-down.
        Expression<Func<int?>> departmentIdExpression = () => ViewModel.DepartmentId;

        // The label's for="department" matches the drop-down's Id set below, which ties the label
        // to the input.
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");

        builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Departments);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        // OnChange passes the committed value to the shared helper together with the view model,
        // so logic that spans selection and list stays outside this component.
        builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
        builder.AddAttribute(6, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender));
        builder.AddAttribute(7, "Id", "department");
        builder.AddAttribute(8, "Value", ViewModel.DepartmentId);
        // Value, ValueChanged and ValueExpression together give two-way binding: a selection is
        // written straight into ViewModel.DepartmentId.
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.AddAttribute(10, "ValueExpression", departmentIdExpression);
        builder.CloseComponent();

        builder.OpenComponent<TelerikValidationMessage<int?>>(11);
        builder.AddAttribute(12, "For", departmentIdExpression);
        builder.CloseComponent();
    }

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
        // Only Export is gated by CanRun. Run Report sets no Enabled attribute, so it stays
        // clickable and leaves any checks to ViewModel.RunReport.
        builder.AddAttribute(10, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(12);
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
        builder.AddAttribute(14, "Rounded", "full");
        builder.AddAttribute(15, "ThemeColor", "primary");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The view model is initialized before the subscription, so the first render after this
        // sees loaded data.
        await ViewModel.InitializeAsync();

        // Subscribe for state updates
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();

        await base.OnInitializedAsync();
    }
    private void OnDepartmentDropDownChange(object valueId)
    {
        // Property names are passed via nameof, so renaming DepartmentId or Departments in the
        // view model keeps these strings in step.
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }
}
