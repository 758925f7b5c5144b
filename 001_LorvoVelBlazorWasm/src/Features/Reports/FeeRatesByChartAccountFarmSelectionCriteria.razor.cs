/*
 * Renders a Telerik form, built directly with the render tree builder, that collects three report
 * criteria: a department, an account and a farm. Every input reads from and writes back to one
 * injected view model. That view model also supplies the edit context, the department list, the
 * form title and the Cancel, Export and Run Report handlers. The view model is initialized first,
 * and after that each of its PropertyChanged events re-renders the component, so changes made
 * inside the view model reach the screen. Fluent validation runs through the form's edit context,
 * and each field's validation message is tied to the same property its input binds.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Authorization;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports
{
    /// <summary>
    /// Component for entering search conditions for the FeeRatesByChartAccountFarm report.
    /// </summary>
    [Authorize(Policy = Policies.CydeNexUser)]
    public class FeeRatesByChartAccountFarmSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// Set by dependency injection before OnInitializedAsync runs; the null! only silences the
        /// nullable warning until then.
        /// </summary>
        [Inject] private ViewModels.FeeRatesByChartAccountFarmSelectionCriteriaViewModel ViewModel { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            // Awaited before the PropertyChanged handler is attached, so changes raised during
            // initialization do not trigger extra renders; Blazor renders again once this method
            // completes.
            await ViewModel.InitializeAsync();
            // The handler ignores which property changed: any change, including one raised from
            // the view model's own async work, schedules a re-render of the whole form.
            ViewModel.PropertyChanged += (_, _) => StateHasChanged();

            await base.OnInitializedAsync();
        }

        private void OnDepartmentDropDownChange(object valueId)
        {
            // Hands the shared helper the view model, the new value and the names of the bound
            // property and its source list; because of nameof, renaming either property keeps
            // these names in step.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position so Blazor's diff can match frames
            // between renders; nested fragments carry on the count, so FormButtons takes 69 after
            // the field fragments.
            builder.OpenComponent<TelerikForm>(0);
            builder.AddAttribute(1, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            builder.AddAttribute(2, "Model", ViewModel);
            builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
            // The FluentValidationValidator placed inside the form joins the form's edit context,
            // and the messages under each field are read from that context.
            builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
            {
                validation.OpenComponent<FluentValidationValidator>(5);
                validation.CloseComponent();
            }));
            builder.AddAttribute(6, "FormItems", (RenderFragment)BuildFormItems);
            builder.AddAttribute(69, "FormButtons", (RenderFragment)BuildFormButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a label showing the view model's Name and a two-column FormGroup that holds the
        /// field items.
        /// </summary>
        private void BuildFormItems(RenderTreeBuilder content)
        {
            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "modal-form-content");
            content.OpenElement(9, "label");
            content.AddAttribute(10, "class", "k-label k-form-label");
            content.AddContent(11, ViewModel.Name);
            content.CloseElement();
            content.AddMarkupContent(12, "\n            ");
            content.OpenComponent<FormGroup>(13);
            content.AddAttribute(14, "Columns", 2);
            content.AddAttribute(15, "ColumnSpacing", "15px");
            content.AddAttribute(16, "ChildContent", (RenderFragment)BuildFormGroupItems);
            content.CloseComponent();
            content.CloseElement();
        }

        private void BuildFormGroupItems(RenderTreeBuilder group)
        {
            // Each FormItem spans both columns, so the fields stack one per row even though the
            // group has two columns.
            group.OpenComponent<FormItem>(17);
            group.AddAttribute(18, "Field", nameof(ViewModel.DepartmentId));
            group.AddAttribute(19, "ColSpan", 2);
            group.AddAttribute(20, "Template", (RenderFragment)BuildDepartmentItem);
            group.CloseComponent();
            group.AddMarkupContent(35, "\n                ");
            group.OpenComponent<FormItem>(36);
            group.AddAttribute(37, "Field", nameof(ViewModel.AccountId));
            group.AddAttribute(38, "ColSpan", 2);
            group.AddAttribute(39, "Template", (RenderFragment)BuildAccountItem);
            group.CloseComponent();
            group.AddMarkupContent(53, "\n                ");
            group.OpenComponent<FormItem>(54);
            group.AddAttribute(55, "Field", nameof(ViewModel.FarmId));
            group.AddAttribute(56, "ColSpan", 2);
            group.AddAttribute(57, "Template", (RenderFragment)BuildFarmItem);
            group.CloseComponent();
        }

        private void BuildDepartmentItem(RenderTreeBuilder item)
        {
            // One expression serves as the dropdown's ValueExpression, which tells the edit
            // context which field changed, and as the validation message's For, so DepartmentId
            // messages appear under this dropdown.
            Expression<Func<int?>> departmentField = () => ViewModel.DepartmentId;

            item.AddMarkupContent(21, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n                        ");
            item.OpenComponent<TelerikDropDownList<BankDto, int?>>(22);
            item.AddAttribute(23, "Data", ViewModel.Departments);
            item.AddAttribute(24, "TextField", "Name");
            item.AddAttribute(25, "ValueField", "Id");
            // OnChange is wired alongside ValueChanged: ValueChanged stores the value in the view
            // model, and OnChange passes it to the helper. OnItemRender hands each list entry to
            // the same helper as it is drawn.
            item.AddAttribute(26, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
            item.AddAttribute(27, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender));
            item.AddAttribute(28, "Id", "department");
            item.AddAttribute(29, "Value", ViewModel.DepartmentId);
            item.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            item.AddAttribute(31, "ValueExpression", departmentField);
            item.CloseComponent();
            item.AddMarkupContent(32, "\n                        ");
            item.OpenComponent<TelerikValidationMessage<int?>>(33);
            item.AddAttribute(34, "For", departmentField);
            item.CloseComponent();
        }

        private void BuildAccountItem(RenderTreeBuilder item)
        {
            // AccountId is a non-nullable int, so this uses Expression<Func<int>> and the
            // int-typed SelectedId pair, unlike the nullable department and farm fields.
            Expression<Func<int>> accountField = () => ViewModel.AccountId;

            item.AddMarkupContent(40, "<label class=\"k-label k-form-label\" for=\"account\">Account *</label>\n                        ");
            item.OpenComponent<Autocomplete>(41);
            item.AddAttribute(42, "RouteEntity", "account");
            item.AddAttribute(43, "Id", "account");
            item.AddAttribute(44, "IgnoreStatus", (bool?)true);
            item.AddAttribute(45, "Placeholder", "(All)");
            item.AddAttribute(46, "SelectedId", ViewModel.AccountId);
            item.AddAttribute(47, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
            // The account picker gets the current department and a callback that writes any
            // department it reports into the view model; the PropertyChanged re-render then shows
            // that value in the department dropdown.
            item.AddAttribute(48, "DepartmentId", ViewModel.DepartmentId);
            item.AddAttribute(49, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            item.CloseComponent();
            item.AddMarkupContent(50, "\n                        ");
            item.OpenComponent<TelerikValidationMessage<int>>(51);
            item.AddAttribute(52, "For", accountField);
            item.CloseComponent();
        }

        private void BuildFarmItem(RenderTreeBuilder item)
        {
            Expression<Func<int?>> farmField = () => ViewModel.FarmId;

            item.AddMarkupContent(58, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>\n                        ");
            item.OpenComponent<Autocomplete>(59);
            item.AddAttribute(60, "RouteEntity", "farm");
            item.AddAttribute(61, "Id", "farm");
            item.AddAttribute(62, "Placeholder", "(All)");
            // The current account is cast to int? to fit the farm picker's parameter. The farm
            // value uses the nullable SelectedId pair, so the field can stay empty, matching the
            // (All) placeholder.
            item.AddAttribute(63, "AccountId", (int?)ViewModel.AccountId);
            item.AddAttribute(64, "SelectedIdNullable", ViewModel.FarmId);
            item.AddAttribute(65, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
            item.CloseComponent();
            item.AddMarkupContent(66, "\n                        ");
            item.OpenComponent<TelerikValidationMessage<int?>>(67);
            item.AddAttribute(68, "For", farmField);
            item.CloseComponent();
        }

        private void BuildFormButtons(RenderTreeBuilder buttons)
        {
            buttons.OpenElement(70, "div");
            buttons.AddAttribute(71, "class", "modal-form-footer");

            buttons.OpenComponent<TelerikButton>(72);
            // Each EventCallback is created with this as the receiver, so the component re-renders
            // after the view model handler finishes.
            buttons.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            buttons.AddAttribute(74, "Class", "primary-link");
            buttons.AddAttribute(75, "ChildContent", (RenderFragment)(text => text.AddContent(76, "Cancel")));
            buttons.CloseComponent();
            buttons.AddMarkupContent(77, "\n            ");

            buttons.OpenComponent<TelerikButton>(78);
            buttons.AddAttribute(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
            buttons.AddAttribute(80, "Rounded", "full");
            buttons.AddAttribute(81, "Class", "primary-transparent");
            // Export is enabled only while CanRun is true. Run Report sets no Enabled attribute,
            // so it stays clickable whatever CanRun is.
            buttons.AddAttribute(82, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(83, "ChildContent", (RenderFragment)(text => text.AddContent(84, "Export")));
            buttons.CloseComponent();
            buttons.AddMarkupContent(85, "\n            ");

            buttons.OpenComponent<TelerikButton>(86);
            buttons.AddAttribute(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
            buttons.AddAttribute(88, "Rounded", "full");
            buttons.AddAttribute(89, "ThemeColor", "primary");
            buttons.AddAttribute(90, "ChildContent", (RenderFragment)(text => text.AddContent(91, "Run Report")));
            buttons.CloseComponent();

            buttons.CloseElement();
        }
    }
}
