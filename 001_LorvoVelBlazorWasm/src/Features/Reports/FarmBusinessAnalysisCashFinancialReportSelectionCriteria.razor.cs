/*
 * Renders the selection form for the farm business analysis cash financial report, building the
 * render tree in C# instead of markup. An injected view model holds every field value, lookup
 * list, loading flag and command. While the view model reports loading, only a centred loader is
 * drawn. Otherwise a Telerik form is drawn whose validation, items and buttons come from the
 * private render fragments below. Each input binds its value, change callback and value expression
 * to a view model property, so edits flow back into the view model and validation messages can
 * find their field. Initialization awaits the view model before subscribing to its change
 * notifications.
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
    /// Access to the component is gated by the named authorization policy.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    public class FarmBusinessAnalysisCashFinancialReportSelectionCriteria : ComponentBase
    {
        /// <summary>
        /// Set by dependency injection before OnInitializedAsync runs, so the null-forgiving
        /// default is never read by the code here.
        /// </summary>
        [Inject] private FarmBusinessAnalysisCashFinancialReportSelectionCriteriaViewModel ViewModel { get; set; } = null!;

        /// <summary>
        /// Sequence numbers are literals tied to each call site so the renderer can match frames
        /// between renders. The early return means the loader and the form are never emitted in the
        /// same render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ViewModel.IsLoading)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                builder.OpenComponent<TelerikLoader>(2);
                // Inside this branch IsLoading is true, so the loader is always visible whenever
                // it is rendered.
                builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
                builder.AddAttribute(4, "Size", "lg");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenComponent<TelerikForm>(5);
            builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            builder.AddAttribute(7, "Model", ViewModel);
            // The form receives the view model's own EditContext, so validation state stays
            // attached to the same model instance the inputs write into.
            builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
            builder.AddAttribute(9, "FormValidation", (RenderFragment)RenderFormValidation);
            builder.AddAttribute(10, "FormItems", (RenderFragment)RenderFormItems);
            builder.AddAttribute(11, "FormButtons", (RenderFragment)RenderFormButtons);
            builder.CloseComponent();
        }

        private void RenderFormValidation(RenderTreeBuilder builder)
        {
            // Connects FluentValidation rules to the form's cascaded EditContext; it takes no
            // parameters here.
            builder.OpenComponent<FluentValidationValidator>(0);
            builder.CloseComponent();
        }

        private void RenderFormItems(RenderTreeBuilder builder)
        {
            // The view model's Name appears as a heading label above a two-column group that holds
            // all the inputs.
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
        /// Department, officer, account and farm each span both columns, so each takes a full row.
        /// The start and end dates take one column each and sit side by side.
        /// </summary>
        private void RenderFormGroupItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FormItem>(0);
            builder.AddAttribute(1, "Field", "DepartmentId");
            builder.AddAttribute(2, "ColSpan", 2);
            builder.AddAttribute(3, "Template", (RenderFragment)RenderDepartmentTemplate);
            builder.CloseComponent();
            // These newline markup frames reproduce the whitespace between items and take their
            // own sequence numbers, so the numbering keeps rising.
            builder.AddMarkupContent(4, "\n");

            builder.OpenComponent<FormItem>(5);
            builder.AddAttribute(6, "Field", "OfficerId");
            builder.AddAttribute(7, "ColSpan", 2);
            builder.AddAttribute(8, "Template", (RenderFragment)RenderOfficerTemplate);
            builder.CloseComponent();
            builder.AddMarkupContent(9, "\n");

            builder.OpenComponent<FormItem>(10);
            builder.AddAttribute(11, "Field", "AccountId");
            builder.AddAttribute(12, "ColSpan", 2);
            builder.AddAttribute(13, "Template", (RenderFragment)RenderAccountTemplate);
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\n");

            builder.OpenComponent<FormItem>(15);
            builder.AddAttribute(16, "Field", "FarmId");
            builder.AddAttribute(17, "ColSpan", 2);
            // The farm item is enabled or disabled from the view model's FarmsEnabled flag, which
            // is read on each render.
            builder.AddAttribute(18, "Enabled", ViewModel.FarmsEnabled);
            builder.AddAttribute(19, "Template", (RenderFragment)RenderFarmTemplate);
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\n");

            builder.OpenComponent<FormItem>(21);
            builder.AddAttribute(22, "Field", "StartDate");
            // The lambdas read and write ViewModel.StartDate at call time, so every render shows
            // the current value. The shared helper receives the getter expression for binding and
            // validation.
            builder.AddAttribute(23, "Template", (RenderFragment)(b => RenderDatePicker(b, "startDate", "Start Date",
                ViewModel.StartDate, value => ViewModel.StartDate = value, () => ViewModel.StartDate)));
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\n");

            builder.OpenComponent<FormItem>(25);
            builder.AddAttribute(26, "Field", "EndDate");
            builder.AddAttribute(27, "Template", (RenderFragment)(b => RenderDatePicker(b, "endDate", "End Date",
                ViewModel.EndDate, value => ViewModel.EndDate = value, () => ViewModel.EndDate)));
            builder.CloseComponent();
        }

        /// <summary>
        /// The department list is typed over BankDto and bound by Id. A null DepartmentId shows the
        /// "(All)" default text.
        /// </summary>
        private void RenderDepartmentTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n");
            builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
            builder.AddAttribute(2, "Data", ViewModel.Departments);
            builder.AddAttribute(3, "TextField", "Name");
            builder.AddAttribute(4, "ValueField", "Id");
            builder.AddAttribute(5, "DefaultText", "(All)");
            // OnChange fires separately from ValueChanged. It forwards the committed value to
            // DropDownDisableHelper, which receives the property names through nameof so that a
            // rename keeps them in step.
            builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
            // Each department item passes through the shared helper as it renders.
            builder.AddAttribute(7, "OnItemRender", (Action<DropDownListItemRenderEventArgs<BankDto>>)DropDownDisableHelper.OnDropDownItemRender<BankDto>);
            builder.AddAttribute(8, "Id", "department");
            builder.AddAttribute(9, "Value", ViewModel.DepartmentId);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            // The value expression lets the form's EditContext identify DepartmentId, which the
            // validation message below relies on.
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
            builder.CloseComponent();
            builder.AddMarkupContent(12, "\n");
            RenderValidationMessage(builder, 13, () => ViewModel.DepartmentId);
        }

        /// <summary>
        /// The officer list uses the same Name/Id binding with an "(All)" default for a null
        /// OfficerId.
        /// </summary>
        private void RenderOfficerTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>\n");
            builder.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(1);
            builder.AddAttribute(2, "Data", ViewModel.Officers);
            builder.AddAttribute(3, "TextField", "Name");
            builder.AddAttribute(4, "ValueField", "Id");
            builder.AddAttribute(5, "DefaultText", "(All)");
            builder.AddAttribute(6, "Id", "accountOfficer");
            builder.AddAttribute(7, "Value", ViewModel.OfficerId);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
            builder.AddAttribute(10, "DropDownListSettings", (RenderFragment)(settings =>
            {
                // An auto popup height lets the officer list size itself to its items instead of a
                // fixed height.
                settings.OpenComponent<DropDownListPopupSettings>(0);
                settings.AddAttribute(1, "Height", "auto");
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\n");
            RenderValidationMessage(builder, 12, () => ViewModel.OfficerId);
        }

        /// <summary>
        /// The account lookup receives the current OfficerId and DepartmentId. Through
        /// DepartmentIdChanged it can also write DepartmentId back, replacing whatever the
        /// department list had selected. No validation message is rendered for the account.
        /// </summary>
        private void RenderAccountTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>\n");
            builder.OpenComponent<Autocomplete>(1);
            builder.AddAttribute(2, "RouteEntity", "account");
            builder.AddAttribute(3, "Id", "account");
            builder.AddAttribute(4, "OfficerId", ViewModel.OfficerId);
            builder.AddAttribute(5, "IgnoreStatus", (bool?)true);
            builder.AddAttribute(6, "Placeholder", "(All)");
            builder.AddAttribute(7, "SelectedId", ViewModel.AccountId);
            // AccountId is bound as a non-nullable int through SelectedId, unlike the farm's
            // nullable selection.
            builder.AddAttribute(8, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
            builder.AddAttribute(9, "DepartmentId", ViewModel.DepartmentId);
            builder.AddAttribute(10, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            builder.CloseComponent();
        }

        private void RenderFarmTemplate(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>\n");
            builder.OpenComponent<Autocomplete>(1);
            builder.AddAttribute(2, "RouteEntity", "farm");
            builder.AddAttribute(3, "Id", "farm");
            builder.AddAttribute(4, "Placeholder", "(All)");
            // The cast to int? matches the nullable parameter. The farm lookup receives the
            // selected account, so changing the account changes what the farm lookup is given on
            // the next render.
            builder.AddAttribute(5, "AccountId", (int?)ViewModel.AccountId);
            builder.AddAttribute(6, "SelectedIdNullable", ViewModel.FarmId);
            // The farm uses the nullable selection pair, so clearing it stores null in FarmId.
            builder.AddAttribute(7, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
            builder.CloseComponent();
            builder.AddMarkupContent(8, "\n");
            RenderValidationMessage(builder, 9, () => ViewModel.FarmId);
        }

        /// <summary>
        /// Shared by the start and end date items. Each call writes into the separate builder of
        /// its own template fragment, so restarting the sequence numbers at 0 does not clash with
        /// the caller.
        /// </summary>
        private void RenderDatePicker(RenderTreeBuilder builder, string id, string label, DateTime value,
            Action<DateTime> setValue, Expression<Func<DateTime>> valueExpression)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "k-label k-form-label");
            builder.AddAttribute(2, "for", id);
            builder.AddContent(3, label);
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n");
            builder.OpenComponent<TelerikDatePicker<DateTime>>(5);
            builder.AddAttribute(6, "Format", "MM/dd/yyyy");
            builder.AddAttribute(7, "Id", id);
            builder.AddAttribute(8, "Value", value);
            // setValue is wrapped in an EventCallback whose receiver is this component, so the
            // component re-renders after a date is picked.
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, setValue));
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\n");
            // The same expression drives both the picker's binding and its validation message, so
            // both refer to one field.
            RenderValidationMessage(builder, 12, valueExpression);
        }

        /// <summary>
        /// The region gives the message a private sequence space. Its inner numbers 0 and 1 cannot
        /// collide with the caller's numbers, and the caller passes only the one outer sequence it
        /// reserved. TValue lets the same helper take int? and DateTime fields.
        /// </summary>
        private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderFormButtons(RenderTreeBuilder builder)
        {
            // Three buttons in a footer: Cancel, Export and Run Report.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-footer");

            builder.OpenComponent<TelerikButton>(2);
            // The view model's command runs with the component as receiver, so the component
            // re-renders when the handler completes.
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            builder.AddAttribute(4, "Class", "primary-link");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\n");

            builder.OpenComponent<TelerikButton>(7);
            builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
            builder.AddAttribute(9, "Rounded", "full");
            builder.AddAttribute(10, "Class", "primary-transparent");
            // Export and Run Report share the CanRun flag, so they are enabled and disabled
            // together on each render.
            builder.AddAttribute(11, "Enabled", ViewModel.CanRun);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export")));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\n");

            builder.OpenComponent<TelerikButton>(14);
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
            builder.AddAttribute(16, "Rounded", "full");
            builder.AddAttribute(17, "ThemeColor", "primary");
            builder.AddAttribute(18, "Enabled", ViewModel.CanRun);
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The view model is initialized before the change handler is attached, so notifications
        /// raised during initialization do not trigger StateHasChanged through this handler.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();

            // Any property change on the view model re-renders the form, including changes that do
            // not come from an event on this component, such as values set by the helper or by the
            // view model's own commands.
            ViewModel.PropertyChanged += (_, _) =>
            {
                StateHasChanged();
            };

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Receives the raw committed value as an object and hands it, with the view model and the
        /// two property names, to the shared dropdown helper.
        /// </summary>
        private void OnDepartmentDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }

    }
}
