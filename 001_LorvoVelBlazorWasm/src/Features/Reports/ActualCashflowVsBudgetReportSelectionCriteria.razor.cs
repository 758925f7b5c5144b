/*
 * Renders the selection form for the actual-cashflow-versus-budget report and binds its inputs
 * straight to an injected view model that holds the form state, the lookup lists and the actions.
 * While the view model reports it is loading, only a centred spinner is drawn. Otherwise a Telerik
 * form shows department, officer, account, farm and date inputs, validated with FluentValidation
 * against the view model's EditContext. Each input writes its new value back into the view model,
 * and the footer buttons call the view model's Cancel, ExportReport and RunReport. Initialization
 * awaits the view model's InitializeAsync and only then subscribes to its PropertyChanged, so
 * later view-model changes re-render the component.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;


namespace LorvoVel.BlazorWasm.Features.Reports
{
    /// <summary>
    /// The policy is looked up by this exact name, so it must be registered under the same string
    /// in the app's authorization setup, or authorization fails for this component.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    public class ActualCashflowVsBudgetReportSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// The single source of truth for the form: the component keeps no fields of its own, so
        /// every value shown and every value edited lives on this injected instance.
        /// </summary>
        [Inject] private ActualCashflowVsBudgetReportSelectionCriteriaViewModel ViewModel { get; set; }

        /// <summary>
        /// The integer passed to each builder call is a sequence number that Blazor's diff uses to
        /// match output between renders. When inserting or moving markup, give the new calls
        /// numbers that are unique and fixed in source order, not computed at runtime, or the diff
        /// can reuse the wrong nodes.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Only one of the two branches is emitted per render, so the form and its EditContext
            // are not in the tree at all while loading. When IsLoading flips, the whole form is
            // rebuilt rather than hidden.
            if (ViewModel.IsLoading)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");

                __builder.OpenComponent<TelerikLoader>(2);
                // Repeats IsLoading, which is always true inside this branch, so the loader is
                // visible whenever this branch renders.
                __builder.AddAttribute(3, nameof(TelerikLoader.Visible), ViewModel.IsLoading);
                __builder.AddAttribute(4, "Size", "lg");
                __builder.CloseComponent();

                __builder.CloseElement();
            }
            else
            {
                __builder.OpenComponent<TelerikForm>(5);
                __builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
                // Model and EditContext both point at view-model state, so the form's validation
                // messages and the FluentValidation validator work on the same context that the
                // view model exposes.
                __builder.AddAttribute(7, "Model", ViewModel);
                __builder.AddAttribute(8, "EditContext", ViewModel.EditContext);

                __builder.AddAttribute(9, "FormValidation", (RenderFragment)((__builder2) =>
                {
                    // Takes no parameters and finds its validator for the form model by type
                    // through FluentValidation, so validation rules live outside this component.
                    __builder2.OpenComponent<FluentValidationValidator>(10);
                    __builder2.CloseComponent();
                }));

                __builder.AddAttribute(11, "FormItems", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenElement(12, "div");
                    __builder2.AddAttribute(13, "class", "modal-form-content");

                    __builder2.OpenElement(14, "label");
                    __builder2.AddAttribute(15, "class", "k-label k-form-label");
                    // The form heading comes from the view model at render time, so it updates on
                    // the next render after Name changes.
                    __builder2.AddContent(16, ViewModel.Name);
                    __builder2.CloseElement();

                    __builder2.AddMarkupContent(17, "\n            ");
                    __builder2.OpenComponent<FormGroup>(18);
                    // Two columns with 15px spacing. Items with ColSpan 2 fill a whole row, while
                    // the two date items have no ColSpan and so take one column each, sitting side
                    // by side: department, officer, account and farm stack one per row, then start
                    // and end share the last row.
                    __builder2.AddAttribute(19, nameof(FormGroup.Columns), 2);
                    __builder2.AddAttribute(20, nameof(FormGroup.ColumnSpacing), "15px");

                    __builder2.AddAttribute(21, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.OpenComponent<FormItem>(22);
                        // Field names are plain strings that should match view-model property
                        // names so the form item lines up with the bound property for validation.
                        __builder3.AddAttribute(23, nameof(FormItem.Field), "DepartmentId");
                        __builder3.AddAttribute(24, nameof(FormItem.ColSpan), 2);

                        __builder3.AddAttribute(25, "Template", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n                        ");
                            // The department list uses BankDto as its item type and binds on its
                            // Name and Id properties through the TextField and ValueField strings,
                            // so any item passed in Departments must carry those two properties.
                            __builder4.OpenComponent<TelerikDropDownList<BankDto, int?>>(27);
                            __builder4.AddAttribute(28, nameof(TelerikDropDownList<BankDto, int?>.Data), ViewModel.Departments);
                            __builder4.AddAttribute(29, nameof(TelerikDropDownList<BankDto, int?>.TextField), "Name");
                            __builder4.AddAttribute(30, nameof(TelerikDropDownList<BankDto, int?>.ValueField), "Id");
                            // OnChange runs in addition to ValueChanged and goes through
                            // OnDepartmentDropDownChange, which hands the raw selected value to
                            // the shared helper.
                            __builder4.AddAttribute(31, nameof(TelerikDropDownList<BankDto, int?>.OnChange), EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                            // The shared helper runs for each rendered department item and is
                            // given the item type BankDto explicitly.
                            __builder4.AddAttribute(32, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                            __builder4.AddAttribute(33, nameof(TelerikDropDownList<BankDto, int?>.Id), "department");
                            __builder4.AddAttribute(34, nameof(TelerikDropDownList<BankDto, int?>.Value), ViewModel.DepartmentId);
                            // Writing the value through an EventCallback created with this
                            // component as receiver makes Blazor re-render the component after the
                            // assignment, so dependent inputs such as the account autocomplete get
                            // the new DepartmentId.
                            __builder4.AddAttribute(35, nameof(TelerikDropDownList<BankDto, int?>.ValueChanged), EventCallback.Factory.Create<int?>(this, __value => ViewModel.DepartmentId = __value));
                            // ValueExpression lets the form identify the bound field, which is
                            // what ties this input to the validation message rendered just below
                            // it.
                            __builder4.AddAttribute(36, nameof(TelerikDropDownList<BankDto, int?>.ValueExpression), (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(37, "\n                        ");
                            __builder4.OpenComponent<TelerikValidationMessage<int?>>(38);
                            __builder4.AddAttribute(39, nameof(TelerikValidationMessage<int?>.For), (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(40, "\n                ");
                        __builder3.OpenComponent<FormItem>(41);
                        __builder3.AddAttribute(42, nameof(FormItem.Field), "OfficerId");
                        __builder3.AddAttribute(43, nameof(FormItem.ColSpan), 2);

                        __builder3.AddAttribute(44, "Template", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddMarkupContent(45, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>\n                        ");
                            // Unlike the department list, text and value fields are taken with
                            // nameof, so renaming UserOutDto properties keeps these bindings in
                            // step.
                            __builder4.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(46);
                            __builder4.AddAttribute(47, nameof(TelerikDropDownList<UserOutDto, int?>.Data), ViewModel.Officers);
                            __builder4.AddAttribute(48, nameof(TelerikDropDownList<UserOutDto, int?>.TextField), nameof(UserOutDto.Name));
                            __builder4.AddAttribute(49, nameof(TelerikDropDownList<UserOutDto, int?>.ValueField), nameof(UserOutDto.Id));
                            // With int? values, a null OfficerId shows the (All) text, so clearing
                            // the selection means no officer filter is picked.
                            __builder4.AddAttribute(50, nameof(TelerikDropDownList<UserOutDto, int?>.DefaultText), "(All)");
                            __builder4.AddAttribute(51, nameof(TelerikDropDownList<UserOutDto, int?>.Id), "accountOfficer");
                            __builder4.AddAttribute(52, nameof(TelerikDropDownList<UserOutDto, int?>.Value), ViewModel.OfficerId);
                            __builder4.AddAttribute(53, nameof(TelerikDropDownList<UserOutDto, int?>.ValueChanged), EventCallback.Factory.Create<int?>(this, __value => ViewModel.OfficerId = __value));
                            __builder4.AddAttribute(54, nameof(TelerikDropDownList<UserOutDto, int?>.ValueExpression), (Expression<Func<int?>>)(() => ViewModel.OfficerId));

                            __builder4.AddAttribute(55, "DropDownListSettings", (RenderFragment)((__builder5) =>
                            {
                                __builder5.OpenComponent<DropDownListPopupSettings>(56);
                                // An auto popup height sizes the list to its items instead of a
                                // fixed height.
                                __builder5.AddAttribute(57, nameof(DropDownListPopupSettings.Height), "auto");
                                __builder5.CloseComponent();
                            }));

                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(58, "\n                        ");
                            __builder4.OpenComponent<TelerikValidationMessage<int?>>(59);
                            __builder4.AddAttribute(60, nameof(TelerikValidationMessage<int?>.For), (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(61, "\n                ");
                        __builder3.OpenComponent<FormItem>(62);
                        __builder3.AddAttribute(63, nameof(FormItem.Field), "AccountId");
                        __builder3.AddAttribute(64, nameof(FormItem.ColSpan), 2);
                        __builder3.AddAttribute(65, "Template", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddMarkupContent(66, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>\n                        ");
                            // The account search receives the current OfficerId and DepartmentId,
                            // so the account choices depend on the two dropdowns above. The
                            // attribute names come from nameof on view-model members, which only
                            // works while the Autocomplete parameters carry the same names.
                            __builder4.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Autocomplete>(67);
                            __builder4.AddAttribute(68, "RouteEntity", "account");
                            __builder4.AddAttribute(69, "Id", "account");
                            __builder4.AddAttribute(70, nameof(ViewModel.OfficerId), ViewModel.OfficerId);
                            // IgnoreStatus and the route entity string are passed as literals, so
                            // their meaning is set inside the Autocomplete component.
                            __builder4.AddAttribute(71, "IgnoreStatus", true);
                            __builder4.AddAttribute(72, "Placeholder", "(All)");
                            __builder4.AddAttribute(73, "SelectedId", ViewModel.AccountId);
                            // AccountId is a non-nullable int, so the callback is typed int to
                            // match. This input binds SelectedId, whereas the farm input below
                            // binds the nullable SelectedIdNullable.
                            __builder4.AddAttribute(74, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, __value => ViewModel.AccountId = __value));
                            __builder4.AddAttribute(75, nameof(ViewModel.DepartmentId), ViewModel.DepartmentId);
                            // The binding runs both ways: the autocomplete can push a new
                            // DepartmentId back into the view model, which can change the
                            // department dropdown's value on the next render.
                            __builder4.AddAttribute(76, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, __value => ViewModel.DepartmentId = __value));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(77, "\n                        ");
                            __builder4.OpenComponent<TelerikValidationMessage<int>>(78);
                            // The validation expression is typed Func<int> because AccountId is
                            // not nullable, unlike the other selectors.
                            __builder4.AddAttribute(79, nameof(TelerikValidationMessage<int>.For), (Expression<Func<int>>)(() => ViewModel.AccountId));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(80, "\n                ");
                        __builder3.OpenComponent<FormItem>(81);
                        __builder3.AddAttribute(82, nameof(FormItem.Field), "FarmId");
                        __builder3.AddAttribute(83, nameof(FormItem.ColSpan), 2);
                        // The farm item is enabled only while the view model reports
                        // AccountSpecified, so the farm search depends on an account being chosen
                        // first.
                        __builder3.AddAttribute(84, nameof(FormItem.Enabled), ViewModel.AccountSpecified);
                        __builder3.AddAttribute(85, "Template", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddMarkupContent(86, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>\n                        ");
                            __builder4.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Autocomplete>(87);
                            __builder4.AddAttribute(88, "RouteEntity", "farm");
                            __builder4.AddAttribute(89, "Id", "farm");
                            __builder4.AddAttribute(90, nameof(LorvoVel.BlazorWasm.Features.Components.Autocomplete.Placeholder), "(All)");
                            // The account is passed as a nullable int to the farm search, so the
                            // farm list follows the chosen account and updates when AccountId
                            // changes.
                            __builder4.AddAttribute(91, "AccountId", (int?)ViewModel.AccountId);
                            __builder4.AddAttribute(92, "SelectedIdNullable", ViewModel.FarmId);
                            __builder4.AddAttribute(93, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, __value => ViewModel.FarmId = __value));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(94, "\n                        ");
                            __builder4.OpenComponent<TelerikValidationMessage<int?>>(95);
                            __builder4.AddAttribute(96, nameof(TelerikValidationMessage<int?>.For), (Expression<Func<int?>>)(() => ViewModel.FarmId));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(97, "\n                ");
                        __builder3.OpenComponent<FormItem>(98);
                        __builder3.AddAttribute(99, nameof(FormItem.Field), "StartDate");

                        __builder3.AddAttribute(100, "Template", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddMarkupContent(101, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>\n                        ");
                            __builder4.OpenComponent<TelerikDatePicker<DateTime?>>(102);
                            // The display and input format is month/day/year, for example
                            // 03/07/2024 for the seventh of March, whatever the browser's culture.
                            __builder4.AddAttribute(103, "Format", "MM/dd/yyyy");
                            __builder4.AddAttribute(104, nameof(TelerikDatePicker<DateTime?>.Id), "startDate");
                            __builder4.AddAttribute(105, nameof(TelerikDatePicker<DateTime?>.Value), ViewModel.StartDate);
                            // Start and end dates are nullable, so clearing a picker stores null
                            // in the view model. Any check that the range is complete or ordered
                            // is left to the validator.
                            __builder4.AddAttribute(106, nameof(TelerikDatePicker<DateTime?>.ValueChanged), EventCallback.Factory.Create<DateTime?>(this, __value => ViewModel.StartDate = __value));
                            __builder4.AddAttribute(107, nameof(TelerikDatePicker<DateTime?>.ValueExpression), (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(108, "\n                        ");
                            __builder4.OpenComponent<TelerikValidationMessage<DateTime?>>(109);
                            // nameof yields just "For" whatever the generic argument, so the int?
                            // in this nameof has no effect on the date type; the expression itself
                            // is typed to DateTime? to match the property.
                            __builder4.AddAttribute(110, nameof(TelerikValidationMessage<int?>.For), (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(111, "\n                ");
                        __builder3.OpenComponent<FormItem>(112);
                        __builder3.AddAttribute(113, nameof(FormItem.Field), "EndDate");
                        __builder3.AddAttribute(114, "Template", (RenderFragment)((__builder4) =>
                        {
                            __builder4.AddMarkupContent(115, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>\n                        ");
                            __builder4.OpenComponent<TelerikDatePicker<DateTime?>>(116);
                            // Uses the same format as the start date so both ends of the range
                            // read alike.
                            __builder4.AddAttribute(117, "Format", "MM/dd/yyyy");
                            __builder4.AddAttribute(118, nameof(TelerikDatePicker<DateTime?>.Id), "endDate");
                            __builder4.AddAttribute(119, nameof(TelerikDatePicker<DateTime?>.Value), ViewModel.EndDate);
                            __builder4.AddAttribute(120, nameof(TelerikDatePicker<DateTime?>.ValueChanged), EventCallback.Factory.Create<DateTime?>(this, __value => ViewModel.EndDate = __value));
                            __builder4.AddAttribute(121, nameof(TelerikDatePicker<DateTime?>.ValueExpression), (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(122, "\n                        ");
                            __builder4.OpenComponent<TelerikValidationMessage<DateTime?>>(123);
                            __builder4.AddAttribute(124, nameof(TelerikValidationMessage<int?>.For), (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();

                    __builder2.CloseElement();
                }));

                __builder.AddAttribute(125, "FormButtons", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenElement(126, "div");
                    __builder2.AddAttribute(127, "class", "modal-form-footer");

                    __builder2.OpenComponent<TelerikButton>(128);
                    // Cancel is not gated by CanRun, so it stays clickable even when the report
                    // cannot run.
                    __builder2.AddAttribute(129, nameof(TelerikButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.Cancel));
                    __builder2.AddAttribute(130, nameof(TelerikButton.Class), "primary-link");

                    __builder2.AddAttribute(131, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.AddContent(132, "Cancel");
                    }));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(133, "\n            ");

                    __builder2.OpenComponent<TelerikButton>(134);
                    // Export and Run Report are both enabled by the same CanRun value, so anything
                    // that changes whether the report can run affects both buttons together on the
                    // next render.
                    __builder2.AddAttribute(135, nameof(TelerikButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.ExportReport));
                    __builder2.AddAttribute(136, nameof(TelerikButton.Rounded), "full");
                    __builder2.AddAttribute(137, nameof(TelerikButton.Class), "primary-transparent");
                    __builder2.AddAttribute(138, nameof(TelerikButton.Enabled), ViewModel.CanRun);

                    __builder2.AddAttribute(139, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.AddContent(140, "Export");
                    }));
                    __builder2.CloseComponent();

                    __builder2.AddMarkupContent(141, "\n            ");
                    __builder2.OpenComponent<TelerikButton>(142);
                    // ThemeColor primary marks Run Report as the main action, while Export uses a
                    // transparent class.
                    __builder2.AddAttribute(143, nameof(TelerikButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.RunReport));
                    __builder2.AddAttribute(144, nameof(TelerikButton.Rounded), "full");
                    __builder2.AddAttribute(145, nameof(TelerikButton.ThemeColor), "primary");
                    __builder2.AddAttribute(146, nameof(TelerikButton.Enabled), ViewModel.CanRun);

                    __builder2.AddAttribute(147, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.AddContent(148, "Run Report");
                    }));
                    __builder2.CloseComponent();

                    __builder2.CloseElement();
                }));

                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Order matters: InitializeAsync is awaited before the PropertyChanged handler is
        /// attached, so changes raised during initialization do not call StateHasChanged
        /// themselves. Blazor still renders once when the first await yields and again after this
        /// method completes.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();

            // The discard parameters ignore the sender and event arguments. Any property change,
            // whichever property it is, triggers a full re-render of this component.
            ViewModel.PropertyChanged += (_, _) => StateHasChanged();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Receives the raw selection as object because it is wired to OnChange, which gives no
        /// typed value.
        /// </summary>
        private void OnDepartmentDropDownChange(object valueId)
        {
            // The property and lookup are passed to the helper as names rather than values, so
            // nameof keeps these strings valid if DepartmentId or Departments is renamed on the
            // view model.
            DropDownDisableHelper.OnDropDownChange(viewModel: ViewModel, valueId: valueId, valuePropertyPath: nameof(ViewModel.DepartmentId), lookupName: nameof(ViewModel.Departments));
        }
    }
}
