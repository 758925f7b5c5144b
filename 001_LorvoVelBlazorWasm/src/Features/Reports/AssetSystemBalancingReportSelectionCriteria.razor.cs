/*
 * Renders a modal report form as a hand-built Telerik form tree, with a heading from the injected
 * view model's Name, a validated department dropdown, an account autocomplete, and Cancel, Export
 * and Run Report buttons. Both inputs write into the same view model, and the autocomplete can
 * also write DepartmentId, so the two controls share one department value. The view model holds
 * the data and actions, and this component only forwards values and clicks. It awaits the view
 * model's InitializeAsync, then rerenders whenever the view model raises PropertyChanged.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "FirstMidUser")]
public class AssetSystemBalancingReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// Injected before OnInitializedAsync runs. Every binding and button below uses this single
    /// instance.
    /// </summary>
    [Inject] private AssetSystemBalancingReportSelectionCriteriaViewModel ViewModel { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The integer arguments are render-tree sequence numbers that Blazor's diffing uses to
        // match frames between renders. They must be fixed literals, unique within this method,
        // and gaps are harmless. New markup should get new numbers instead of shifting existing
        // ones, or elements may be rebuilt rather than updated.
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        builder.AddAttribute(2, "Model", ViewModel);
        builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
        // The validator attaches to the form's EditContext and runs the FluentValidation rules for
        // the model. Only the department field renders a validation message here.
        builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
        {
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
            items.AddAttribute(14, "Columns", 2);
            items.AddAttribute(15, "ColumnSpacing", "15px");
            items.AddAttribute(16, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(17);
                group.AddAttribute(18, "Field", "DepartmentId");
                group.AddAttribute(19, "ColSpan", 2);
                group.AddAttribute(20, "Template", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(21, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");

                    template.OpenComponent<TelerikDropDownList<BankDto, int?>>(22);
                    template.AddAttribute(23, "Data", ViewModel.Departments);
                    template.AddAttribute(24, "TextField", "Name");
                    template.AddAttribute(25, "ValueField", "Id");
                    // OnChange passes the selected value, untyped, to OnDepartmentDropDownChange,
                    // in addition to the typed write made by ValueChanged below.
                    template.AddAttribute(26, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                    template.AddAttribute(27, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                    template.AddAttribute(28, "Id", "department");
                    // Value, ValueChanged and ValueExpression form the two-way binding.
                    // ValueExpression identifies DepartmentId as the field that the EditContext
                    // tracks for edits and validation.
                    template.AddAttribute(29, "Value", ViewModel.DepartmentId);
                    template.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? value) => ViewModel.DepartmentId = value));
                    template.AddAttribute(31, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    template.CloseComponent();

                    template.OpenComponent<TelerikValidationMessage<int?>>(33);
                    // This must match the ValueExpression above, or the messages shown would
                    // belong to a different field.
                    template.AddAttribute(34, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    template.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(36);
                group.AddAttribute(37, "Field", "AccountId");
                group.AddAttribute(38, "ColSpan", 2);
                group.AddAttribute(39, "Template", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(40, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");

                    template.OpenComponent<Autocomplete>(41);
                    template.AddAttribute(42, "RouteEntity", "account");
                    template.AddAttribute(43, "Id", "account");
                    // IgnoreStatus is boxed from a nullable bool. The "(All)" placeholder is the
                    // text shown while no account is chosen.
                    template.AddAttribute(44, "IgnoreStatus", (bool?)true);
                    template.AddAttribute(45, "Placeholder", "(All)");
                    // SelectedIdChanged is typed int, so every account value it reports arrives as
                    // a plain int and is written straight into AccountId.
                    template.AddAttribute(46, "SelectedId", ViewModel.AccountId);
                    template.AddAttribute(47, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, (int value) => ViewModel.AccountId = value));
                    // The autocomplete receives the current DepartmentId and can push a new one
                    // back through DepartmentIdChanged. That callback writes the same property the
                    // dropdown above binds to, so a department set here also shows in the dropdown
                    // on the next render.
                    template.AddAttribute(48, "DepartmentId", ViewModel.DepartmentId);
                    template.AddAttribute(49, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, (int? value) => ViewModel.DepartmentId = value));
                    template.CloseComponent();
                }));
                group.CloseComponent();
            }));
            items.CloseComponent();

            items.CloseElement();
        }));
        builder.AddAttribute(50, "FormButtons", (RenderFragment)(buttons =>
        {
            buttons.OpenElement(51, "div");
            buttons.AddAttribute(52, "class", "modal-form-footer");

            buttons.OpenComponent<TelerikButton>(53);
            buttons.AddAttribute(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            buttons.AddAttribute(55, "Class", "primary-link");
            buttons.AddAttribute(56, "ChildContent", (RenderFragment)(content => content.AddContent(57, "Cancel")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(59);
            buttons.AddAttribute(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
            buttons.AddAttribute(61, "Rounded", "full");
            buttons.AddAttribute(62, "Class", "primary-transparent");
            // Only Export is gated by CanRun. Run Report has no Enabled attribute and stays
            // clickable whatever CanRun reports.
            buttons.AddAttribute(63, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(64, "ChildContent", (RenderFragment)(content => content.AddContent(65, "Export")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(67);
            buttons.AddAttribute(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
            buttons.AddAttribute(69, "Rounded", "full");
            buttons.AddAttribute(70, "ThemeColor", "primary");
            buttons.AddAttribute(71, "ChildContent", (RenderFragment)(content => content.AddContent(72, "Run Report")));
            buttons.CloseComponent();

            buttons.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing after InitializeAsync completes means changes raised while loading don't
        // cause extra renders. The render after this method shows the loaded state. Later
        // PropertyChanged events call StateHasChanged because changes made outside this
        // component's callbacks don't rerender it.
        await ViewModel.InitializeAsync();
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        
        await base.OnInitializedAsync();
    }

    void OnDepartmentDropDownChange(object valueId)
    {
        // Passes the view model, the raw selected value and the names of the bound value and list
        // properties. Using nameof keeps those names in step if the properties are renamed.
        DropDownDisableHelper.OnDropDownChange(
            this.ViewModel,
            valueId,
            nameof(this.ViewModel.DepartmentId),
            nameof(this.ViewModel.Departments));
    }
}
