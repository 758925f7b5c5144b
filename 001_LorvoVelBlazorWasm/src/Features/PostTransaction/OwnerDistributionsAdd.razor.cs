/*
 * Renders the owner distribution form and its reversal-totals modal by hand-building the render
 * tree, with every field read from and written back to the injected view model. Each input pairs a
 * Value, a ValueChanged callback that sets the view model property, and a ValueExpression, so the
 * Telerik form, the FluentValidation validator and the validation messages all resolve the same
 * field. Editability, the mismatch warning, the future-posting note and which footer buttons
 * appear are all decided from view model flags on every render. After the first render the
 * component hands its StateHasChanged and OnClose delegates to the view model, so the view model
 * can refresh or close the form from its own async handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.PostTransaction.Components;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Features.Transactions.Components;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction
{
    /// <summary>
    /// The component holds no form state of its own: the view model owns the values, the
    /// EditContext and the flags, and the parent must supply both parameters before the first
    /// render.
    /// </summary>
    public class OwnerDistributionsAdd : ComponentBase
    {
        /// <summary>
        /// Filled in by the reference capture each time the grid is rendered, so it stays null
        /// until the grid has rendered at least once.
        /// </summary>
        private OwnerDistributionsGrid _grid;

        [Parameter, EditorRequired]
        public OwnerDistributionsTransactionAddViewModel ViewModel { get; set; }

        [Parameter, EditorRequired] public Action OnClose { get; set; }

        /// <summary>
        /// The sequence numbers are fixed per source position rather than counted at run time,
        /// which lets the Blazor diff match the same element across renders; reusing or renumbering
        /// them can make inputs lose focus or state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikForm>(0);
            builder.AddAttribute(1, "Model", ViewModel);
            builder.AddAttribute(2, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            // Passing the view model's own EditContext rather than letting the form build one from
            // Model means the view model and the form share a single validation state.
            builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
            builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
            {
                // Plugs the FluentValidation validator into that EditContext, so the errors shown
                // by the TelerikValidationMessage components below come from its rules.
                validation.OpenComponent<FluentValidationValidator>(0);
                validation.CloseComponent();
            }));
            builder.AddAttribute(5, "FormItems", (RenderFragment)BuildFormItems);
            builder.AddAttribute(6, "FormButtons", (RenderFragment)BuildFormButtons);
            builder.CloseComponent();

            builder.OpenComponent<TelerikWindow>(7);
            builder.AddAttribute(8, "Width", "600px");
            builder.AddAttribute(9, "Centered", true);
            builder.AddAttribute(10, "Modal", true);
            builder.AddAttribute(11, "Draggable", false);
            builder.AddAttribute(12, "Resizable", false);
            // The height follows the viewport but MaxHeight caps it: on a 1000px viewport calc
            // gives 800px, which is cut down to 650px.
            builder.AddAttribute(13, "Height", "calc(100% - 200px)");
            builder.AddAttribute(14, "MaxHeight", "650px");
            // Visibility is driven by the view model flag, and any change the window raises,
            // including the Close action below, goes back through
            // OnReverseTransactionModalVisibleChanged, so the flag and the window stay in step.
            builder.AddAttribute(15, "Visible", ViewModel.IsReverseTransactionModalVisible);
            builder.AddAttribute(16, "VisibleChanged",
                EventCallback.Factory.Create<bool>(this, ViewModel.OnReverseTransactionModalVisibleChanged));
            builder.AddAttribute(17, "WindowTitle", (RenderFragment)(title =>
                title.AddMarkupContent(0, "<span>Transaction Reversal Totals</span>")));
            builder.AddAttribute(18, "WindowActions", (RenderFragment)(actions =>
            {
                // The built-in Close action raises VisibleChanged with false instead of hiding the
                // window directly, which is why the callback above is needed.
                actions.OpenComponent<WindowAction>(0);
                actions.AddAttribute(1, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.AddAttribute(19, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ReverseTransaction>(0);
                // The modal content is rendered even while the window is hidden, so
                // ReverseTransactionModel is passed on every render and should not be null.
                content.AddAttribute(1, "ViewModel", ViewModel.ReverseTransactionModel);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the Type dropdown above a three-column group holding the other fields and the
        /// check-line grid.
        /// </summary>
        private void BuildFormItems(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-content");
            builder.AddMarkupContent(2, "<label class=\"k-label k-form-label\" for=\"type\">Type</label>");

            builder.OpenComponent<TelerikDropDownList<LookupDto, int>>(3);
            builder.AddAttribute(4, "Data", ViewModel.PostTransactionAddViewModel.OperationTypes);
            builder.AddAttribute(5, "TextField", "Name");
            builder.AddAttribute(6, "ValueField", "Id");
            // Each control's Enabled flag asks the view model by property name, so the string must
            // match the view model property exactly or the check will not find it.
            builder.AddAttribute(7, "Enabled", ViewModel.IsEditableProperty("OperationTypeId"));
            builder.AddAttribute(8, "Id", "type");
            builder.AddAttribute(9, "Value", ViewModel.PostTransactionAddViewModel.OperationTypeId);
            // Together with Value and ValueExpression this does what @bind-Value does in markup;
            // without ValueExpression the form cannot tie the control to a field for validation.
            builder.AddAttribute(10, "ValueChanged",
                EventCallback.Factory.Create<int>(this, value => ViewModel.PostTransactionAddViewModel.OperationTypeId = value));
            builder.AddAttribute(11, "ValueExpression",
                (Expression<Func<int>>)(() => ViewModel.PostTransactionAddViewModel.OperationTypeId));
            builder.AddAttribute(12, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(0);
                // An auto popup height makes the list as tall as its items instead of a fixed
                // height with scrolling.
                settings.AddAttribute(1, "Height", "auto");
                settings.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FormGroup>(13);
            builder.AddAttribute(14, "Columns", 3);
            builder.AddAttribute(15, "ColumnSpacing", "15px");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)BuildFormGroupItems);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The group has three columns, so the empty k-colspan-1 divs are spacers that fill a row
        /// and push the next field onto a new one.
        /// </summary>
        private void BuildFormGroupItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FormItem>(0);
            builder.AddAttribute(1, "Field", "DepartmentId");
            builder.AddAttribute(2, "Enabled", ViewModel.IsEditableProperty("DepartmentId"));
            builder.AddAttribute(3, "Template", (RenderFragment)(item =>
            {
                item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department *</label>");
                item.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
                item.AddAttribute(2, "Data", ViewModel.Departments);
                item.AddAttribute(3, "TextField", "Name");
                item.AddAttribute(4, "ValueField", "Id");
                // OnChange fires when the user commits a choice, separately from ValueChanged; the
                // helper gets the view model plus the property names through nameof, so renaming
                // those properties keeps the call in step.
                item.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                item.AddAttribute(6, "OnItemRender",
                    new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                item.AddAttribute(7, "Id", "department");
                item.AddAttribute(8, "Value", ViewModel.DepartmentId);
                item.AddAttribute(9, "ValueChanged",
                    EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                item.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                item.CloseComponent();
                item.OpenComponent<TelerikValidationMessage<int?>>(11);
                item.AddAttribute(12, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            // Department takes one column and these two spacers fill the rest of the row, so
            // Account, Amount and the Calculate button share the next row.
            builder.AddMarkupContent(4, "<div class=\"k-colspan-1\"></div>\n<div class=\"k-colspan-1\"></div>");

            builder.OpenComponent<FormItem>(5);
            builder.AddAttribute(6, "Field", "AccountId");
            builder.AddAttribute(7, "Enabled", ViewModel.IsEditableProperty("AccountId"));
            builder.AddAttribute(8, "Template", (RenderFragment)(item =>
            {
                item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"AccountId\">Account *</label>");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "account");
                item.AddAttribute(3, "Id", "AccountId");
                // Passes an explicit false rather than leaving the parameter unset.
                item.AddAttribute(4, "IgnoreStatus", (bool?)false);
                item.AddAttribute(5, "Placeholder", "Choose an Account...");
                item.AddAttribute(6, "SelectedId", ViewModel.AccountId);
                item.AddAttribute(7, "SelectedIdChanged",
                    EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
                // DepartmentId is passed in and bound back out, so when the autocomplete raises
                // DepartmentIdChanged it overwrites the department picked in the dropdown above.
                item.AddAttribute(8, "DepartmentId", ViewModel.DepartmentId);
                item.AddAttribute(9, "DepartmentIdChanged",
                    EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                item.CloseComponent();
                item.OpenComponent<TelerikValidationMessage<int>>(10);
                item.AddAttribute(11, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(9);
            builder.AddAttribute(10, "Field", "Amount");
            builder.AddAttribute(11, "Enabled", ViewModel.IsEditableProperty("Amount"));
            builder.AddAttribute(12, "Template", (RenderFragment)(item =>
            {
                item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"amount\">Distribution Amount *</label>");
                item.OpenComponent<TelerikNumericTextBox<decimal>>(1);
                // Min keeps the amount from going below zero, and Decimals with the C2 format
                // shows it as currency with two places, for example 1234.5 displays as $1,234.50
                // in a US culture.
                item.AddAttribute(2, "Min", decimal.Zero);
                item.AddAttribute(3, "Id", "amount");
                item.AddAttribute(4, "Decimals", 2);
                item.AddAttribute(5, "Format", "C2");
                item.AddAttribute(6, "Value", ViewModel.Amount);
                item.AddAttribute(7, "ValueChanged",
                    EventCallback.Factory.Create<decimal>(this, value => ViewModel.Amount = value));
                item.AddAttribute(8, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.Amount));
                item.CloseComponent();
                item.OpenComponent<TelerikValidationMessage<decimal>>(9);
                item.AddAttribute(10, "For", (Expression<Func<decimal>>)(() => ViewModel.Amount));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(13);
            // The Calculate button has no Field, so it borrows Amount's editability and is locked
            // whenever the amount is.
            builder.AddAttribute(14, "Enabled", ViewModel.IsEditableProperty("Amount"));
            builder.AddAttribute(15, "Template", (RenderFragment)(item =>
            {
                item.OpenElement(0, "div");
                item.AddAttribute(1, "class", "modal-button-container");
                item.OpenComponent<TelerikButton>(2);
                // The button only calls Calculate; any change to the check lines or the mismatch
                // flag shows once the component re-renders after the handler.
                item.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Calculate));
                item.AddAttribute(4, "Rounded", "full");
                item.AddAttribute(5, "Class", "primary-transparent");
                item.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Calculate")));
                item.CloseComponent();
                item.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(16);
            builder.AddAttribute(17, "Field", "AccountBalance");
            builder.AddAttribute(18, "Enabled", ViewModel.IsEditableProperty("AccountBalance"));
            builder.AddAttribute(19, "Template", (RenderFragment)(item =>
            {
                item.OpenElement(0, "label");
                item.AddAttribute(1, "class", "post-transaction-note");
                // The dollar sign is literal text and the balance is written through its ToString,
                // not through the C2 format used for the amount.
                item.AddContent(2, "Account balance: $");
                item.AddContent(3, ViewModel.AccountBalance);
                item.CloseElement();
            }));
            builder.CloseComponent();

            // Two spacers fill out the balance row so Effective Date starts a row of its own.
            builder.AddMarkupContent(20, "<div class=\"k-colspan-1\"></div>\n<div class=\"k-colspan-1\"></div>");

            builder.OpenComponent<FormItem>(21);
            builder.AddAttribute(22, "Field", "EffectiveDate");
            builder.AddAttribute(23, "Enabled", ViewModel.IsEditableProperty("EffectiveDate"));
            builder.AddAttribute(24, "Template", (RenderFragment)(item =>
            {
                item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"effectiveDate\">Effective Date *</label>");
                item.OpenComponent<TelerikDatePicker<DateTime>>(1);
                item.AddAttribute(2, "Id", "effectiveDate");
                item.AddAttribute(3, "Format", "MM/dd/yyyy");
                item.AddAttribute(4, "Value", ViewModel.EffectiveDate);
                item.AddAttribute(5, "ValueChanged",
                    EventCallback.Factory.Create<DateTime>(this, value => ViewModel.EffectiveDate = value));
                item.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.EffectiveDate));
                item.CloseComponent();
                item.OpenComponent<TelerikValidationMessage<DateTime>>(7);
                item.AddAttribute(8, "For", (Expression<Func<DateTime>>)(() => ViewModel.EffectiveDate));
                item.CloseComponent();
            }));
            builder.CloseComponent();

            // Either branch takes up the same two columns beside Effective Date, the warning with
            // ColSpan 2 or two spacers, so the note and the grid below keep their places; the
            // different sequence numbers let the diff tell the branches apart.
            if (ViewModel.IsAmountMismatched)
            {
                builder.OpenComponent<FormItem>(25);
                builder.AddAttribute(26, "ColSpan", 2);
                builder.AddAttribute(27, "Template", (RenderFragment)(item =>
                    item.AddMarkupContent(0, "<label class=\"calculation-message\">Check Amounts must total Distribution Amount</label>")));
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(28, "<div class=\"k-colspan-1\"></div>\n<div class=\"k-colspan-1\"></div>");
            }

            // Shown whenever the view model reports the transaction as not posted, in every mode.
            if (!ViewModel.IsPosted)
            {
                builder.OpenComponent<FormItem>(29);
                builder.AddAttribute(30, "Template", (RenderFragment)(item =>
                    item.AddMarkupContent(0, "<label class=\"future-transaction-note\">Note: Transaction will be posted in the future</label>")));
                builder.CloseComponent();
            }

            builder.OpenElement(31, "div");
            // k-colspan-3 stretches the check-line grid across all three columns under the fields.
            builder.AddAttribute(32, "class", "k-form-field k-colspan-3");
            builder.OpenComponent<OwnerDistributionsGrid>(33);
            builder.AddAttribute(34, "HasEmptyStateTemplate", false);
            // Check-line edits go to the view model's async handler, and the grid reads and writes
            // the same OwnerDistributions list that the validation message below checks.
            builder.AddAttribute(35, "OnItemEditAsync", ViewModel.ItemEditAsync);
            builder.AddAttribute(36, "SourceItems", ViewModel.OwnerDistributions);
            // Enabled switches the whole grid, while the IsEditableFunc handed to the columns
            // applies the same per-property check as the form fields one column at a time.
            builder.AddAttribute(37, "Enabled", ViewModel.Editable);
            builder.AddAttribute(38, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<OwnerDistributionsGridColumns>(0);
                columns.AddAttribute(1, "IsEditableFunc", new Func<string, bool>(ViewModel.IsEditableProperty));
                columns.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(39, reference => _grid = (OwnerDistributionsGrid)reference);
            builder.CloseComponent();
            // Shows errors that belong to the OwnerDistributions list as a whole rather than to
            // one field.
            builder.OpenComponent<TelerikValidationMessage<List<OwnerDistributionViewModel>>>(40);
            builder.AddAttribute(41, "For",
                (Expression<Func<List<OwnerDistributionViewModel>>>)(() => ViewModel.OwnerDistributions));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// The footer depends on Mode: View offers Post and Reverse when their flags allow, Add
        /// offers two posting buttons, and Edit offers Save, while Cancel is always there.
        /// </summary>
        private void BuildFormButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-footer");

            builder.OpenComponent<TelerikButton>(2);
            // Cancel calls the OnClose parameter directly, not the copy stored on the view model,
            // and does not go through any save.
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
            builder.AddAttribute(4, "Class", "primary-link");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();

            // Post appears only when viewing a transaction that is not yet posted, the same case
            // in which the future-posting note is shown.
            if (ViewModel.Mode == ModalMode.View && !ViewModel.IsPosted)
            {
                builder.OpenComponent<TelerikButton>(6);
                builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.PostPending));
                builder.AddAttribute(8, "Rounded", "full");
                builder.AddAttribute(9, "ThemeColor", "primary");
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Post")));
                builder.CloseComponent();
            }

            // In View mode Post and Reverse are checked on their own, so both can show at once
            // when a pending transaction also allows reversal.
            if (ViewModel.ReverseTransactionIsEnabled && ViewModel.Mode == ModalMode.View)
            {
                builder.OpenComponent<TelerikButton>(11);
                builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ReverseTransaction));
                builder.AddAttribute(13, "Rounded", "full");
                builder.AddAttribute(14, "ThemeColor", "primary");
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Reverse")));
                builder.CloseComponent();
            }

            if (ViewModel.Mode == ModalMode.Add)
            {
                builder.OpenComponent<TelerikButton>(16);
                // Post and Close in Add mode and Save in Edit mode both call SaveAndCloseAsync;
                // only the label and styling differ.
                builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
                builder.AddAttribute(18, "Rounded", "full");
                builder.AddAttribute(19, "Class", "primary-transparent");
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Post and Close")));
                builder.CloseComponent();

                builder.OpenComponent<TelerikButton>(21);
                builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.PostAndAnotherAsync));
                builder.AddAttribute(23, "Rounded", "full");
                builder.AddAttribute(24, "ThemeColor", "primary");
                builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Post and Add Another")));
                builder.CloseComponent();
            }

            if (ViewModel.Mode == ModalMode.Edit)
            {
                builder.OpenComponent<TelerikButton>(26);
                builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
                builder.AddAttribute(28, "Rounded", "full");
                builder.AddAttribute(29, "ThemeColor", "primary");
                builder.AddAttribute(30, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save")));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The delegates are handed over once, on the first render, because the view model needs a
        /// live component to re-render or close it.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Until this runs, changes the view model makes do not re-render the component
                // unless Blazor re-renders it after one of its own event callbacks.
                ViewModel.StateHasChanged = StateHasChanged;
                // Only the OnClose from the first render is kept, so if the parent later passes a
                // different delegate, the view model still calls the first one.
                ViewModel.OnClose = OnClose;
            }
        }

        /// <summary>
        /// The department dropdown sends its new value here as an object, and it goes to the helper
        /// without any conversion.
        /// </summary>
        private void OnDepartmentDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange<OwnerDistributionsTransactionAddViewModel>(ViewModel, valueId,
                nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }
    }
}
