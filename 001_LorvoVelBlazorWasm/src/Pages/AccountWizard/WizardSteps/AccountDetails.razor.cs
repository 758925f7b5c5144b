/*
 * Builds an account details form for a wizard step by writing the Blazor render tree by hand
 * instead of using Razor markup. It renders a Telerik form bound to a view model, with a
 * FluentValidation validator and five field groups, followed by a confirmation dialog.
 * OnInitialized must run before the first render: it creates the EditContext the form uses and
 * gives it, with this component's StateHasChanged, to the view model. Each group builder calls
 * small Add* helpers, and each helper opens its own region so its sequence numbers can restart at
 * zero. Edit mode adds closing fields, and the fee fields change with the automatic-fee flag.
 */
namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using LorvoVel.BlazorWasm.Shared;
    using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
    using LorvoVel.Shared.Dtos;
    using LorvoVel.Shared.Dtos.SecurityDtos;
    using LorvoVel.Shared.Dtos.User;
    using Blazored.FluentValidation;
    using Telerik.Blazor;
    using Telerik.Blazor.Components;

    /// <summary>
    /// Component for one wizard step; all of its state lives on ViewModel except the EditContext it
    /// creates.
    /// </summary>
    public class AccountDetails : ComponentBase
    {
        /// <summary>
        /// Created in OnInitialized from ViewModel and passed both to the Telerik form and back to
        /// the view model, so both see the same field states and validation messages.
        /// </summary>
        private EditContext _editContext;

        /// <summary>
        /// Must be set by the parent before initialization, because the EditContext constructor
        /// throws when given a null model.
        /// </summary>
        [Parameter]
        public AccountDetailsViewModel ViewModel { get; set; }

        /// <summary>
        /// Sequence numbers here are fixed per code location, which lets the renderer match frames
        /// between renders; the fragments passed as attributes start their own numbering at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "account-details");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "account-details-container");
            builder.AddMarkupContent(4, "<h3>Account details</h3>");
            builder.OpenComponent<TelerikForm>(5);
            builder.AddAttribute(6, "Model", ViewModel);
            builder.AddAttribute(7, "EditContext", _editContext);
            // Puts a FluentValidation validator in the form's validation slot, so validation on
            // the shared EditContext runs the view model's FluentValidation rules.
            builder.AddAttribute(8, "FormValidation", (RenderFragment)(validation =>
            {
                validation.OpenComponent<FluentValidationValidator>(0);
                validation.CloseComponent();
            }));
            // Five groups in a fixed order; a null label skips the group heading and a null column
            // count leaves the layout to the FormGroup default, as the notes group does.
            builder.AddAttribute(9, "FormItems", (RenderFragment)(items =>
            {
                AddFormGroup(items, 0, null, 2, BuildGeneralItems);
                AddFormGroup(items, 1, "Investment Data", 2, BuildInvestmentItems);
                AddFormGroup(items, 2, "Expenditure Limits", 2, BuildExpenditureItems);
                AddFormGroup(items, 3, "Fee Data", 2, BuildFeeItems);
                AddFormGroup(items, 4, null, null, BuildNotesItems);
            }));
            // An empty fragment in place of the default buttons, so the form shows no buttons of
            // its own; submitting or validating has to go through the EditContext that the view
            // model holds.
            builder.AddAttribute(10, "FormButtons", (RenderFragment)(buttons => { }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            // The dialog sits outside the form markup and is only created here; the view model
            // gets its instance through the reference capture below.
            builder.OpenComponent<ConfirmationDialog>(11);
            // The reference is assigned after this render completes, so
            // ViewModel.CloseAccountConfirmationDialog is still unset during the first
            // BuildRenderTree and in OnInitialized.
            builder.AddComponentReferenceCapture(12, dialog => ViewModel.CloseAccountConfirmationDialog = (ConfirmationDialog)dialog);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // Runs before the first BuildRenderTree, so the form never receives a null
            // EditContext.
            _editContext = new EditContext(ViewModel);

            _previousIdValues["AccountOpenReasonId"] = ViewModel.AccountOpenReasonId;
            _previousIdValues["AccountTypeId"] = ViewModel.AccountTypeId;

            ViewModel.EditContext = _editContext;
            // Gives the view model a way to request a re-render of this component when it changes
            // values from outside the form's own events.
            ViewModel.StateHasChanged = StateHasChanged;

            base.OnInitialized();
        }
        private Dictionary<string, int?> _previousIdValues = new();

        /// <summary>
        /// Every drop-down change handler here forwards to the same helper with two strings: the
        /// name of the bound property and the name of the list it is picked from, as they appear on
        /// ViewModel. Department is paired with "Banks" because its items come from
        /// ViewModel.Banks.
        /// </summary>
        public void OnAccountTypeDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "AccountTypeId", "AccountTypes");
        }

        public void OnCloseReasonDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "CloseReasonId", "CloseReasons");
        }

        public void OnInvestmentPowerDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "InvestmentPowerTypeId", "InvestmentPowerTypes");
        }

        public void OnOpenReasonDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "AccountOpenReasonId", "OpenReasons");
        }

        public void OnDepartmentDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "DepartmentId", "Banks");
        }

        /// <summary>
        /// General group, two columns wide. Items at 0 and 1 to 5 span both columns, so each of
        /// those takes a whole row. The edit-only items at 14 and 15 keep their numbers even when
        /// skipped, so the sequence gap outside edit mode does no harm.
        /// </summary>
        private void BuildGeneralItems(RenderTreeBuilder builder)
        {
            AddTemplateItem(builder, 0, item =>
            {
                AddLabel(item, 0, "department", "Department *");
                // Lists wired to DropDownDisableHelper get both its change handler and its
                // item-render hook; plain lookups such as account officer, month and status get
                // neither.
                AddDropDownList<BankDto>(item, 1, "department", ViewModel.Banks, "Name", "Id",
                    ViewModel.DepartmentId, value => ViewModel.DepartmentId = value, () => ViewModel.DepartmentId,
                    onChange: OnDepartmentDropDownChange, onItemRender: DropDownDisableHelper.OnDropDownItemRender<BankDto>);
            }, colSpan: 2);
            AddFieldItem(builder, 1, "AccountName", "Account Name *", colSpan: 2);
            AddFieldItem(builder, 2, "Name2", "Name 2", colSpan: 2);
            AddFieldItem(builder, 3, "Name3", "Name 3", colSpan: 2);
            AddFieldItem(builder, 4, "Name4", "Name 4", colSpan: 2);
            AddFieldItem(builder, 5, "ShortName", "Short Name *", colSpan: 2);
            AddTemplateItem(builder, 6, item =>
            {
                AddLabel(item, 0, "accountOfficer", "Account Officer *");
                AddDropDownList<UserOutDto>(item, 1, "accountOfficer", ViewModel.AccountOfficers, "Name", "Id",
                    ViewModel.AccountOfficerId, value => ViewModel.AccountOfficerId = value, () => ViewModel.AccountOfficerId);
                // Only some templated fields get a validation message under them, so an error on a
                // templated field without one shows only in places that list all messages.
                AddValidationMessage(item, 2, () => ViewModel.AccountOfficerId);
            });
            AddTemplateItem(builder, 7, item =>
            {
                AddLabel(item, 0, "accountType", "Account Type *");
                AddDropDownList<LookupWithEnableDto>(item, 1, "accountType", ViewModel.AccountTypes, "Name", "Id",
                    ViewModel.AccountTypeId, value => ViewModel.AccountTypeId = value, () => ViewModel.AccountTypeId,
                    onChange: OnAccountTypeDropDownChange, onItemRender: DropDownDisableHelper.OnDropDownItemRender<LookupWithEnableDto>);
            });
            AddFieldItem(builder, 8, "TrustOfficer", "Harborview Trust Officer");
            AddTemplateItem(builder, 9, item =>
            {
                AddLabel(item, 0, "taxYearEndMonth", "Tax Year-End Month *");
                AddDropDownList<LookupDto>(item, 1, "taxYearEndMonth", ViewModel.Months, "Name", "Id",
                    ViewModel.TaxYearEndMonth, value => ViewModel.TaxYearEndMonth = value, () => ViewModel.TaxYearEndMonth);
            });
            AddTemplateItem(builder, 10, item =>
            {
                AddLabel(item, 0, "openDate", "Open Date *");
                // Dates go through the shared picker helper; passing the property name as field
                // ties the templated item to that model property.
                AddDatePicker(item, 1, "openDate", ViewModel.OpenDateDate, value => ViewModel.OpenDateDate = value, () => ViewModel.OpenDateDate);
            }, field: "OpenDateDate");
            AddTemplateItem(builder, 11, item =>
            {
                AddLabel(item, 0, "managementAgreementDate", "Management Agreement Date");
                AddDatePicker(item, 1, "managementAgreementDate", ViewModel.ManagementAgreementDateDate,
                    value => ViewModel.ManagementAgreementDateDate = value, () => ViewModel.ManagementAgreementDateDate);
            }, field: "ManagementAgreementDateDate");
            AddTemplateItem(builder, 12, item =>
            {
                AddLabel(item, 0, "accountOpenReason", "Account Open Reason *");
                AddDropDownList<LookupWithEnableDto>(item, 1, "accountOpenReason", ViewModel.OpenReasons, "Name", "Id",
                    ViewModel.AccountOpenReasonId, value => ViewModel.AccountOpenReasonId = value, () => ViewModel.AccountOpenReasonId,
                    onChange: OnOpenReasonDropDownChange, onItemRender: DropDownDisableHelper.OnDropDownItemRender<LookupWithEnableDto>);
            });
            AddTemplateItem(builder, 13, item =>
            {
                AddLabel(item, 0, "status", "Status");
                AddDropDownList<LookupDto>(item, 1, "status", ViewModel.Statuses, "Name", "Id",
                    ViewModel.StatusId, value => ViewModel.StatusId = value, () => ViewModel.StatusId);
            });
            // Closing fields exist only when editing an existing account, and they stay disabled
            // until ViewModel.IsClosed is true.
            if (ViewModel.IsEdit)
            {
                AddTemplateItem(builder, 14, item =>
                {
                    AddLabel(item, 0, "closedDate", "Closed Date");
                    AddDatePicker(item, 1, "closedDate", ViewModel.ClosedDateDate, value => ViewModel.ClosedDateDate = value, () => ViewModel.ClosedDateDate);
                    AddValidationMessage(item, 2, () => ViewModel.ClosedDateDate);
                }, field: "ClosedDateDate", enabled: ViewModel.IsClosed);
                AddTemplateItem(builder, 15, item =>
                {
                    AddLabel(item, 0, "closeReason", "Account Close Reason");
                    AddDropDownList<LookupWithEnableDto>(item, 1, "closeReason", ViewModel.CloseReasons, "Name", "Id",
                        ViewModel.CloseReasonId, value => ViewModel.CloseReasonId = value, () => ViewModel.CloseReasonId,
                        onChange: OnCloseReasonDropDownChange, onItemRender: DropDownDisableHelper.OnDropDownItemRender<LookupWithEnableDto>);
                    AddValidationMessage(item, 2, () => ViewModel.CloseReasonId);
                }, field: "CloseReasonId", enabled: ViewModel.IsClosed);
            }
            // Checkboxes render their own label after the box, so the item gets no separate
            // AddLabel; four of the six also get the checkbox-shift class.
            AddTemplateItem(builder, 16, item => AddCheckBox(item, 0, "insuranceAuthorized", "Insurance Authorized",
                ViewModel.IsInsuranceAuthorized, value => ViewModel.IsInsuranceAuthorized = value, () => ViewModel.IsInsuranceAuthorized));
            AddTemplateItem(builder, 17, item => AddCheckBox(item, 0, "twoSignaturesRequired", "Two Signatures Required",
                ViewModel.IsTwoSignsRequired, value => ViewModel.IsTwoSignsRequired = value, () => ViewModel.IsTwoSignsRequired));
            AddTemplateItem(builder, 18, item => AddCheckBox(item, 0, "discretionaryMarketAuthority", "Discretionary Market Authority",
                ViewModel.IsDiscMarketAuthorized, value => ViewModel.IsDiscMarketAuthorized = value, () => ViewModel.IsDiscMarketAuthorized),
                cssClass: "checkbox-shift");
            AddTemplateItem(builder, 19, item => AddCheckBox(item, 0, "materialParticipation", "Material Participation?",
                ViewModel.IsMaterialParticipation, value => ViewModel.IsMaterialParticipation = value, () => ViewModel.IsMaterialParticipation),
                cssClass: "checkbox-shift");
            AddTemplateItem(builder, 20, item => AddCheckBox(item, 0, "separateCash", "Separate Cash",
                ViewModel.IsSeparateCash, value => ViewModel.IsSeparateCash = value, () => ViewModel.IsSeparateCash),
                cssClass: "checkbox-shift");
            AddTemplateItem(builder, 21, item => AddCheckBox(item, 0, "enhancedGrainMarket", "Enhanced Grain Market?",
                ViewModel.IsEnhancedGrainMarket, value => ViewModel.IsEnhancedGrainMarket = value, () => ViewModel.IsEnhancedGrainMarket),
                cssClass: "checkbox-shift");
        }

        /// <summary>
        /// Investment group: a security picker across both columns, two currency amounts side by
        /// side, then the power list across both columns.
        /// </summary>
        private void BuildInvestmentItems(RenderTreeBuilder builder)
        {
            AddTemplateItem(builder, 0, item =>
            {
                AddLabel(item, 0, "moneyMarketSecurity", "Money Market Security *");
                AddDropDownList<SecurityOutDto>(item, 1, "moneyMarketSecurity", ViewModel.Securities, "DisplayName", "Id",
                    ViewModel.MoneyMarketSecurityId, value => ViewModel.MoneyMarketSecurityId = value, () => ViewModel.MoneyMarketSecurityId);
                AddValidationMessage(item, 2, () => ViewModel.MoneyMarketSecurityId);
            }, colSpan: 2);
            AddTemplateItem(builder, 1, item =>
            {
                AddLabel(item, 0, "moneyMarketLimit", "Money Market Limit");
                // MoneyMarketLimit and MoneyMarketIncrement are non-nullable decimals, so TValue
                // is decimal here, while the expenditure and fee amounts use decimal? and can be
                // left empty.
                AddNumericTextBox<decimal>(item, 1, "moneyMarketLimit", 0m, 0.01m,
                    ViewModel.MoneyMarketLimit, value => ViewModel.MoneyMarketLimit = value, () => ViewModel.MoneyMarketLimit);
            }, field: "MoneyMarketLimit");
            AddTemplateItem(builder, 2, item =>
            {
                AddLabel(item, 0, "moneyMarketIncrement", "Money Market Increment");
                AddNumericTextBox<decimal>(item, 1, "moneyMarketIncrement", 0m, 0.01m,
                    ViewModel.MoneyMarketIncrement, value => ViewModel.MoneyMarketIncrement = value, () => ViewModel.MoneyMarketIncrement);
            }, field: "MoneyMarketIncrement");
            AddTemplateItem(builder, 3, item =>
            {
                AddLabel(item, 0, "power", "Power");
                // With defaultText "-", a null InvestmentPowerTypeId shows "-" instead of an empty
                // box.
                AddDropDownList<LookupWithEnableDto>(item, 1, "power", ViewModel.InvestmentPowerTypes, "Name", "Id",
                    ViewModel.InvestmentPowerTypeId, value => ViewModel.InvestmentPowerTypeId = value, () => ViewModel.InvestmentPowerTypeId,
                    defaultText: "-", onChange: OnInvestmentPowerDropDownChange,
                    onItemRender: DropDownDisableHelper.OnDropDownItemRender<LookupWithEnableDto>);
            }, colSpan: 2);
        }

        /// <summary>
        /// Both limits are nullable currency boxes with a minimum of 0 and a step of 0.01.
        /// </summary>
        private void BuildExpenditureItems(RenderTreeBuilder builder)
        {
            AddTemplateItem(builder, 0, item =>
            {
                AddLabel(item, 0, "capital", "Capital");
                AddNumericTextBox<decimal?>(item, 1, "capital", 0m, 0.01m,
                    ViewModel.CapitalExpenditureLimit, value => ViewModel.CapitalExpenditureLimit = value, () => ViewModel.CapitalExpenditureLimit);
            }, field: "CapitalExpenditureLimit");
            AddTemplateItem(builder, 1, item =>
            {
                AddLabel(item, 0, "repair", "Repair");
                AddNumericTextBox<decimal?>(item, 1, "repair", 0m, 0.01m,
                    ViewModel.RepairExpenditureLimit, value => ViewModel.RepairExpenditureLimit = value, () => ViewModel.RepairExpenditureLimit);
            }, field: "RepairExpenditureLimit");
        }

        private void BuildFeeItems(RenderTreeBuilder builder)
        {
            // The automatic-fee checkbox below decides which branch renders. When it is set,
            // minimum and maximum fee have no asterisk and no validation message. The two branches
            // use different sequence numbers (0 and 1 versus 2 and 3), so when the flag flips the
            // renderer replaces those items instead of patching one into the other.
            if (ViewModel.IsFeeAutomatic)
            {
                AddTemplateItem(builder, 0, item =>
                {
                    AddLabel(item, 0, "minimumfee", "Minimum Fee");
                    AddNumericTextBox<decimal?>(item, 1, "minimumfee", 0m, 0.01m,
                        ViewModel.MinimumFee, value => ViewModel.MinimumFee = value, () => ViewModel.MinimumFee);
                }, field: "MinimumFee");
                AddTemplateItem(builder, 1, item =>
                {
                    AddLabel(item, 0, "maximumFee", "Maximum Fee");
                    AddNumericTextBox<decimal?>(item, 1, "maximumFee", 0m, 0.01m,
                        ViewModel.MaximumFee, value => ViewModel.MaximumFee = value, () => ViewModel.MaximumFee);
                }, field: "MaximumFee");
            }
            else
            {
                AddTemplateItem(builder, 2, item =>
                {
                    AddLabel(item, 0, "minimumfee", "Minimum Fee *");
                    AddNumericTextBox<decimal?>(item, 1, "minimumfee", 0m, 0.01m,
                        ViewModel.MinimumFee, value => ViewModel.MinimumFee = value, () => ViewModel.MinimumFee);
                    AddValidationMessage(item, 2, () => ViewModel.MinimumFee);
                }, field: "MinimumFee");
                AddTemplateItem(builder, 3, item =>
                {
                    AddLabel(item, 0, "maximumFee", "Maximum Fee *");
                    AddNumericTextBox<decimal?>(item, 1, "maximumFee", 0m, 0.01m,
                        ViewModel.MaximumFee, value => ViewModel.MaximumFee = value, () => ViewModel.MaximumFee);
                    AddValidationMessage(item, 2, () => ViewModel.MaximumFee);
                }, field: "MaximumFee");
            }
            // Quarterly and estimated annual fee render the same way in both modes.
            AddTemplateItem(builder, 4, item =>
            {
                AddLabel(item, 0, "quarterlyFee", "Quarterly Fee");
                AddNumericTextBox<decimal?>(item, 1, "quarterlyFee", 0m, 0.01m,
                    ViewModel.QuarterlyFee, value => ViewModel.QuarterlyFee = value, () => ViewModel.QuarterlyFee);
            }, field: "QuarterlyFee");
            AddTemplateItem(builder, 5, item =>
            {
                AddLabel(item, 0, "estimateAnnualFee", "Estimated Annual Fee");
                AddNumericTextBox<decimal?>(item, 1, "estimateAnnualFee", 0m, 0.01m,
                    ViewModel.EstimatedAnnualFee, value => ViewModel.EstimatedAnnualFee = value, () => ViewModel.EstimatedAnnualFee);
            }, field: "EstimatedAnnualFee");
            // Changing this checkbox sets IsFeeAutomatic through an EventCallback on this
            // component, which re-renders it and runs the other branch above.
            AddTemplateItem(builder, 6, item => AddCheckBox(item, 0, "automaticFee", "Automatic Fee",
                ViewModel.IsFeeAutomatic, value => ViewModel.IsFeeAutomatic = value, () => ViewModel.IsFeeAutomatic));
        }

        /// <summary>
        /// Notes use the form's text-area editor across both columns, followed by the inventory
        /// statement list with "-" as its empty text.
        /// </summary>
        private void BuildNotesItems(RenderTreeBuilder builder)
        {
            AddFieldItem(builder, 0, "Notes", "Notes", colSpan: 2, editorType: FormEditorType.TextArea);
            AddTemplateItem(builder, 1, item =>
            {
                AddLabel(item, 0, "inventoryStatement", "Inventory Statement");
                AddDropDownList<LookupDto>(item, 1, "inventoryStatement", ViewModel.InvestmentStatementTypes, "Name", "Id",
                    ViewModel.InventoryStatementId, value => ViewModel.InventoryStatementId = value, () => ViewModel.InventoryStatementId,
                    defaultText: "-");
                AddValidationMessage(item, 2, () => ViewModel.Notes);
            });
        }

        /// <summary>
        /// Every helper below wraps its output in a region opened at the caller's sequence number.
        /// Numbers inside a region only have to be unique within it. For example,
        /// AddTemplateItem(builder, 7, …) opens region 7, then the FormItem at 0 with attributes 1
        /// to 5, so numbers from 0 can be reused in every call.
        /// </summary>
        private static void AddFormGroup(RenderTreeBuilder builder, int sequence, string labelText, int? columns, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<FormGroup>(0);
            // Optional attributes are simply left out when not given, so the component's own
            // defaults apply; each attribute keeps its fixed sequence number whether or not
            // earlier ones were added.
            if (labelText != null)
            {
                builder.AddAttribute(1, "LabelText", labelText);
            }
            if (columns.HasValue)
            {
                builder.AddAttribute(2, "Columns", columns.Value);
            }
            builder.AddAttribute(3, "ColumnSpacing", "15px");
            builder.AddAttribute(4, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Item with no template: it names a model property as a string and relies on the form to
        /// create the editor, with editorType overriding that choice, as Notes does with a text
        /// area.
        /// </summary>
        private static void AddFieldItem(RenderTreeBuilder builder, int sequence, string field, string labelText, int? colSpan = null, FormEditorType? editorType = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<FormItem>(0);
            builder.AddAttribute(1, "LabelText", labelText);
            builder.AddAttribute(2, "Field", field);
            if (editorType.HasValue)
            {
                builder.AddAttribute(3, "EditorType", editorType);
            }
            if (colSpan.HasValue)
            {
                builder.AddAttribute(4, "ColSpan", colSpan.Value);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Item whose content comes from a template fragment. The optional field, column span,
        /// enabled flag and CSS class are each added only when given, so unset ones fall back to
        /// FormItem defaults.
        /// </summary>
        private static void AddTemplateItem(RenderTreeBuilder builder, int sequence, RenderFragment template,
            string field = null, int? colSpan = null, bool? enabled = null, string cssClass = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<FormItem>(0);
            if (colSpan.HasValue)
            {
                builder.AddAttribute(1, "ColSpan", colSpan.Value);
            }
            if (cssClass != null)
            {
                builder.AddAttribute(2, "Class", cssClass);
            }
            if (field != null)
            {
                builder.AddAttribute(3, "Field", field);
            }
            if (enabled.HasValue)
            {
                builder.AddAttribute(4, "Enabled", enabled.Value);
            }
            builder.AddAttribute(5, "Template", template);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes a raw label element whose for value must equal the Id given to the editor, so
        /// clicking the label targets that input.
        /// </summary>
        private static void AddLabel(RenderTreeBuilder builder, int sequence, string forId, string text)
        {
            builder.AddMarkupContent(sequence, $"<label class=\"k-label k-form-label\" for=\"{forId}\">{text}</label>");
        }

        /// <summary>
        /// Drop-down with its value type fixed to int?, so null means nothing is selected and
        /// defaultText, if given, is shown for it. Value, ValueChanged and ValueExpression are the
        /// three parameters that two-way binding produces; ValueExpression lets the form's
        /// validation find the bound field.
        /// </summary>
        private void AddDropDownList<TItem>(RenderTreeBuilder builder, int sequence, string id, IEnumerable<TItem> data,
            string textField, string valueField, int? value, Action<int?> setValue, Expression<Func<int?>> valueExpression,
            string defaultText = null, Action<object> onChange = null, Action<DropDownListItemRenderEventArgs<TItem>> onItemRender = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikDropDownList<TItem, int?>>(0);
            builder.AddAttribute(1, "Data", data);
            if (defaultText != null)
            {
                builder.AddAttribute(2, "DefaultText", defaultText);
            }
            builder.AddAttribute(3, "TextField", textField);
            builder.AddAttribute(4, "ValueField", valueField);
            if (onChange != null)
            {
                // Wrapping the handler in an EventCallback with this as receiver makes Blazor
                // re-render this component after the handler runs.
                builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, onChange));
            }
            if (onItemRender != null)
            {
                // The item-render hook is passed as a plain delegate, not an EventCallback, so it
                // does not cause a re-render by itself.
                builder.AddAttribute(6, "OnItemRender", onItemRender);
            }
            builder.AddAttribute(7, "Id", id);
            builder.AddAttribute(8, "Value", value);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, setValue));
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            // Sets the popup height to auto so it sizes to its items instead of a fixed height.
            builder.AddAttribute(11, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(0);
                settings.AddAttribute(1, "Height", "auto");
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Date picker for nullable dates shown as MM/dd/yyyy, with the same Value, ValueChanged
        /// and ValueExpression binding as the drop-down.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, int sequence, string id, DateTime? value,
            Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikDatePicker<DateTime?>>(0);
            builder.AddAttribute(1, "Format", "MM/dd/yyyy");
            builder.AddAttribute(2, "Id", id);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Currency box for any numeric TValue: "C2" shows the current culture's currency format
        /// with two decimals, values cannot go below min, and the spinner arrows are hidden, so
        /// step only applies to keyboard changes. For decimal? the 0m and 0.01m arguments convert
        /// implicitly to TValue.
        /// </summary>
        private void AddNumericTextBox<TValue>(RenderTreeBuilder builder, int sequence, string id, TValue min, TValue step,
            TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikNumericTextBox<TValue>>(0);
            builder.AddAttribute(1, "Format", "C2");
            builder.AddAttribute(2, "Min", min);
            builder.AddAttribute(3, "Step", step);
            builder.AddAttribute(4, "Arrows", false);
            builder.AddAttribute(5, "Decimals", 2);
            builder.AddAttribute(6, "Id", id);
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The label markup is added after the checkbox component but inside the same region, so
        /// both are swapped together when the region changes.
        /// </summary>
        private void AddCheckBox(RenderTreeBuilder builder, int sequence, string id, string labelText,
            bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikCheckBox<bool>>(0);
            builder.AddAttribute(1, "Id", id);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.AddMarkupContent(5, $"<label class=\"k-checkbox-label\" for=\"{id}\">{labelText}</label>");
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows the messages the EditContext holds for the field that the expression names, so it
        /// has to point at the same property as the editor's ValueExpression.
        /// </summary>
        private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
