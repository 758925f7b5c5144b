/*
 * Renders a report selection form whose fields, buttons and validation all bind to one injected
 * view model, with the render tree written out by hand rather than from markup. Startup awaits the
 * view model's setup before subscribing to its property-change event, and after that every change
 * re-renders the whole form. The department, account and farm inputs write straight back to view
 * model properties, and the account picker can also set the department. Cancel, Export and Run
 * Report pass their clicks to view model methods, and only Export is gated, by the view model's
 * CanRun flag.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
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

[Authorize(Policy = "CydeNexUser")]
public class GrainSalePositionReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// Set by dependency injection before OnInitializedAsync runs. Every input, button and
    /// validation message below reads and writes this one instance.
    /// </summary>
    [Inject]
    private GrainSalePositionReportSelectionCriteriaViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // The handler is attached only after InitializeAsync finishes, so changes made during
        // setup do not trigger it. The render that follows OnInitializedAsync shows them anyway.
        // Later changes from any source call StateHasChanged.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();

        await base.OnInitializedAsync();
    }

    void OnDepartmentDropDownChange(object valueId)
    {
        // The helper gets the view model, the bound property name as a string and the data
        // collection name. The literal "DepartmentId" is not checked by the compiler, so renaming
        // that property means editing this argument by hand. nameof keeps the Departments name in
        // step.
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "DepartmentId", nameof(ViewModel.Departments));
    }

    /// <summary>
    /// Sequence numbers are fixed for each source position so that Blazor's diffing can match
    /// frames between renders. They must stay constants, never values computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "ButtonsLayout", FormButtonsLayout.Stretch);
        builder.AddAttribute(2, "Model", ViewModel);
        builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
        builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
        {
            // Attaches FluentValidation to the EditContext passed above, so the rules run against
            // the view model's fields.
            validation.OpenComponent<FluentValidationValidator>(5);
            validation.CloseComponent();
        }));
        builder.AddAttribute(6, "FormItems", (RenderFragment)(items =>
        {
            items.OpenElement(7, "div");
            items.AddAttribute(8, "class", "modal-form-content");
            items.OpenElement(9, "label");
            items.AddAttribute(10, "class", "k-label k-form-label");
            items.AddContent(11, ViewModel.Name);
            items.CloseElement();
            items.OpenComponent<FormGroup>(13);
            // Every item sets ColSpan 2 across this two-column group, so each field fills a full
            // row.
            items.AddAttribute(14, "Columns", 2);
            items.AddAttribute(15, "ColumnSpacing", "15px");
            items.AddAttribute(16, "ChildContent", (RenderFragment)(group =>
            {
                BuildDepartmentItem(group);
                BuildAccountItem(group);
                BuildFarmItem(group);
            }));
            items.CloseComponent();
            items.CloseElement();
        }));
        builder.AddAttribute(69, "FormButtons", (RenderFragment)(buttons =>
        {
            buttons.OpenElement(70, "div");
            buttons.AddAttribute(71, "class", "modal-form-footer");

            buttons.OpenComponent<TelerikButton>(72);
            buttons.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            buttons.AddAttribute(74, "Class", "primary-link");
            buttons.AddAttribute(75, "ChildContent", (RenderFragment)(content => content.AddContent(76, "Cancel")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(78);
            buttons.AddAttribute(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
            buttons.AddAttribute(80, "Rounded", "full");
            buttons.AddAttribute(81, "Class", "primary-transparent");
            // Only Export is tied to CanRun. Run Report below sets no Enabled value and stays
            // clickable whatever CanRun is.
            buttons.AddAttribute(82, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(83, "ChildContent", (RenderFragment)(content => content.AddContent(84, "Export")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(86);
            buttons.AddAttribute(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
            buttons.AddAttribute(88, "Rounded", "full");
            buttons.AddAttribute(89, "ThemeColor", "primary");
            buttons.AddAttribute(90, "ChildContent", (RenderFragment)(content => content.AddContent(91, "Run Report")));
            buttons.CloseComponent();

            buttons.CloseElement();
        }));
        builder.CloseComponent();
    }

    void BuildDepartmentItem(RenderTreeBuilder group)
    {
        group.OpenComponent<FormItem>(17);
        group.AddAttribute(18, "Field", "DepartmentId");
        group.AddAttribute(19, "ColSpan", 2);
        group.AddAttribute(20, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(21, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");

            // The same expression goes to the dropdown's ValueExpression and the validation
            // message's For. That makes both point at the same EditContext field, so errors for
            // DepartmentId show under this control.
            Expression<Func<int?>> departmentExpression = () => ViewModel.DepartmentId;

            template.OpenComponent<TelerikDropDownList<BankDto, int?>>(22);
            template.AddAttribute(23, "Data", ViewModel.Departments);
            template.AddAttribute(24, "TextField", "Name");
            template.AddAttribute(25, "ValueField", "Id");
            template.AddAttribute(26, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
            // Each item's rendering is handed to the shared helper, which pairs with the OnChange
            // handler above.
            template.AddAttribute(27, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
            template.AddAttribute(28, "Id", "department");
            template.AddAttribute(29, "Value", ViewModel.DepartmentId);
            // Together with Value and ValueExpression, this is the written-out form of two-way
            // binding. A selection writes back to DepartmentId, and null stands for no department
            // chosen.
            template.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            template.AddAttribute(31, "ValueExpression", departmentExpression);
            template.CloseComponent();

            template.OpenComponent<TelerikValidationMessage<int?>>(33);
            template.AddAttribute(34, "For", departmentExpression);
            template.CloseComponent();
        }));
        group.CloseComponent();
    }

    void BuildAccountItem(RenderTreeBuilder group)
    {
        group.OpenComponent<FormItem>(36);
        group.AddAttribute(37, "Field", "AccountId");
        group.AddAttribute(38, "ColSpan", 2);
        group.AddAttribute(39, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(40, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");

            template.OpenComponent<Autocomplete>(41);
            template.AddAttribute(42, "RouteEntity", "account");
            template.AddAttribute(43, "Id", "account");
            template.AddAttribute(44, "IgnoreStatus", true);
            template.AddAttribute(45, "Placeholder", "(All)");
            template.AddAttribute(46, "SelectedId", ViewModel.AccountId);
            // Account selection is a non-nullable int, unlike the nullable department and farm
            // values.
            template.AddAttribute(47, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
            template.AddAttribute(48, "DepartmentId", ViewModel.DepartmentId);
            // The account picker can push a department back through this callback. The department
            // dropdown picks up the new value on the next render, because its Value reads
            // DepartmentId.
            template.AddAttribute(49, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            template.CloseComponent();

            // This is built after the autocomplete, not passed to it, and only drives the
            // validation message for AccountId.
            Expression<Func<int>> accountExpression = () => ViewModel.AccountId;

            template.OpenComponent<TelerikValidationMessage<int>>(51);
            template.AddAttribute(52, "For", accountExpression);
            template.CloseComponent();
        }));
        group.CloseComponent();
    }

    void BuildFarmItem(RenderTreeBuilder group)
    {
        group.OpenComponent<FormItem>(54);
        group.AddAttribute(55, "Field", "FarmId");
        group.AddAttribute(56, "ColSpan", 2);
        group.AddAttribute(57, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(58, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>");

            template.OpenComponent<Autocomplete>(59);
            template.AddAttribute(60, "RouteEntity", "farm");
            template.AddAttribute(61, "Id", "farm");
            template.AddAttribute(62, "Placeholder", "(All)");
            // The farm picker gets the current account as a nullable int on each render, so a new
            // account choice reaches it as a changed parameter.
            template.AddAttribute(63, "AccountId", (int?)ViewModel.AccountId);
            // The nullable selection lets the farm be cleared to null, with "(All)" shown as the
            // placeholder when nothing is chosen.
            template.AddAttribute(64, "SelectedIdNullable", ViewModel.FarmId);
            template.AddAttribute(65, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
            template.CloseComponent();

            Expression<Func<int?>> farmExpression = () => ViewModel.FarmId;

            template.OpenComponent<TelerikValidationMessage<int?>>(67);
            template.AddAttribute(68, "For", farmExpression);
            template.CloseComponent();
        }));
        group.CloseComponent();
    }
}
