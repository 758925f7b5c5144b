/*
 * Renders the report's selection form against an injected view model that holds every input and
 * flag the form reads or writes. While the view model reports it is loading, only a centered
 * spinner is drawn. After that, a Telerik form binds department, officer, account and start/end
 * date controls two-way to view model properties, and its Cancel, Export and Run Report buttons
 * call view model methods. Initialization loads the view model first and then subscribes to its
 * PropertyChanged event, so any later property change triggers a re-render that refreshes the
 * enabled states and bound values.
 */
#pragma warning disable 1591

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports
{
    /// <summary>
    /// Access requires the current user to satisfy the named authorization policy.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    public class CashStatementReportSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// Supplied by dependency injection. It is the single source of state for the form: every
        /// control reads from it and writes back into it, and the render branch depends on its
        /// IsLoading flag.
        /// </summary>
        [Inject]
        private CashStatementReportSelectionCriteriaViewModel ViewModel { get; set; }

        /// <summary>
        /// The integer passed first to each builder call is a sequence number that Blazor's diffing
        /// uses to match frames between renders. These numbers must stay unique and unchanged
        /// within this method, or the renderer may pair the wrong elements when it updates the
        /// page.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Returns early so that none of the form or its bindings exist until loading finishes.
            // When IsLoading later changes, the PropertyChanged subscription re-renders the
            // component and this branch is skipped.
            if (ViewModel.IsLoading)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                __builder.OpenComponent<Telerik.Blazor.Components.TelerikLoader>(2);
                // Visible is bound to IsLoading, which is always true inside this branch, so the
                // loader always shows while this markup is present.
                __builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
                __builder.AddAttribute(4, "Size", "lg");
                __builder.CloseComponent();
                __builder.CloseElement();
                return;
            }
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikForm>(5);
            __builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)Telerik.Blazor.FormButtonsLayout.Start);
            __builder.AddAttribute(7, "Model", (object)ViewModel);
            // The form receives both the view model as its model and the view model's own
            // EditContext. Validation state therefore lives in that context, where the validator
            // below records messages and the TelerikValidationMessage components read them.
            __builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
            __builder.AddAttribute(9, "FormValidation", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // Runs validation from data-annotation attributes on the view model's properties
                // against the form's EditContext.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(10);
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(11, "FormItems", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "modal-form-content");
                __builder2.OpenElement(14, "label");
                __builder2.AddAttribute(15, "class", "k-label k-form-label");
                // The heading text is taken from ViewModel.Name, so it re-renders whenever that
                // value changes.
                __builder2.AddContent(16, ViewModel.Name);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(17, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.FormGroup>(18);
                __builder2.AddAttribute(19, "Columns", 2);
                __builder2.AddAttribute(20, "ColumnSpacing", "15px");
                __builder2.AddAttribute(21, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(22);
                    // Each FormItem's Field string names the view model property the item edits. A
                    // template replaces the default editor, but the name must still match the
                    // property.
                    __builder3.AddAttribute(23, "Field", "DepartmentId");
                    __builder3.AddAttribute(24, "ColSpan", 2);
                    __builder3.AddAttribute(25, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n                        ");
                        __builder4.OpenComponent<TelerikDropDownList<BankDto, int?>>(27);
                        // Items come from ViewModel.Departments and are typed as BankDto. The list
                        // shows each item's Name and stores its Id as a nullable int.
                        __builder4.AddAttribute(28, "Data", ViewModel.Departments);
                        __builder4.AddAttribute(29, "TextField", "Name");
                        __builder4.AddAttribute(30, "ValueField", "Id");
                        // On a committed change, OnDepartmentDropDownChange receives the selected
                        // value. OnItemRender lets DropDownDisableHelper adjust how each item is
                        // rendered.
                        __builder4.AddAttribute(31, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Object>(this, OnDepartmentDropDownChange));
                        __builder4.AddAttribute(32, "OnItemRender", new System.Action<Telerik.Blazor.Components.DropDownListItemRenderEventArgs<LorvoVel.Shared.Dtos.BankDto>>(LorvoVel.BlazorWasm.Shared.DropDownDisableHelper.OnDropDownItemRender<LorvoVel.Shared.Dtos.BankDto>));
                        __builder4.AddAttribute(33, "Id", "department");
                        __builder4.AddAttribute(34, "Value", ViewModel.DepartmentId);
                        // ValueChanged writes the chosen Id back into ViewModel.DepartmentId.
                        // ValueExpression points at the same property so validation can find the
                        // field.
                        __builder4.AddAttribute(35, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.Int32>>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.DepartmentId = __value, ViewModel.DepartmentId)));
                        __builder4.AddAttribute(36, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(37, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(38);
                    __builder3.AddAttribute(39, "Field", "OfficerId");
                    __builder3.AddAttribute(40, "ColSpan", 2);
                    __builder3.AddAttribute(41, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(42, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>\n                        ");
                        __builder4.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(43);
                        __builder4.AddAttribute(44, "Data", ViewModel.Officers);
                        __builder4.AddAttribute(45, "TextField", "Name");
                        __builder4.AddAttribute(46, "ValueField", "Id");
                        // While OfficerId is null, the list shows "(All)" as its text. Picking an
                        // officer sets OfficerId to that officer's Id.
                        __builder4.AddAttribute(47, "DefaultText", "(All)");
                        __builder4.AddAttribute(48, "Id", "accountOfficer");
                        __builder4.AddAttribute(49, "Value", ViewModel.OfficerId);
                        // Two-way binding for OfficerId. The new value is also passed to the
                        // account autocomplete below on the next render.
                        __builder4.AddAttribute(50, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.Int32>>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.OfficerId = __value, ViewModel.OfficerId)));
                        __builder4.AddAttribute(51, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                        __builder4.AddAttribute(52, "DropDownListSettings", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Telerik.Blazor.Components.DropDownListPopupSettings>(53);
                            // An automatic popup height lets the list size itself to its items
                            // rather than using a fixed height.
                            __builder5.AddAttribute(54, "Height", "auto");
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(55, "\n                        ");
                        // Shows any EditContext validation message recorded for OfficerId directly
                        // under the officer list.
                        __builder4.OpenComponent<TelerikValidationMessage<int?>>(56);
                        __builder4.AddAttribute(57, "For", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(58, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(59);
                    __builder3.AddAttribute(60, "Field", "AccountId");
                    __builder3.AddAttribute(61, "ColSpan", 2);
                    // The account item is enabled only while ViewModel.CanSelectAccount is true.
                    // The value is re-read on every render, and each view model property change
                    // triggers a render.
                    __builder3.AddAttribute(62, "Enabled", ViewModel.CanSelectAccount);
                    __builder3.AddAttribute(63, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(64, "<label class=\"k-label k-form-label\" for=\"account\">Account *</label>\n                        ");
                        __builder4.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Autocomplete>(65);
                        __builder4.AddAttribute(66, "RouteEntity", "account");
                        __builder4.AddAttribute(67, "Id", "account");
                        // The current officer and department selections are passed in as
                        // parameters. The autocomplete receives whatever the user has picked in
                        // the two lists above.
                        __builder4.AddAttribute(68, "OfficerId", ViewModel.OfficerId);
                        // A value of true is passed for IgnoreStatus. It is typed as a nullable
                        // bool to match the parameter.
                        __builder4.AddAttribute(69, "IgnoreStatus", (bool?)true);
                        __builder4.AddAttribute(70, "Placeholder", "(select)");
                        __builder4.AddAttribute(71, "SelectedId", ViewModel.AccountId);
                        // SelectedIdChanged delivers a non-nullable int, which is assigned to
                        // ViewModel.AccountId. TypeCheck makes the callback's type match the
                        // component's parameter type exactly.
                        __builder4.AddAttribute(72, "SelectedIdChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.AccountId = __value, ViewModel.AccountId))));
                        __builder4.AddAttribute(73, "DepartmentId", ViewModel.DepartmentId);
                        // The department is bound two-way here as well. If the autocomplete raises
                        // DepartmentIdChanged, ViewModel.DepartmentId is overwritten, and the
                        // department list above shows the new value on the next render.
                        __builder4.AddAttribute(74, "DepartmentIdChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.Int32>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.Int32>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.DepartmentId = __value, ViewModel.DepartmentId))));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(75, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(76);
                    __builder3.AddAttribute(77, "Field", "StartDate");
                    __builder3.AddAttribute(78, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(79, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>\n                        ");
                        __builder4.OpenComponent<TelerikDatePicker<DateTime?>>(80);
                        // The picker displays and parses dates as month/day/four-digit year. For
                        // example, 3 July 2024 appears as 07/03/2024.
                        __builder4.AddAttribute(81, "Format", "MM/dd/yyyy");
                        __builder4.AddAttribute(82, "Id", "startDate");
                        __builder4.AddAttribute(83, "Value", ViewModel.StartDate);
                        // Writes the picked date, or null when the field is cleared, into
                        // ViewModel.StartDate.
                        __builder4.AddAttribute(84, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.DateTime>>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.StartDate = __value, ViewModel.StartDate)));
                        __builder4.AddAttribute(85, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(86, "\n                        ");
                        // Shows any validation message recorded for StartDate, such as one from a
                        // data-annotation rule on that property.
                        __builder4.OpenComponent<TelerikValidationMessage<DateTime?>>(87);
                        __builder4.AddAttribute(88, "For", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(89, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(90);
                    __builder3.AddAttribute(91, "Field", "EndDate");
                    __builder3.AddAttribute(92, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(93, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>\n                        ");
                        __builder4.OpenComponent<TelerikDatePicker<DateTime?>>(94);
                        __builder4.AddAttribute(95, "Format", "MM/dd/yyyy");
                        __builder4.AddAttribute(96, "Id", "endDate");
                        __builder4.AddAttribute(97, "Value", ViewModel.EndDate);
                        // Same binding as the start date, but targets ViewModel.EndDate.
                        __builder4.AddAttribute(98, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.DateTime>>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.EndDate = __value, ViewModel.EndDate)));
                        __builder4.AddAttribute(99, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(100, "\n                        ");
                        __builder4.OpenComponent<TelerikValidationMessage<DateTime?>>(101);
                        __builder4.AddAttribute(102, "For", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.AddAttribute(103, "FormButtons", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(104, "div");
                __builder2.AddAttribute(105, "class", "modal-form-footer");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(106);
                // Cancel forwards the click straight to ViewModel.Cancel. Whatever closing or
                // navigation follows is handled there.
                __builder2.AddAttribute(107, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.Cancel)));
                __builder2.AddAttribute(108, "Class", "primary-link");
                __builder2.AddAttribute(109, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(110, "Cancel");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(111, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(112);
                // Export calls ViewModel.ExportReport and shares the CanRun gate with Run Report,
                // so both buttons are enabled and disabled together.
                __builder2.AddAttribute(113, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.ExportReport)));
                __builder2.AddAttribute(114, "Rounded", "full");
                __builder2.AddAttribute(115, "Class", "primary-transparent");
                __builder2.AddAttribute(116, "Enabled", ViewModel.CanRun);
                __builder2.AddAttribute(117, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(118, "Export");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(119, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(120);
                // Run Report calls ViewModel.RunReport. Because Enabled is bound to CanRun, the
                // user can't start it until the view model reports that the selections allow a
                // run.
                __builder2.AddAttribute(121, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.RunReport)));
                __builder2.AddAttribute(122, "Rounded", "full");
                __builder2.AddAttribute(123, "ThemeColor", "primary");
                __builder2.AddAttribute(124, "Enabled", ViewModel.CanRun);
                __builder2.AddAttribute(125, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(126, "Run Report");
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
        /// <summary>
        /// InitializeAsync is awaited before anything else. While it is pending, Blazor renders the
        /// component, which shows the loader as long as IsLoading is true.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
            // The handler is attached only after initialization. From then on, every
            // PropertyChanged event calls StateHasChanged, so computed flags such as CanRun and
            // CanSelectAccount, and values changed inside the view model, reach the UI. Changes
            // raised during InitializeAsync are not covered by this handler and rely on Blazor's
            // own render after initialization completes.
            ViewModel.PropertyChanged += (_, _) => { StateHasChanged(); };
            await base.OnInitializedAsync();
        }
        
        /// <summary>
        /// Handles the department list's OnChange event and passes the selected value to
        /// DropDownDisableHelper together with the view model. The names of the bound property and
        /// its item list are passed with nameof, so renaming either property keeps these strings in
        /// step.
        /// </summary>
        private void OnDepartmentDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }
    }
}
