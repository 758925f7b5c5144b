/*
 * Renders a Telerik form, built directly with the render tree builder, that collects two report
 * criteria: a department and a GL account. Both inputs are Telerik dropdowns that read from and
 * write back to one injected view model. That view model also provides the edit context, both
 * option lists, the form title and the button handlers. The component first awaits the view
 * model's initialization and then re-renders on every PropertyChanged it raises. Validation goes
 * through Fluent validation attached to the view model's edit context, and each field shows its
 * messages through an expression pointing at the same property.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Authorization;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports
{
    /// <summary>
    /// Component for entering search conditions for the FeeRatesByChartGlAccount report.
    /// </summary>
    [Authorize(Policy = Policies.CydeNexUser)]
    public class FeeRatesByChartGlAccountSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// Assigned by dependency injection before initialization; null! only covers the nullable
        /// warning for that gap.
        /// </summary>
        [Inject] private ViewModels.FeeRatesByChartGlAccountSelectionCriteriaViewModel ViewModel { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            // Initialization finishes before the change handler is attached, so only later
            // property changes cause re-renders.
            await ViewModel.InitializeAsync();
            // Because the handler re-renders on every property change, updates the view model
            // makes on its own, such as new option lists, appear without the dropdowns asking for
            // them.
            ViewModel.PropertyChanged += (_, _) => StateHasChanged();

            await base.OnInitializedAsync();
        }

        private void OnDepartmentDropDownChange(object valueId)
        {
            // The helper works on the view model through the property names given here, the bound
            // DepartmentId and its Departments list, together with the newly chosen value.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikForm>(0);
            builder.AddAttribute(1, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            builder.AddAttribute(2, "Model", ViewModel);
            builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
            builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
            {
                validation.OpenComponent<FluentValidationValidator>(5);
                validation.CloseComponent();
            }));
            builder.AddAttribute(6, "FormItems", (RenderFragment)BuildFormItems);
            // Sequence 65 follows the numbers used inside the field fragments; each builder call
            // keeps a fixed number so renders diff frame by frame.
            builder.AddAttribute(65, "FormButtons", (RenderFragment)BuildFormButtons);
            builder.CloseComponent();
        }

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

        /// <summary>
        /// Both FormItems span the two columns, so department and GL account sit one per row.
        /// </summary>
        private void BuildFormGroupItems(RenderTreeBuilder group)
        {
            group.OpenComponent<FormItem>(17);
            group.AddAttribute(18, "Field", nameof(ViewModel.DepartmentId));
            group.AddAttribute(19, "ColSpan", 2);
            group.AddAttribute(20, "Template", (RenderFragment)BuildDepartmentItem);
            group.CloseComponent();
            group.AddMarkupContent(35, "\n                ");
            group.OpenComponent<FormItem>(36);
            group.AddAttribute(37, "Field", nameof(ViewModel.GlAccountId));
            group.AddAttribute(38, "ColSpan", 2);
            group.AddAttribute(39, "Template", (RenderFragment)BuildGlAccountItem);
            group.CloseComponent();
        }

        private void BuildDepartmentItem(RenderTreeBuilder item)
        {
            // The same expression goes to ValueExpression and to the validation message's For,
            // tying input and message to DepartmentId in the edit context.
            Expression<Func<int?>> departmentField = () => ViewModel.DepartmentId;

            item.AddMarkupContent(21, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n                        ");
            item.OpenComponent<TelerikDropDownList<BankDto, int?>>(22);
            item.AddAttribute(23, "Data", ViewModel.Departments);
            item.AddAttribute(24, "TextField", "Name");
            item.AddAttribute(25, "ValueField", "Id");
            // ValueChanged writes the value to the view model, while OnChange passes it to the
            // shared helper; OnItemRender calls the helper for each entry as it is drawn.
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

        private void BuildGlAccountItem(RenderTreeBuilder item)
        {
            // GlAccountId is nullable, so the dropdown can show no selection; the asterisk in the
            // label is plain text.
            Expression<Func<int?>> glAccountField = () => ViewModel.GlAccountId;

            item.AddMarkupContent(40, "<label class=\"k-label k-form-label\" for=\"farm\">GL Account *</label>\n                        ");
            item.OpenComponent<TelerikDropDownList<GLAccountOutDto, int?>>(41);
            // TextField and ValueField name GLAccountOutDto's Name and Id members as strings, so
            // renaming those members is not caught at compile time.
            item.AddAttribute(42, "Data", ViewModel.GlAccounts);
            item.AddAttribute(43, "TextField", "Name");
            item.AddAttribute(44, "ValueField", "Id");
            item.AddAttribute(45, "Id", "farm");
            item.AddAttribute(46, "Value", ViewModel.GlAccountId);
            item.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.GlAccountId = value));
            item.AddAttribute(48, "ValueExpression", glAccountField);
            // Sets the popup height to auto, so the open list sizes to its entries.
            item.AddAttribute(49, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(50);
                settings.AddAttribute(51, "Height", "auto");
                settings.CloseComponent();
            }));
            // Each list entry renders as Number, a space, then Name; for example, number 4100 and
            // name Fees show as "4100 Fees".
            item.AddAttribute(52, "ItemTemplate", (RenderFragment<GLAccountOutDto>)(account => row =>
            {
                row.OpenElement(53, "span");
                row.AddContent(54, account.Number);
                row.AddContent(55, " ");
                row.AddContent(56, account.Name);
                row.CloseElement();
            }));
            // Matches ItemTemplate so the selected account shows its number when the list is
            // closed, not just the TextField value; changing one template without the other makes
            // them differ.
            item.AddAttribute(57, "ValueTemplate", (RenderFragment<GLAccountOutDto>)(account => row =>
            {
                row.OpenElement(58, "span");
                row.AddContent(59, account.Number);
                row.AddContent(60, " ");
                row.AddContent(61, account.Name);
                row.CloseElement();
            }));
            item.CloseComponent();
            item.AddMarkupContent(62, "\n                        ");
            item.OpenComponent<TelerikValidationMessage<int?>>(63);
            item.AddAttribute(64, "For", glAccountField);
            item.CloseComponent();
        }

        private void BuildFormButtons(RenderTreeBuilder buttons)
        {
            buttons.OpenElement(66, "div");
            buttons.AddAttribute(67, "class", "modal-form-footer");

            buttons.OpenComponent<TelerikButton>(68);
            // Each handler is created with this as the receiver, so the component re-renders after
            // the view model method completes.
            buttons.AddAttribute(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            buttons.AddAttribute(70, "Class", "primary-link");
            buttons.AddAttribute(71, "ChildContent", (RenderFragment)(text => text.AddContent(72, "Cancel")));
            buttons.CloseComponent();
            buttons.AddMarkupContent(73, "\n            ");

            buttons.OpenComponent<TelerikButton>(74);
            buttons.AddAttribute(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
            buttons.AddAttribute(76, "Rounded", "full");
            buttons.AddAttribute(77, "Class", "primary-transparent");
            // Only Export follows CanRun; Run Report has no Enabled attribute and can always be
            // clicked.
            buttons.AddAttribute(78, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(79, "ChildContent", (RenderFragment)(text => text.AddContent(80, "Export")));
            buttons.CloseComponent();
            buttons.AddMarkupContent(81, "\n            ");

            buttons.OpenComponent<TelerikButton>(82);
            buttons.AddAttribute(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
            buttons.AddAttribute(84, "Rounded", "full");
            buttons.AddAttribute(85, "ThemeColor", "primary");
            buttons.AddAttribute(86, "ChildContent", (RenderFragment)(text => text.AddContent(87, "Run Report")));
            buttons.CloseComponent();

            buttons.CloseElement();
        }
    }
}
