/*
 * Renders the selection form for the estimated accrued fees report and keeps it in step with an
 * injected view model that holds all of the state and actions. While the view model reports
 * loading, only a centered loader is drawn. Otherwise a two-column Telerik form shows department
 * and officer pickers, then one security lookup and one estimated price field for each entry in
 * the view model's security list. Every input writes straight back into the view model or into its
 * own security item, and validation runs through FluentValidation against the view model's
 * EditContext. The view model must finish initializing before the component subscribes to its
 * change notifications; after that, any property change re-renders the form.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Security;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports
{
    /// <summary>
    /// Requires the CydeNexUser authorization policy for this component.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    public class EstimatedAccruedFeesSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// Resolved from dependency injection before any lifecycle method runs. The null-forgiving
        /// initializer only silences the nullable warning, since the framework assigns the real
        /// instance.
        /// </summary>
        [Inject]
        private EstimatedAccruedFeesSelectionCriteriaViewModel ViewModel { get; set; } = null!;

        /// <summary>
        /// Builds the UI as numbered render frames. Each number marks a fixed place in this method
        /// so the renderer can diff one render against the next. That is why the numbers inside the
        /// security loop repeat on every pass: they must stay tied to the code location, not to the
        /// item.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The early return means no form, validator or input exists while loading. When
            // IsLoading turns false, the next render builds the whole form fresh.
            if (ViewModel.IsLoading)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                __builder.OpenComponent<Telerik.Blazor.Components.TelerikLoader>(2);
                // Visible is always true here, because this branch only runs while IsLoading is
                // true.
                __builder.AddAttribute(3, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ViewModel.IsLoading));
                __builder.AddAttribute(4, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("lg"));
                __builder.CloseComponent();
                __builder.CloseElement();
                return;
            }
                        
            // Stretch makes the footer buttons share the form's full width rather than keep their
            // natural size.
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikForm>(5);
            __builder.AddAttribute(6, "ButtonsLayout", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<Telerik.Blazor.FormButtonsLayout>>(Telerik.Blazor.FormButtonsLayout.Stretch));
            __builder.AddAttribute(7, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this.ViewModel));
            // The view model's own EditContext is handed to the form, so the validator and every
            // validation message below share the context that the view model owns.
            __builder.AddAttribute(8, "EditContext", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.Forms.EditContext>(this.ViewModel.EditContext));
            __builder.AddAttribute(9, "FormValidation", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // Attaches FluentValidation to the form's EditContext. Its messages surface
                // through the TelerikValidationMessage components placed under each input.
                __builder2.OpenComponent<Blazored.FluentValidation.FluentValidationValidator>(10);
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(11, "FormItems", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "modal-form-content");
                __builder2.OpenElement(14, "label");
                __builder2.AddAttribute(15, "class", "k-label k-form-label");
                // The heading text comes from the view model's Name rather than a fixed string.
                __builder2.AddContent(16, ViewModel.Name);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(17, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.FormGroup>(18);
                // Two columns set the grid for everything below. Items with ColSpan 2 take a full
                // row, while each security and price pair sits side by side. With two security
                // lines, the rows run department, officer, security|price, security|price.
                __builder2.AddAttribute(19, "Columns", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(2));
                __builder2.AddAttribute(20, "ColumnSpacing", "15px");
                __builder2.AddAttribute(21, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(22);
                    // Field names the view model property this item belongs to. The Template below
                    // supplies the actual markup, so the name must match DepartmentId exactly.
                    __builder3.AddAttribute(23, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("DepartmentId"));
                    __builder3.AddAttribute(24, "ColSpan", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(2));
                    __builder3.AddAttribute(25, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n                        ");
                        __builder4.OpenComponent<TelerikDropDownList<BankDto, int?>>(27);
                        __builder4.AddAttribute(28, "Data", ViewModel.Departments);
                        __builder4.AddAttribute(29, "TextField", "Name");
                        __builder4.AddAttribute(30, "ValueField", "Id");
                        __builder4.AddAttribute(31, "DefaultText", "(All)");
                        // Besides the two-way binding, the committed selection is also sent as a
                        // raw object to OnDepartmentDropDownChange.
                        __builder4.AddAttribute(32, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                        // Every department entry passes through the shared helper as it is
                        // rendered.
                        __builder4.AddAttribute(33, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                        __builder4.AddAttribute(34, "Id", "department");
                        __builder4.AddAttribute(35, "Value", ViewModel.DepartmentId);
                        // Selecting an entry writes its Id into DepartmentId. Choosing the "(All)"
                        // default text leaves the value null, which stands for no department
                        // filter.
                        __builder4.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<int?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.DepartmentId = __value, ViewModel.DepartmentId)));
                        // The expression lets the dropdown find the DepartmentId field in the
                        // EditContext, so validation state and styling attach to the right
                        // property.
                        __builder4.AddAttribute(37, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<int?>>>(() => ViewModel.DepartmentId));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(38, "\n                        ");
                        __builder4.OpenComponent<TelerikValidationMessage<int?>>(39);
                        // Shows only the messages recorded for the view model's DepartmentId
                        // field.
                        __builder4.AddAttribute(40, "For", RuntimeHelpers.TypeCheck<Expression<Func<int?>>>(() => ViewModel.DepartmentId));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(41, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(42);
                    __builder3.AddAttribute(43, "Field", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("OfficerId"));
                    __builder3.AddAttribute(44, "ColSpan", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(2));
                    __builder3.AddAttribute(45, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddMarkupContent(46, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>\n                        ");
                        // Officers bind the same way as departments but have no change or
                        // item-render hooks, so picking an officer only updates OfficerId.
                        __builder4.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(47);
                        __builder4.AddAttribute(48, "Data", ViewModel.Officers);
                        __builder4.AddAttribute(49, "TextField", "Name");
                        __builder4.AddAttribute(50, "ValueField", "Id");
                        __builder4.AddAttribute(51, "DefaultText", "(All)");
                        __builder4.AddAttribute(52, "Id", "accountOfficer");
                        __builder4.AddAttribute(53, "Value", ViewModel.OfficerId);
                        __builder4.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<int?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => ViewModel.OfficerId = __value, ViewModel.OfficerId)));
                        __builder4.AddAttribute(55, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<int?>>>(() => ViewModel.OfficerId));
                        __builder4.AddAttribute(56, "DropDownListSettings", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Telerik.Blazor.Components.DropDownListPopupSettings>(57);
                            // An auto height lets the popup grow to fit the officer list instead
                            // of scrolling inside a fixed box.
                            __builder5.AddAttribute(58, "Height", "auto");
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(59, "\n                        ");
                        __builder4.OpenComponent<TelerikValidationMessage<int?>>(60);
                        __builder4.AddAttribute(61, "For", RuntimeHelpers.TypeCheck<Expression<Func<int?>>>(() => ViewModel.OfficerId));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    // Each security item yields two form items, a lookup and a price, so the
                    // list's length decides how many rows appear. The loop variable is a fresh
                    // capture on every pass, so each lambda below reads and writes its own item
                    // and not the last one in the list.
                    foreach (var securityItem in ViewModel.EstimatedSecurityItems)
                    {
                        __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(62);
                        __builder3.AddAttribute(63, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddMarkupContent(64, "<label class=\"k-label k-form-label\" for=\"security\">Security</label>\n                                ");
                            __builder4.OpenComponent<LorvoVel.BlazorWasm.Features.Components.Autocomplete>(65);
                            __builder4.AddAttribute(66, "RouteEntity", "security");
                            __builder4.AddAttribute(67, "Id", "security");
                            // The lookup receives the Equity member of SecurityType as a plain
                            // int, because the parameter is a nullable int.
                            __builder4.AddAttribute(68, "SecurityType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<int>>((int)SecurityType.Equity));
                            // The currently chosen department is passed on every render, so
                            // changing the department dropdown changes what each security lookup
                            // receives the next time the form draws.
                            __builder4.AddAttribute(69, "DepartmentId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<int>>(ViewModel.DepartmentId));
                            __builder4.AddAttribute(70, "Placeholder", "(All)");
                            // SelectedIdNullable and its Changed callback form a two-way binding
                            // on this item's SecurityId, so a pick in the lookup writes straight
                            // into the list entry.
                            __builder4.AddAttribute(71, "SelectedIdNullable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<int>>(securityItem.SecurityId));
                            __builder4.AddAttribute(72, "SelectedIdNullableChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<int>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<int>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => securityItem.SecurityId = __value, securityItem.SecurityId))));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(73, "\n                                ");
                            __builder4.OpenComponent<TelerikValidationMessage<int?>>(74);
                            // The field identifier built from this expression is the item itself
                            // plus "SecurityId", not the view model. Messages appear here only
                            // when validation records them against that exact item.
                            __builder4.AddAttribute(75, "For", RuntimeHelpers.TypeCheck<Expression<Func<int?>>>(() => securityItem.SecurityId));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(76, "\n                        ");
                        __builder3.OpenComponent<Telerik.Blazor.Components.FormItem>(77);
                        __builder3.AddAttribute(78, "Template", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddMarkupContent(79, "<label class=\"k-label k-form-label\" for=\"estimatedPrice\">Estimated Price</label>\n                                ");
                            __builder4.OpenComponent<TelerikNumericTextBox<decimal?>>(80);
                            // A minimum of zero stops the box from accepting negative prices,
                            // while null stays allowed for an empty field.
                            __builder4.AddAttribute(81, "Min", RuntimeHelpers.TypeCheck<decimal?>(0m));
                            __builder4.AddAttribute(82, "Id", "estimatedPrice");
                            __builder4.AddAttribute(83, "Decimals", RuntimeHelpers.TypeCheck<int>(2));
                            // With two decimals and this format, an entry of 1234.5 shows as
                            // "1,234.50".
                            __builder4.AddAttribute(84, "Format", "#,##0.00");
                            __builder4.AddAttribute(85, "Value", securityItem.EstimatedPrice);
                            __builder4.AddAttribute(86, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => securityItem.EstimatedPrice = __value, securityItem.EstimatedPrice)));
                            __builder4.AddAttribute(87, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<decimal?>>>(() => securityItem.EstimatedPrice));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(88, "\n                                ");
                            __builder4.OpenComponent<TelerikValidationMessage<decimal?>>(89);
                            // As with the security lookup, messages must be keyed to this item's
                            // EstimatedPrice to show beside the box.
                            __builder4.AddAttribute(90, "For", RuntimeHelpers.TypeCheck<Expression<Func<decimal?>>>(() => securityItem.EstimatedPrice));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.AddAttribute(91, "FormButtons", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(92, "div");
                __builder2.AddAttribute(93, "class", "modal-form-footer");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(94);
                // Adds a new entry to the view model's security list. Because the callback targets
                // this component, it re-renders when the handler returns, and the loop above then
                // draws the extra security and price pair.
                __builder2.AddAttribute(95, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.AddSecurityLine)));
                __builder2.AddAttribute(96, "Class", "primary-link");
                __builder2.AddAttribute(97, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(98, "Add Security");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(99, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(100);
                // Cancel is handed entirely to the view model; nothing on this component resets
                // any field.
                __builder2.AddAttribute(101, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.Cancel)));
                __builder2.AddAttribute(102, "Class", "primary-link no-margin");
                __builder2.AddAttribute(103, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(104, "Cancel");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(105, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(106);
                __builder2.AddAttribute(107, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.ExportReport)));
                __builder2.AddAttribute(108, "Rounded", "full");
                __builder2.AddAttribute(109, "Class", "primary-transparent");
                // Export and Run Report both read CanRun, so they enable and disable together. The
                // value is re-read on each render, which the PropertyChanged subscription
                // triggers.
                __builder2.AddAttribute(110, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ViewModel.CanRun));
                __builder2.AddAttribute(111, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(112, "Export");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(113, "\n            ");
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(114);
                // Run Report is the theme's primary button, while Export uses the transparent
                // style, but both call straight into the view model.
                __builder2.AddAttribute(115, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.RunReport)));
                __builder2.AddAttribute(116, "Rounded", "full");
                __builder2.AddAttribute(117, "ThemeColor", "primary");
                __builder2.AddAttribute(118, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ViewModel.CanRun));
                __builder2.AddAttribute(119, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(120, "Run Report");
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// The view model is initialized first, so the loader shows until its data is ready. The
        /// framework renders again once this method completes, so the form appears then even though
        /// the change handler is attached only after loading.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
            
            // Any property change on the view model, whatever its name, asks this component to
            // re-render. This keeps the loader, the lists and the button states current when the
            // view model changes outside a UI event.
            ViewModel.PropertyChanged += (_, _) =>
            {
                StateHasChanged();
            };

            // Awaited last so the framework's default initialization runs only after the view
            // model is ready and the handler is attached.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Passes the view model, the selected value and the names of the DepartmentId property and
        /// the Departments list to the shared helper. The names come from nameof, so renaming
        /// either property keeps these strings in step.
        /// </summary>
        private void OnDepartmentDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }
    }
}
