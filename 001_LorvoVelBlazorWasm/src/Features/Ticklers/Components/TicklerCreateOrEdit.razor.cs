/*
 * Builds, in C# render-tree code, the Telerik form that creates or edits a tickler, and binds
 * every editor to the view model passed in as a parameter. On initialization it wraps that view
 * model in an EditContext and then hands the component to the view model's OnLoadAsync. From then
 * on the view model can call UpdateView, CreateNewValidationContext and Validate on it. The form
 * has a general group that is always rendered and a second group whose content depends on the
 * DTO's tickler type id. Small helpers emit form items, labels, drop-downs, multi-selects, check
 * boxes and validation messages, each starting from a base sequence number and adding fixed
 * offsets. The footer buttons switch between add and edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Components
{
    public class TicklerCreateOrEdit : ComponentBase, IEditableView<TicklerCreateOrEditViewModel>, IView
    {
        /// <summary>
        /// Rendered by AddMoneyMarketNote through AddMarkupContent, so it is inserted as HTML and
        /// not as escaped text, and the label element and its class reach the page as written.
        /// </summary>
        private const string MoneyMarketInterestNote =
            "<label class=\"post-transaction-note\">This GL Account is for Money Market Interest. Are you sure you want to use?</label>";

        /// <summary>
        /// Shared static fragment passed as DropDownListSettings to the posting code list and to
        /// every list built by AddDropDownList. It nests a popup settings component whose Height is
        /// auto, and the same delegate instance is reused on every render.
        /// </summary>
        private static readonly RenderFragment AutoHeightPopupSettings = settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(0);
            settings.AddAttribute(1, "Height", "auto");
            settings.CloseComponent();
        };

        /// <summary>
        /// Every render method dereferences this value, and OnInitializedAsync wraps it in the edit
        /// context, so a null value fails as soon as the component initializes.
        /// </summary>
        [Parameter]
        public TicklerCreateOrEditViewModel ViewModel { get; set; }

        /// <summary>
        /// Passed to the TelerikForm on every render, so it must be set before the first render
        /// takes place.
        /// </summary>
        public EditContext EditContext { get; set; }
        [Inject] private TicklerViewModelFactory TicklerViewModelFactory { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Created before the await because Blazor renders as soon as the first incomplete
            // await yields; without this the form would get a null EditContext on that render.
            EditContext = new EditContext(ViewModel);

            // The component passes itself as the view, which is how the view model reaches
            // UpdateView, CreateNewValidationContext and Validate on this instance.
            await ViewModel.OnLoadAsync(this);
        }

        /// <summary>
        /// Lets the view model ask for a re-render after changing its state outside an event
        /// callback. Such changes are not drawn until StateHasChanged runs.
        /// </summary>
        public void UpdateView()
        {
            StateHasChanged();
        }
        
        /// <summary>
        /// Replaces the edit context with a new one over the given model, dropping the validation
        /// messages and modified-field state of the old one. The form only receives the new context
        /// on the next render, so a render must follow, for example through UpdateView.
        /// </summary>
        public void CreateNewValidationContext(TicklerCreateOrEditViewModel viewModel)
        {
            EditContext = new EditContext(viewModel);
        }

        /// <summary>
        /// Runs the validators registered on the current edit context, which include the
        /// FluentValidationValidator rendered in the form, and returns true only when no messages
        /// result. It throws if called before OnInitializedAsync has created the context.
        /// </summary>
        public bool Validate()
        {
            return EditContext.Validate();
        }
        
        /// <summary>
        /// Handles the posting code list's OnChange by passing the new value to
        /// DropDownDisableHelper. The selected-id and list property names are written with nameof,
        /// so renaming either property keeps these strings in step.
        /// </summary>
        public void OnPostingCodeDropDownChange(object valueId)
        {
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId,
                nameof(TicklerCreateOrEditViewModel.PostingCodeId),
                nameof(TicklerCreateOrEditViewModel.PostingCodes));
        }

        /// <summary>
        /// Renders one TelerikForm with the view model as Model, the current EditContext, a
        /// FluentValidation validator in FormValidation, and the item and button fragments.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikForm>(0);
            builder.AddAttribute(1, "Model", ViewModel);
            builder.AddAttribute(2, "ButtonsLayout", FormButtonsLayout.Stretch);
            builder.AddAttribute(3, "EditContext", EditContext);
            builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
            {
                validation.OpenComponent<FluentValidationValidator>(0);
                validation.CloseComponent();
            }));
            // The method groups are converted to RenderFragment, so they run with the form's
            // builder each time the form renders its items and buttons.
            builder.AddAttribute(5, "FormItems", (RenderFragment)BuildFormItems);
            builder.AddAttribute(6, "FormButtons", (RenderFragment)BuildFormButtons);
            builder.CloseComponent();
        }

        private void BuildFormItems(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-content");
            // AddFormGroup uses its sequence plus up to three, so the first group takes 2 to 5 and
            // the second starts at 6 without overlap.
            AddFormGroup(builder, 2, BuildGeneralFields);
            AddFormGroup(builder, 6, BuildTicklerTypeFields);
            builder.CloseElement();
        }

        /// <summary>
        /// Fields shared by every tickler type. Account, farm and type can only be edited while
        /// adding, and other view model flags gate the recipients, the term frequency and the
        /// renewal term.
        /// </summary>
        private void BuildGeneralFields(RenderTreeBuilder builder)
        {
            AddFormItem(builder, 0, "AccountId", item =>
            {
                AddLabel(item, 0, "AccountId", "Account *");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "account");
                item.AddAttribute(3, "Id", "AccountId");
                // Apart from the item-level IsAdd flag, the lookup itself is disabled in wizard
                // mode, so the account can only be chosen when adding outside the wizard.
                item.AddAttribute(4, "Enabled", !ViewModel.IsWizardMode);
                item.AddAttribute(5, "SelectedId", ViewModel.AccountId);
                // Bound through the non-nullable SelectedId pair, while the other lookups in this
                // file use SelectedIdNullable.
                item.AddAttribute(6, "SelectedIdChanged", Bind<int>(value => ViewModel.AccountId = value));
                item.CloseComponent();
                AddValidationMessage(item, 7, () => ViewModel.AccountId);
            }, enabled: ViewModel.IsAdd);

            AddFormItem(builder, 10, "FarmId", item =>
            {
                AddLabel(item, 0, "farm", "Farm");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "farm");
                item.AddAttribute(3, "Id", "farm");
                // The current account id is passed to the farm lookup, cast to int? to fit that
                // parameter. A change of account re-renders this item with the new id.
                item.AddAttribute(4, "AccountId", (int?)ViewModel.AccountId);
                item.AddAttribute(5, "Placeholder", "-");
                item.AddAttribute(6, "SelectedIdNullable", ViewModel.FarmId);
                item.AddAttribute(7, "SelectedIdNullableChanged", Bind<int?>(value => ViewModel.FarmId = value));
                item.CloseComponent();
                AddValidationMessage(item, 8, () => ViewModel.FarmId);
            }, enabled: ViewModel.IsAdd);

            AddFormItem(builder, 20, "TicklerTypeId", item =>
            {
                AddLabel(item, 0, "ticklerTypeId", "Tickler Type *");
                // AddDropDownList uses sequence 1 through 10, so the validation message starts at
                // 11. Every drop-down and multi-select call in this file follows the same spacing.
                AddDropDownList(item, 1, ViewModel.TicklerTypes, "Name", "Id", "Choose Tickler Type", "ticklerTypeId",
                    ViewModel.TicklerTypeId, value => ViewModel.TicklerTypeId = value, () => ViewModel.TicklerTypeId);
                AddValidationMessage(item, 11, () => ViewModel.TicklerTypeId);
            }, colSpan: 2, enabled: ViewModel.IsAdd);

            AddFormItem(builder, 30, "EffectiveDate", item =>
            {
                AddLabel(item, 0, "effectiveDate", "Effective Date *");
                item.OpenComponent<TelerikDatePicker<DateTime>>(1);
                item.AddAttribute(2, "Id", "effectiveDate");
                item.AddAttribute(3, "Format", "MM/dd/yyyy");
                item.AddAttribute(4, "Value", ViewModel.EffectiveDate);
                item.AddAttribute(5, "ValueChanged", Bind<DateTime>(value => ViewModel.EffectiveDate = value));
                // ValueExpression tells the picker which model property it edits, so the edit
                // context can track that field and show its validation state.
                item.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime>>)(() => ViewModel.EffectiveDate));
                item.CloseComponent();
                AddValidationMessage(item, 7, () => ViewModel.EffectiveDate);
            }, colSpan: 2);

            AddFormItem(builder, 40, "Dto.Recipients", item =>
            {
                AddLabel(item, 0, "recipients", "Internal Recipients");
                // AddMultiSelect always uses Id as the value field, so the selection is stored as
                // a List<int> of ids.
                AddMultiSelect(item, 1, ViewModel.Recipients, "Name", "Select Recipient", "recipients",
                    ViewModel.Dto.Recipients, value => ViewModel.Dto.Recipients = value, () => ViewModel.Dto.Recipients);
                AddValidationMessage(item, 11, () => ViewModel.Dto.Recipients);
            }, colSpan: 2, enabled: ViewModel.InternalRecipientIsEnabled);

            AddFormItem(builder, 50, "Dto.RecipientGroups", item =>
            {
                AddLabel(item, 0, "recipientGroups", "Internal Recipient Groups");
                // No validation message is rendered for recipient groups, unlike the recipients
                // field above.
                AddMultiSelect(item, 1, ViewModel.RecipientGroups, "Name", "Select Recipient Group", "recipientGroups",
                    ViewModel.Dto.RecipientGroups, value => ViewModel.Dto.RecipientGroups = value, () => ViewModel.Dto.RecipientGroups);
            }, colSpan: 2, enabled: ViewModel.InternalRecipientIsEnabled);

            AddFormItem(builder, 60, "Dto.SendToAccountOfficer", item =>
            {
                // AddCheckBox adds its own label after the box, so no AddLabel call is made here.
                AddCheckBox(item, 0, "sendToAccountOfficer", "Send To Account Officer",
                    ViewModel.Dto.SendToAccountOfficer, value => ViewModel.Dto.SendToAccountOfficer = value, () => ViewModel.Dto.SendToAccountOfficer);
            }, colSpan: 2);

            AddFormItem(builder, 70, "TermFrequencyId", item =>
            {
                AddLabel(item, 0, "termFrequencyId", "Term Frequency *");
                AddDropDownList(item, 1, ViewModel.AvailableTermFrequencies, "Name", "Id", "Choose Term Frequency", "termFrequencyId",
                    ViewModel.TermFrequencyId, value => ViewModel.TermFrequencyId = value, () => ViewModel.TermFrequencyId);
                AddValidationMessage(item, 11, () => ViewModel.TermFrequencyId);
            }, enabled: ViewModel.TicklerTypeIsSelected);

            AddFormItem(builder, 80, "Dto.RenewalTerm", item =>
            {
                AddLabel(item, 0, "renewalTerm", "Renewal Term *");
                // Both field names are null, so AddDropDownList leaves out the TextField and
                // ValueField attributes for this list.
                AddDropDownList(item, 1, ViewModel.RenewalTerms, null, null, "Choose Renewal Term", "renewalTerm",
                    ViewModel.Dto.RenewalTerm, value => ViewModel.Dto.RenewalTerm = value, () => ViewModel.Dto.RenewalTerm);
                AddValidationMessage(item, 11, () => ViewModel.Dto.RenewalTerm);
            }, enabled: ViewModel.RenewalTermIsEnabled);
        }

        /// <summary>
        /// Reads Dto.TicklerTypeId. A value of 3 gives a single Memo text area, 2 gives the report
        /// fields and 1 gives the transaction fields. Any other value leaves the second group
        /// empty.
        /// </summary>
        private void BuildTicklerTypeFields(RenderTreeBuilder builder)
        {
            if (ViewModel.Dto.TicklerTypeId == 3)
            {
                // No template is given, so the form's built-in editor is used for Dto.Description,
                // as a text area labelled Memo that spans both columns.
                AddEditorFormItem(builder, 0, "Memo", "Dto.Description", true);
                return;
            }

            if (ViewModel.Dto.TicklerTypeId == 2)
            {
                BuildReportFields(builder);
                return;
            }

            if (ViewModel.Dto.TicklerTypeId == 1)
            {
                BuildTransactionFields(builder);
            }
        }

        private void BuildReportFields(RenderTreeBuilder builder)
        {
            // Report fields start at 10 and 20 because each AddFormItem call uses its sequence
            // plus up to four.
            AddFormItem(builder, 10, "Dto.ReportTypes", item =>
            {
                AddLabel(item, 0, "reportTypes", "Report Type*");
                AddMultiSelect(item, 1, ViewModel.ReportTypes, "Name", "Select Report Types", "reportTypes",
                    ViewModel.Dto.ReportTypes, value => ViewModel.Dto.ReportTypes = value, () => ViewModel.Dto.ReportTypes);
                AddValidationMessage(item, 11, () => ViewModel.Dto.ReportTypes);
            }, colSpan: 2);

            AddFormItem(builder, 20, "Dto.ExternalRecipients", item =>
            {
                AddLabel(item, 0, "externalRecipients", "External Recipients*");
                // External recipients show their DisplayValue instead of Name, and the stored
                // value is still each item's Id.
                AddMultiSelect(item, 1, ViewModel.ExternalRecipients, "DisplayValue", "Select External Recipient", "externalRecipients",
                    ViewModel.Dto.ExternalRecipients, value => ViewModel.Dto.ExternalRecipients = value, () => ViewModel.Dto.ExternalRecipients);
                AddValidationMessage(item, 11, () => ViewModel.Dto.ExternalRecipients);
            }, colSpan: 2, enabled: ViewModel.ExternalRecipientsIsEnabled);
        }

        private void BuildTransactionFields(RenderTreeBuilder builder)
        {
            // Transaction fields continue the sequence series from 30 on. Both GL lookups receive
            // the farm chosen in the general group.
            AddFormItem(builder, 30, "TransactionViewModel.DebitGLAccountId", item =>
            {
                AddLabel(item, 0, "TransactionViewModel.DebitGLAccountId", "Debit G.L. Account *");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "glAccount");
                item.AddAttribute(3, "Id", "TransactionViewModel.DebitGLAccountId");
                // The lookup has two callbacks. SelectedItemChanged hands the whole chosen item to
                // the transaction view model, and SelectedIdNullableChanged below stores only its
                // id.
                item.AddAttribute(4, "SelectedItemChanged", EventCallback.Factory.Create<AutocompleteItemDto>(this,
                    dto => ViewModel.TransactionViewModel.GlDebitAccountItemChanged(dto)));
                item.AddAttribute(5, "FarmId", ViewModel.FarmId);
                item.AddAttribute(6, "SelectedIdNullable", ViewModel.TransactionViewModel.DebitGLAccountId);
                item.AddAttribute(7, "SelectedIdNullableChanged", Bind<int?>(value => ViewModel.TransactionViewModel.DebitGLAccountId = value));
                item.CloseComponent();
                AddValidationMessage(item, 8, () => ViewModel.TransactionViewModel.DebitGLAccountId);
            });

            AddFormItem(builder, 40, "TransactionViewModel.CreditGLAccountId", item =>
            {
                AddLabel(item, 0, "TransactionViewModel.CreditGLAccountId", "Credit G.L. Account *");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "glAccount");
                item.AddAttribute(3, "Id", "TransactionViewModel.CreditGLAccountId");
                item.AddAttribute(4, "SelectedItemChanged", EventCallback.Factory.Create<AutocompleteItemDto>(this,
                    dto => ViewModel.TransactionViewModel.GlCreditAccountItemChanged(dto)));
                item.AddAttribute(5, "FarmId", ViewModel.FarmId);
                item.AddAttribute(6, "SelectedIdNullable", ViewModel.TransactionViewModel.CreditGLAccountId);
                item.AddAttribute(7, "SelectedIdNullableChanged", Bind<int?>(value => ViewModel.TransactionViewModel.CreditGLAccountId = value));
                item.CloseComponent();
                AddValidationMessage(item, 8, () => ViewModel.TransactionViewModel.CreditGLAccountId);
            });

            // Both flags are read once per render, and the notes appear only while at least one
            // chosen account is flagged.
            var debitIsMoneyMarket = ViewModel.TransactionViewModel.IsDebitGLAccountForMoneyMarketInterest;
            var creditIsMoneyMarket = ViewModel.TransactionViewModel.IsCreditGLAccountForMoneyMarketInterest;
            // Both note items are emitted when either flag is set, but each renders its text only
            // for its own flag. For example, a flagged debit and an unflagged credit give a note
            // at 50 and an empty item at 55, which is five apart to leave room for AddFormItem's
            // offsets.
            if (debitIsMoneyMarket || creditIsMoneyMarket)
            {
                AddMoneyMarketNote(builder, 50, debitIsMoneyMarket);
                AddMoneyMarketNote(builder, 55, creditIsMoneyMarket);
            }

            AddFormItem(builder, 60, "Dto.PendingTransactionDto.Amount", item =>
            {
                AddLabel(item, 0, "amount", "Amount *");
                item.OpenComponent<TelerikNumericTextBox<decimal>>(1);
                // The amount cannot go below zero, keeps two decimals and is shown with C2, the
                // current culture's currency format.
                item.AddAttribute(2, "Min", decimal.Zero);
                item.AddAttribute(3, "Id", "amount");
                item.AddAttribute(4, "Decimals", 2);
                item.AddAttribute(5, "Format", "C2");
                item.AddAttribute(6, "Value", ViewModel.Dto.PendingTransactionDto.Amount);
                item.AddAttribute(7, "ValueChanged", Bind<decimal>(value => ViewModel.Dto.PendingTransactionDto.Amount = value));
                item.AddAttribute(8, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.Dto.PendingTransactionDto.Amount));
                item.CloseComponent();
                AddValidationMessage(item, 9, () => ViewModel.Dto.PendingTransactionDto.Amount);
            });

            AddFormItem(builder, 70, "TransactionViewModel.VendorId", item =>
            {
                // The wrapper div carries the Id vendor so that the tooltip below can find this
                // lookup through the #vendor selector.
                item.OpenElement(0, "div");
                item.AddAttribute(1, "Id", "vendor");
                AddLabel(item, 2, "TransactionViewModel.VendorId", "Vendor");
                item.OpenComponent<Autocomplete>(3);
                item.AddAttribute(4, "RouteEntity", "namedParty/vendors");
                item.AddAttribute(5, "Id", "TransactionViewModel.VendorId");
                item.AddAttribute(6, "SelectedIdNullable", ViewModel.TransactionViewModel.VendorId);
                item.AddAttribute(7, "SelectedIdNullableChanged", Bind<int?>(value => ViewModel.TransactionViewModel.VendorId = value));
                item.CloseComponent();
                AddValidationMessage(item, 8, () => ViewModel.TransactionViewModel.VendorId);
                item.CloseElement();

                // The tooltip body is the view model's VendorToolTip, inserted as raw markup and
                // read when the tooltip renders. The template context argument is not used.
                RenderFragment<TooltipTemplateContext> vendorTooltip = context => tooltip =>
                    tooltip.AddContent(0, new MarkupString(ViewModel.TransactionViewModel.VendorToolTip));
                item.OpenComponent<TelerikTooltip>(10);
                item.AddAttribute(11, "TargetSelector", "#vendor");
                item.AddAttribute(12, "Position", TooltipPosition.Bottom);
                item.AddAttribute(13, "ShowOn", TooltipShowEvent.Hover);
                item.AddAttribute(14, "Template", vendorTooltip);
                item.CloseComponent();
            });

            AddFormItem(builder, 80, "TransactionViewModel.AccountBalance", item =>
            {
                item.OpenElement(0, "label");
                item.AddAttribute(1, "class", "post-transaction-note");
                item.AddContent(2, "Account balance: ");
                // Read-only text rather than an editor. The balance is formatted with "C", so
                // 1234.5 shows as $1,234.50 under en-US.
                item.AddContent(3, ViewModel.TransactionViewModel.AccountBalance.ToString("C"));
                item.CloseElement();
            }, colSpan: 2, enabled: ViewModel.IsAdd);

            // The field is null, so AddFormItem leaves out the Field attribute and the item is
            // driven only by its template.
            AddFormItem(builder, 90, null, item =>
            {
                AddCheckBox(item, 0, "nonCheckItem", "Non-Check Item",
                    ViewModel.Dto.PendingTransactionDto.NonCheckItem,
                    value => ViewModel.Dto.PendingTransactionDto.NonCheckItem = value,
                    () => ViewModel.Dto.PendingTransactionDto.NonCheckItem);
            }, colSpan: 2);

            AddFormItem(builder, 100, "Dto.PendingTransactionDto.SecurityId", item =>
            {
                AddLabel(item, 0, "security", "Security");
                item.OpenComponent<Autocomplete>(1);
                item.AddAttribute(2, "RouteEntity", "security");
                item.AddAttribute(3, "Id", "security");
                item.AddAttribute(4, "Placeholder", "-");
                item.AddAttribute(5, "SelectedIdNullable", ViewModel.Dto.PendingTransactionDto.SecurityId);
                item.AddAttribute(6, "SelectedIdNullableChanged", Bind<int?>(value => ViewModel.Dto.PendingTransactionDto.SecurityId = value));
                item.CloseComponent();
                AddValidationMessage(item, 7, () => ViewModel.Dto.PendingTransactionDto.SecurityId);
            });

            AddFormItem(builder, 110, "Dto.PendingTransactionDto.Units", item =>
            {
                AddLabel(item, 0, "units", "Units");
                item.OpenComponent<TelerikNumericTextBox<decimal?>>(1);
                item.AddAttribute(2, "Min", (decimal?)0m);
                item.AddAttribute(3, "Id", "units");
                item.AddAttribute(4, "Decimals", 4);
                // Units allow four decimals, and the format pads to four places with group
                // separators, so 1234.5 shows as 1,234.5000.
                item.AddAttribute(5, "Format", "#,##0.0000");
                item.AddAttribute(6, "Value", ViewModel.Dto.PendingTransactionDto.Units);
                item.AddAttribute(7, "ValueChanged", Bind<decimal?>(value => ViewModel.Dto.PendingTransactionDto.Units = value));
                item.AddAttribute(8, "ValueExpression", (Expression<Func<decimal?>>)(() => ViewModel.Dto.PendingTransactionDto.Units));
                item.CloseComponent();
                AddValidationMessage(item, 9, () => ViewModel.Dto.PendingTransactionDto.Units);
            });

            AddFormItem(builder, 120, "TransactionViewModel.CheckNumber", item =>
            {
                AddLabel(item, 0, "manualCheckNumber", "Manual Check Number");
                // Nullable so the check number can stay empty, with a minimum of 0 and no spinner
                // arrows. No validation message is rendered for it.
                item.OpenComponent<TelerikNumericTextBox<int?>>(1);
                item.AddAttribute(2, "Min", (int?)0);
                item.AddAttribute(3, "Id", "manualCheckNumber");
                item.AddAttribute(4, "Arrows", false);
                item.AddAttribute(5, "Value", ViewModel.TransactionViewModel.CheckNumber);
                item.AddAttribute(6, "ValueChanged", Bind<int?>(value => ViewModel.TransactionViewModel.CheckNumber = value));
                item.AddAttribute(7, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.TransactionViewModel.CheckNumber));
                item.CloseComponent();
            });

            // With textArea set to false only the label and the field are set, so the editor type
            // and column span keep their defaults.
            AddEditorFormItem(builder, 130, "Invoice Number", "Dto.PendingTransactionDto.InvoiceNumber", false);

            AddFormItem(builder, 140, null, item =>
            {
                // The last argument enables or disables only this check box, following
                // IsAutoCheckEnabled on the transaction view model.
                AddCheckBox(item, 0, "autoCheck", "Auto Check",
                    ViewModel.Dto.PendingTransactionDto.AutoCheck,
                    value => ViewModel.Dto.PendingTransactionDto.AutoCheck = value,
                    () => ViewModel.Dto.PendingTransactionDto.AutoCheck,
                    ViewModel.TransactionViewModel.IsAutoCheckEnabled);
            }, colSpan: 2);

            AddFormItem(builder, 150, "PostingCodeId", item =>
            {
                AddLabel(item, 0, "description", "Description Code");
                // Built inline rather than through AddDropDownList because it also needs the
                // OnChange and OnItemRender hooks.
                item.OpenComponent<TelerikDropDownList<PostingCodeDto, int?>>(1);
                item.AddAttribute(2, "Data", ViewModel.PostingCodes);
                item.AddAttribute(3, "DefaultText", "-");
                item.AddAttribute(4, "TextField", "Name");
                item.AddAttribute(5, "ValueField", "Id");
                // OnChange and OnItemRender both go through DropDownDisableHelper, while
                // ValueChanged below still writes PostingCodeId directly.
                item.AddAttribute(6, "OnChange", EventCallback.Factory.Create<object>(this, OnPostingCodeDropDownChange));
                item.AddAttribute(7, "OnItemRender",
                    new Action<DropDownListItemRenderEventArgs<PostingCodeDto>>(DropDownDisableHelper.OnDropDownItemRender));
                item.AddAttribute(8, "Id", "description");
                item.AddAttribute(9, "Value", ViewModel.PostingCodeId);
                item.AddAttribute(10, "ValueChanged", Bind<int?>(value => ViewModel.PostingCodeId = value));
                item.AddAttribute(11, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.PostingCodeId));
                item.AddAttribute(12, "DropDownListSettings", AutoHeightPopupSettings);
                item.CloseComponent();
            });

            AddEditorFormItem(builder, 160, "Description", "Dto.PendingTransactionDto.Description", true);

            AddFormItem(builder, 170, null, item =>
            {
                AddCheckBox(item, 0, "bulkPost", "Bulk Post",
                    ViewModel.Dto.PendingTransactionDto.BulkPost,
                    value => ViewModel.Dto.PendingTransactionDto.BulkPost = value,
                    () => ViewModel.Dto.PendingTransactionDto.BulkPost);
            }, colSpan: 2);

            AddFormItem(builder, 180, null, item =>
            {
                // The label that AddCheckBox adds points at this same id string, so the box and
                // its label stay linked only through this one value.
                AddCheckBox(item, 0, "supressFee", "Suppress Fee",
                    ViewModel.Dto.PendingTransactionDto.SuppressFee,
                    value => ViewModel.Dto.PendingTransactionDto.SuppressFee = value,
                    () => ViewModel.Dto.PendingTransactionDto.SuppressFee);
            }, colSpan: 2);
        }

        /// <summary>
        /// Which buttons show depends on IsEdit. Adding shows Cancel, Save and Close, and Save and
        /// Add Another. Editing shows Cancel and Save Changes. Save and Close and Save Changes both
        /// call SaveAndCloseAsync.
        /// </summary>
        private void BuildFormButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-footer");

            builder.OpenComponent<TelerikButton>(2);
            // The callbacks are created with this component as receiver, so it re-renders after
            // each handler finishes.
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            builder.AddAttribute(4, "Class", "primary-link");
            builder.AddAttribute(5, "ChildContent", ButtonText("Cancel"));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(10);
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
            builder.AddAttribute(12, "Hidden", ViewModel.IsEdit);
            builder.AddAttribute(13, "Rounded", "full");
            builder.AddAttribute(14, "Class", "primary-transparent");
            builder.AddAttribute(15, "ChildContent", ButtonText("Save and Close"));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(20);
            builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
            builder.AddAttribute(22, "Hidden", !ViewModel.IsEdit);
            builder.AddAttribute(23, "ThemeColor", "primary");
            builder.AddAttribute(24, "ChildContent", ButtonText("Save Changes"));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(30);
            builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndAnotherAsync));
            builder.AddAttribute(32, "Hidden", ViewModel.IsEdit);
            builder.AddAttribute(33, "Rounded", "full");
            builder.AddAttribute(34, "ThemeColor", "primary");
            builder.AddAttribute(35, "ChildContent", ButtonText("Save and Add Another"));
            builder.CloseComponent();

            builder.CloseElement();
        }

        private EventCallback<TValue> Bind<TValue>(Action<TValue> setValue)
        {
            return EventCallback.Factory.Create(this, setValue);
        }

        /// <summary>
        /// Returns a fragment that writes the text as plain content, used as a button's
        /// ChildContent.
        /// </summary>
        private static RenderFragment ButtonText(string text)
        {
            return content => content.AddContent(0, text);
        }

        private static void AddFormGroup(RenderTreeBuilder builder, int sequence, RenderFragment childContent)
        {
            // Uses sequence through sequence+3, with a fixed two-column grid and 15px column
            // spacing.
            builder.OpenComponent<FormGroup>(sequence);
            builder.AddAttribute(sequence + 1, "Columns", 2);
            builder.AddAttribute(sequence + 2, "ColumnSpacing", "15px");
            builder.AddAttribute(sequence + 3, "ChildContent", childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each attribute has a fixed offset from sequence: Field +1, ColSpan +2, Enabled +3 and
        /// Template +4. Leaving out an optional attribute leaves a gap rather than shifting the
        /// later numbers, and callers space their calls at least five apart.
        /// </summary>
        private static void AddFormItem(RenderTreeBuilder builder, int sequence, string field, RenderFragment template,
            int? colSpan = null, bool? enabled = null)
        {
            builder.OpenComponent<FormItem>(sequence);
            if (field != null)
            {
                builder.AddAttribute(sequence + 1, "Field", field);
            }
            if (colSpan.HasValue)
            {
                builder.AddAttribute(sequence + 2, "ColSpan", colSpan.Value);
            }
            if (enabled.HasValue)
            {
                builder.AddAttribute(sequence + 3, "Enabled", enabled.Value);
            }
            builder.AddAttribute(sequence + 4, "Template", template);
            builder.CloseComponent();
        }

        private static void AddEditorFormItem(RenderTreeBuilder builder, int sequence, string labelText, string field, bool textArea)
        {
            // A form item without a Template, so Telerik supplies the editor for the field and
            // LabelText sets the caption. With textArea set it uses a text area spanning both
            // columns; otherwise neither attribute is added.
            builder.OpenComponent<FormItem>(sequence);
            builder.AddAttribute(sequence + 1, "LabelText", labelText);
            builder.AddAttribute(sequence + 2, "Field", field);
            if (textArea)
            {
                builder.AddAttribute(sequence + 3, "EditorType", FormEditorType.TextArea);
                builder.AddAttribute(sequence + 4, "ColSpan", 2);
            }
            builder.CloseComponent();
        }

        private static void AddMoneyMarketNote(RenderTreeBuilder builder, int sequence, bool visible)
        {
            // A form item is always emitted, even when visible is false. Only its markup is
            // conditional, so the pair of notes is always two items.
            AddFormItem(builder, sequence, null, note =>
            {
                if (visible)
                {
                    note.AddMarkupContent(0, MoneyMarketInterestNote);
                }
            });
        }

        private static void AddLabel(RenderTreeBuilder builder, int sequence, string forId, string text)
        {
            // The label is built as markup with forId and text inserted as given, and every call
            // here passes constant strings. forId matches the editor's Id, which links the label
            // to its editor.
            builder.AddMarkupContent(sequence, $"<label class=\"k-label k-form-label\" for=\"{forId}\">{text}</label>");
        }

        private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
        {
            // TValue is inferred from the lambda, so the message component is typed to the field.
            // For picks which field's messages it shows from the edit context.
            builder.OpenComponent<TelerikValidationMessage<TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "For", field);
            builder.CloseComponent();
        }

        private void AddDropDownList<TItem, TValue>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem> data,
            string textField, string valueField, string defaultText, string id,
            TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            // Uses sequence through sequence+9. TextField and ValueField are added only when they
            // are not null.
            builder.OpenComponent<TelerikDropDownList<TItem, TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "Data", data);
            if (textField != null)
            {
                builder.AddAttribute(sequence + 2, "TextField", textField);
            }
            if (valueField != null)
            {
                builder.AddAttribute(sequence + 3, "ValueField", valueField);
            }
            builder.AddAttribute(sequence + 4, "DefaultText", defaultText);
            builder.AddAttribute(sequence + 5, "Id", id);
            builder.AddAttribute(sequence + 6, "Value", value);
            builder.AddAttribute(sequence + 7, "ValueChanged", Bind(setValue));
            builder.AddAttribute(sequence + 8, "ValueExpression", valueExpression);
            builder.AddAttribute(sequence + 9, "DropDownListSettings", AutoHeightPopupSettings);
            builder.CloseComponent();
        }

        private void AddMultiSelect<TItem>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem> data,
            string textField, string placeholder, string id,
            List<int> value, Action<List<int>> setValue, Expression<Func<List<int>>> valueExpression)
        {
            // The value type is fixed to int with ValueField set to Id, so every item type used
            // here needs an integer Id property.
            builder.OpenComponent<TelerikMultiSelect<TItem, int>>(sequence);
            builder.AddAttribute(sequence + 1, "Data", data);
            builder.AddAttribute(sequence + 2, "ValueField", "Id");
            builder.AddAttribute(sequence + 3, "TextField", textField);
            builder.AddAttribute(sequence + 4, "Placeholder", placeholder);
            builder.AddAttribute(sequence + 5, "Id", id);
            builder.AddAttribute(sequence + 6, "Width", "100%");
            builder.AddAttribute(sequence + 7, "Value", value);
            builder.AddAttribute(sequence + 8, "ValueChanged", Bind(setValue));
            builder.AddAttribute(sequence + 9, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        private void AddCheckBox(RenderTreeBuilder builder, int sequence, string id, string text,
            bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression, bool? enabled = null)
        {
            // Enabled is added only when given. The label markup follows the component at
            // sequence+6, so each call uses seven numbers.
            builder.OpenComponent<TelerikCheckBox<bool>>(sequence);
            if (enabled.HasValue)
            {
                builder.AddAttribute(sequence + 1, "Enabled", enabled.Value);
            }
            builder.AddAttribute(sequence + 2, "Id", id);
            builder.AddAttribute(sequence + 3, "Value", value);
            builder.AddAttribute(sequence + 4, "ValueChanged", Bind(setValue));
            builder.AddAttribute(sequence + 5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.AddMarkupContent(sequence + 6, $"<label class=\"k-checkbox-label\" for=\"{id}\">{text}</label>");
        }
    }
}
