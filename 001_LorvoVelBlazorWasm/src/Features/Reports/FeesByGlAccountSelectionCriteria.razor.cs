/*
 * Builds the selection form for a fees-by-GL-account report by hand with RenderTreeBuilder, with
 * every field bound two-way to an injected view model that holds all state. OnInitializedAsync
 * awaits the view model's initialization and then re-renders whenever it raises PropertyChanged.
 * While IsLoading is true, only the style block and a centered loader are emitted. Otherwise the
 * form shows department, officer, account, farm, date range and report-type inputs,
 * FluentValidation messages, and Cancel, Export and Run Report buttons. Those buttons call
 * straight into the view model.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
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
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports
{
    /// <summary>
    /// Only users who satisfy the "CydeNexUser" authorization policy can render this component.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    public class FeesByGlAccountSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// The form reads and writes all of its state through this one view model, so nothing is
        /// kept on the component itself.
        /// </summary>
        [Inject] private FeesByGlAccountSelectionCriteriaViewModel ViewModel { get; set; }

        /// <summary>
        /// The sequence numbers passed to each builder call are fixed literals because Blazor's
        /// diffing uses them to match frames between renders. Reusing or reordering a number would
        /// confuse that matching, so new frames need unused numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "style");
            // This rule greys out and blocks clicks on one item of the report-type radio group,
            // whose item style is "disabled-items". nth-child is 1-based, so a
            // DisabledReportTypeIndex of 2 produces "li:nth-child(2)" and disables the second
            // report type.
            builder.AddMarkupContent(1, "\n    .disabled-items li:nth-child(");
            builder.AddContent(2, ViewModel.DisabledReportTypeIndex);
            builder.AddMarkupContent(3, ") {\n                    outline: none;\n                    cursor: default;\n                    opacity: 0.6;\n                    -webkit-filter: grayscale(0.1);\n                    filter: grayscale(0.1);\n                    pointer-events: none;\n                    box-shadow: none;\n    }\n");
            builder.CloseElement();

            // Blazor renders once while OnInitializedAsync is still awaiting. This branch covers
            // that render and returns before the form is built, so the form never sees half-loaded
            // lists.
            if (ViewModel.IsLoading)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                builder.OpenComponent<TelerikLoader>(6);
                // Inside this branch IsLoading is always true, so the loader is always visible
                // when it is rendered.
                builder.AddAttribute(7, "Visible", ViewModel.IsLoading);
                builder.AddAttribute(8, "Size", "lg");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // Model and EditContext both come from the view model, so validation state lives there
            // and not in the form.
            builder.OpenComponent<TelerikForm>(9);
            builder.AddAttribute(10, "ButtonsLayout", FormButtonsLayout.Start);
            builder.AddAttribute(11, "Model", ViewModel);
            builder.AddAttribute(12, "EditContext", ViewModel.EditContext);
            // The FluentValidation validator attaches to the form's EditContext, which supplies
            // the messages shown by each TelerikValidationMessage.
            builder.AddAttribute(13, "FormValidation", new RenderFragment(validation =>
            {
                validation.OpenComponent<FluentValidationValidator>(14);
                validation.CloseComponent();
            }));
            // FormGroup lays its items on a two-column grid. Items with ColSpan 2 take a full row,
            // and the two date pickers without it sit side by side.
            builder.AddAttribute(15, "FormItems", new RenderFragment(items =>
            {
                items.OpenElement(16, "div");
                items.AddAttribute(17, "class", "modal-form-content");
                items.OpenElement(18, "label");
                items.AddAttribute(19, "class", "k-label k-form-label");
                items.AddContent(20, ViewModel.Name);
                items.CloseElement();

                items.OpenComponent<FormGroup>(21);
                items.AddAttribute(22, "Columns", 2);
                items.AddAttribute(23, "ColumnSpacing", "15px");
                items.AddAttribute(24, "ChildContent", new RenderFragment(group =>
                {
                    group.OpenComponent<FormItem>(25);
                    group.AddAttribute(26, "Field", "DepartmentId");
                    group.AddAttribute(27, "ColSpan", 2);
                    group.AddAttribute(28, "Template", new RenderFragment(template =>
                    {
                        template.AddMarkupContent(29, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
                        // Departments are listed as BankDto items, with Name shown and Id stored.
                        // A null DepartmentId shows the "(All)" text.
                        template.OpenComponent<TelerikDropDownList<BankDto, int?>>(30);
                        template.AddAttribute(31, "Data", ViewModel.Departments);
                        template.AddAttribute(32, "TextField", nameof(BankDto.Name));
                        template.AddAttribute(33, "ValueField", nameof(BankDto.Id));
                        template.AddAttribute(34, "DefaultText", "(All)");
                        // OnChange fires in addition to ValueChanged and passes the raw value as
                        // object to OnDepartmentDropDownChange.
                        template.AddAttribute(35, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                        // Each rendered department item is passed to the shared helper, which
                        // receives the item's render arguments.
                        template.AddAttribute(36, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                        template.AddAttribute(37, "Id", "department");
                        template.AddAttribute(38, "Value", ViewModel.DepartmentId);
                        template.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                        // ValueExpression names the bound property so that the EditContext and the
                        // validation message below can identify this field.
                        template.AddAttribute(40, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                        template.CloseComponent();
                        template.OpenComponent<TelerikValidationMessage<int?>>(41);
                        template.AddAttribute(42, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                        template.CloseComponent();
                    }));
                    group.CloseComponent();

                    group.OpenComponent<FormItem>(43);
                    group.AddAttribute(44, "Field", "OfficerId");
                    group.AddAttribute(45, "ColSpan", 2);
                    group.AddAttribute(46, "Template", new RenderFragment(template =>
                    {
                        template.AddMarkupContent(47, "<label class=\"k-label k-form-label\" for=\"officer\">Officer</label>");
                        // Officer selection writes OfficerId, which the account autocomplete reads
                        // below. Changing the officer therefore changes the account lookup's input
                        // on the next render.
                        template.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(48);
                        template.AddAttribute(49, "Data", ViewModel.Officers);
                        template.AddAttribute(50, "TextField", nameof(UserOutDto.Name));
                        template.AddAttribute(51, "ValueField", nameof(UserOutDto.Id));
                        template.AddAttribute(52, "DefaultText", "All");
                        template.AddAttribute(53, "Id", "officer");
                        template.AddAttribute(54, "Value", ViewModel.OfficerId);
                        template.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
                        template.AddAttribute(56, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                        // The popup height is set to auto so the list sizes to its contents.
                        template.AddAttribute(57, "DropDownListSettings", new RenderFragment(settings =>
                        {
                            settings.OpenComponent<DropDownListPopupSettings>(58);
                            settings.AddAttribute(59, "Height", "auto");
                            settings.CloseComponent();
                        }));
                        template.CloseComponent();
                        template.OpenComponent<TelerikValidationMessage<int?>>(60);
                        template.AddAttribute(61, "For", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                        template.CloseComponent();
                    }));
                    group.CloseComponent();

                    group.OpenComponent<FormItem>(62);
                    group.AddAttribute(63, "Field", "AccountId");
                    group.AddAttribute(64, "ColSpan", 2);
                    group.AddAttribute(65, "Template", new RenderFragment(template =>
                    {
                        template.AddMarkupContent(66, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
                        // The account lookup gets OfficerId and DepartmentId as inputs, with
                        // IgnoreStatus set to true. The selected account lands in the non-nullable
                        // AccountId.
                        template.OpenComponent<Autocomplete>(67);
                        template.AddAttribute(68, "RouteEntity", "account");
                        template.AddAttribute(69, "Id", "account");
                        template.AddAttribute(70, "OfficerId", ViewModel.OfficerId);
                        template.AddAttribute(71, "IgnoreStatus", (bool?)true);
                        template.AddAttribute(72, "Placeholder", "(All)");
                        template.AddAttribute(73, "SelectedId", ViewModel.AccountId);
                        template.AddAttribute(74, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
                        template.AddAttribute(75, "DepartmentId", ViewModel.DepartmentId);
                        // The account lookup can also push a department back through
                        // DepartmentIdChanged, which updates DepartmentId and, in turn, the
                        // department dropdown above.
                        template.AddAttribute(76, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                        template.CloseComponent();
                        // The type argument is int to match the non-nullable AccountId, unlike the
                        // int? messages on the other lookups.
                        template.OpenComponent<TelerikValidationMessage<int>>(77);
                        template.AddAttribute(78, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
                        template.CloseComponent();
                    }));
                    group.CloseComponent();

                    group.OpenComponent<FormItem>(79);
                    group.AddAttribute(80, "Field", "FarmId");
                    group.AddAttribute(81, "ColSpan", 2);
                    // The farm item is enabled only while the view model reports AccountSelected.
                    // The farm lookup depends on the chosen account.
                    group.AddAttribute(82, "Enabled", ViewModel.AccountSelected);
                    group.AddAttribute(83, "Template", new RenderFragment(template =>
                    {
                        template.AddMarkupContent(84, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>");
                        template.OpenComponent<Autocomplete>(85);
                        template.AddAttribute(86, "RouteEntity", "farm");
                        template.AddAttribute(87, "Id", "farm");
                        template.AddAttribute(88, "Placeholder", "(All)");
                        // AccountId is cast to int? because the farm autocomplete takes a nullable
                        // account id. OnlyOpenFarms is false, so the lookup is not limited to open
                        // farms.
                        template.AddAttribute(89, "AccountId", (int?)ViewModel.AccountId);
                        template.AddAttribute(90, "OnlyOpenFarms", (bool?)false);
                        template.AddAttribute(91, "SelectedIdNullable", ViewModel.FarmId);
                        // FarmId is nullable and bound through the SelectedIdNullable pair, so
                        // clearing it leaves null (shown as "(All)").
                        template.AddAttribute(92, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
                        template.CloseComponent();
                        template.OpenComponent<TelerikValidationMessage<int?>>(93);
                        template.AddAttribute(94, "For", (Expression<Func<int?>>)(() => ViewModel.FarmId));
                        template.CloseComponent();
                    }));
                    group.CloseComponent();

                    group.OpenComponent<FormItem>(95);
                    group.AddAttribute(96, "Field", "StartDate");
                    group.AddAttribute(97, "Template", new RenderFragment(template =>
                    {
                        template.AddMarkupContent(98, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>");
                        // Start and end dates are non-nullable DateTime values shown in MM/dd/yyyy
                        // format.
                        template.OpenComponent<TelerikDatePicker<DateTime>>(99);
                        template.AddAttribute(100, "Format", "MM/dd/yyyy");
                        template.AddAttribute(101, "Id", "startDate");
                        template.AddAttribute(102, "Value", ViewModel.StartDate);
                        template.AddAttribute(103, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => ViewModel.StartDate = value));
                        template.AddAttribute(104, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.StartDate));
                        template.CloseComponent();
                        template.OpenComponent<TelerikValidationMessage<DateTime>>(105);
                        template.AddAttribute(106, "For", (Expression<Func<DateTime>>)(() => ViewModel.StartDate));
                        template.CloseComponent();
                    }));
                    group.CloseComponent();

                    group.OpenComponent<FormItem>(107);
                    group.AddAttribute(108, "Field", "EndDate");
                    group.AddAttribute(109, "Template", new RenderFragment(template =>
                    {
                        template.AddMarkupContent(110, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>");
                        template.OpenComponent<TelerikDatePicker<DateTime>>(111);
                        template.AddAttribute(112, "Format", "MM/dd/yyyy");
                        template.AddAttribute(113, "Id", "endDate");
                        template.AddAttribute(114, "Value", ViewModel.EndDate);
                        template.AddAttribute(115, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => ViewModel.EndDate = value));
                        template.AddAttribute(116, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.EndDate));
                        template.CloseComponent();
                        template.OpenComponent<TelerikValidationMessage<DateTime>>(117);
                        template.AddAttribute(118, "For", (Expression<Func<DateTime>>)(() => ViewModel.EndDate));
                        template.CloseComponent();
                    }));
                    group.CloseComponent();

                    group.OpenComponent<FormItem>(119);
                    group.AddAttribute(120, "Field", "SelectedReportType");
                    group.AddAttribute(121, "ColSpan", 2);
                    group.AddAttribute(122, "Template", new RenderFragment(template =>
                    {
                        // Report types are plain strings, and the selected string is stored in
                        // SelectedReportType. This group has no validation message of its own.
                        template.OpenComponent<TelerikRadioGroup<string, string>>(123);
                        template.AddAttribute(124, "Data", ViewModel.ReportTypes);
                        template.AddAttribute(125, "Layout", RadioGroupLayout.Horizontal);
                        // This class name is what the style block at the top selects to disable
                        // one report type by position.
                        template.AddAttribute(126, "ItemStyle", "disabled-items");
                        template.AddAttribute(127, "Value", ViewModel.SelectedReportType);
                        template.AddAttribute(128, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.SelectedReportType = value));
                        template.AddAttribute(129, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.SelectedReportType));
                        template.CloseComponent();
                    }));
                    group.CloseComponent();
                }));
                items.CloseComponent();
                items.CloseElement();
            }));
            // All three buttons use EventCallback.Factory with this component as receiver, so the
            // component re-renders after each handler finishes.
            builder.AddAttribute(130, "FormButtons", new RenderFragment(buttons =>
            {
                buttons.OpenElement(131, "div");
                buttons.AddAttribute(132, "class", "modal-form-footer");

                buttons.OpenComponent<TelerikButton>(133);
                // Cancel is wrapped as a synchronous Action, while Export and Run Report are
                // awaited as Func<Task>.
                buttons.AddAttribute(134, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.Cancel)));
                buttons.AddAttribute(135, "Class", "primary-link");
                buttons.AddAttribute(136, "ChildContent", new RenderFragment(content => content.AddContent(137, "Cancel")));
                buttons.CloseComponent();

                buttons.OpenComponent<TelerikButton>(138);
                buttons.AddAttribute(139, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.ExportReport)));
                buttons.AddAttribute(140, "Rounded", "full");
                buttons.AddAttribute(141, "Class", "primary-transparent");
                // Export is clickable only while the view model's CanRun is true.
                buttons.AddAttribute(142, "Enabled", ViewModel.CanRun);
                buttons.AddAttribute(143, "ChildContent", new RenderFragment(content => content.AddContent(144, "Export")));
                buttons.CloseComponent();

                buttons.OpenComponent<TelerikButton>(145);
                buttons.AddAttribute(146, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.RunReport)));
                buttons.AddAttribute(147, "Rounded", "full");
                buttons.AddAttribute(148, "ThemeColor", "primary");
                buttons.AddAttribute(149, "ChildContent", new RenderFragment(content => content.AddContent(150, "Run Report")));
                buttons.CloseComponent();

                buttons.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// InitializeAsync is awaited before the PropertyChanged subscription, so changes raised
        /// during initialization are not forwarded by this handler. The render that follows
        /// completion of this method shows their result.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
            // Any property change on the view model re-renders the form, including changes made
            // outside the bound inputs, such as loading state or report results.
            ViewModel.PropertyChanged += (_, _) => StateHasChanged();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// The view model, the raw value and the two property names are passed to the helper.
        /// nameof keeps those strings in step if the properties are renamed.
        /// </summary>
        private void OnDepartmentDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(
                ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }
    }
}
