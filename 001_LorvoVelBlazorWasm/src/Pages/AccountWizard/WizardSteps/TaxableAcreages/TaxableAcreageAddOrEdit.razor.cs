/*
 * Renders the add-or-edit form for one taxable acreage record and drives its save flow. The view
 * model passed in is both the form model and the EditContext model, and its PropertyChanged event
 * triggers a re-render so dependent fields pick up new values. The save buttons validate through
 * that EditContext, call the view model's SaveAsync behind a loader, and then notify the parent
 * through OnSave and OnClose. A modal window beside the form hosts a party-creation component,
 * opened from a "Create Party" button inside the form. All markup is built by hand with
 * RenderTreeBuilder, and the helper methods take a base sequence number and add fixed offsets to
 * it.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Pages.Parties;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using Microsoft.AspNetCore.Components.Web;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using System.Collections.Generic;
using System.ComponentModel;
using LorvoVel.BlazorWasm;
using LorvoVel.BlazorWasm.Pages;
using LorvoVel.BlazorWasm.Pages.AccountWizard;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Telerik.Blazor;
using LorvoVel.BlazorWasm.Services;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.TaxableAcreages
{
	public class TaxableAcreageAddOrEdit : ComponentBase
	{
		/// <summary>
		/// Added as a valueless attribute to every element this component renders itself, so that
		/// stylesheet selectors carrying the same attribute match these elements.
		/// </summary>
		private const string CssScope = "b-wa5n666b58";

		[Parameter]
		public TaxableAcreageAddOrEditViewModel TaxableAcreage { get; set; }

		[Inject]
		private PartyCreateOrEditViewModelFactory PartyCreateOrEditViewModelFactory { get; set; }

		[Inject]
		private TaxableAcreageService TaxableAcreageService { get; set; }

		[Inject]
		private FarmService FarmService { get; set; }

		[Inject]
		private NamedPartyService NamedPartyService { get; set; }

		/// <summary>
		/// Built once in OnInitialized over the same view model instance. Both the form and the
		/// save methods use this context, so Validate() checks exactly what the user is editing.
		/// </summary>
		private EditContext _editContext;

		[Parameter]
		public Action OnClose { get; set; }

		[Parameter]
		public Func<Task> OnSave { get; set; }

		[Parameter]
		public bool AccountEditable { get; set; }

		[Inject] private ILoaderAccessor _loaderAccessor { get; set; }

		/// <summary>
		/// The defaults let Cancel and the save methods invoke the callbacks even when the parent
		/// does not supply them.
		/// </summary>
		public TaxableAcreageAddOrEdit()
		{
			OnClose = () => { };
			OnSave = () => Task.CompletedTask;
		}

		/// <summary>
		/// The EditContext needs TaxableAcreage to be set. The parameter is therefore expected to
		/// be assigned before the first render.
		/// </summary>
		protected override void OnInitialized()
		{
			_editContext = new EditContext(TaxableAcreage);
			TaxableAcreage.PropertyChanged += OnPropertyChanged;
			base.OnInitialized();
		}

		/// <summary>
		/// Re-renders whenever any view model property changes. Values that feed other fields, such
		/// as AccountId into the farm lookup's filter, are then passed down again.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			StateHasChanged();
		}

		public void Cancel()
		{
			OnClose?.Invoke();
		}

		/// <summary>
		/// Validation runs the FluentValidationValidator registered on the form. When it fails,
		/// nothing is saved and the per-field validation messages show the errors.
		/// </summary>
		public async Task SaveAndCloseAsync()
		{
			if (_editContext.Validate())
			{
				_loaderAccessor.Loader.Show("");
				try
				{
					// The loader is hidden in the finally block, so it is dismissed even if
					// SaveAsync or the parent's OnSave throws. A false result leaves the form open
					// with its current values.
					var isSuccessful = await TaxableAcreage.SaveAsync();
					if (isSuccessful)
					{
						// The parent's OnSave is awaited before the form closes, so the parent's
						// refresh finishes while this form is still mounted.
						await OnSave();
						OnClose?.Invoke();
						StateHasChanged();
					}
				}
				finally
				{
					_loaderAccessor.Loader.Hide();
				}
			}
		}

		/// <summary>
		/// Works like SaveAndCloseAsync but keeps the form open for the next record.
		/// </summary>
		public async Task SaveAndAnotherAsync()
		{
			if (_editContext.Validate())
			{
				_loaderAccessor.Loader.Show("");
				try
				{
					var isSuccessful = await TaxableAcreage.SaveAsync();
					if (isSuccessful)
					{
						// Reset clears the same view model instance rather than replacing it. This
						// keeps the EditContext built in OnInitialized pointing at the live model
						// for the next entry.
						TaxableAcreage.Reset();
						await OnSave();
						StateHasChanged();
					}
				}
				finally
				{
					_loaderAccessor.Loader.Hide();
				}
			}
		}

		#region CreateParty
		public PartyCreateOrEditViewModel Party { get; set; }

		private bool _showAddPartyModal;

		/// <summary>
		/// The factory's configure callback marks the new party as a vendor and sets its vendor
		/// type list before the view model is returned. Only after that is the modal shown, so the
		/// window content receives a ready Party.
		/// </summary>
		private async void OnAddPartyClicked()
		{
			Party = await PartyCreateOrEditViewModelFactory.CreatePartyCreateViewModelAsync(null, model =>
			{
				model.AssignAsVendor = true;
				model.VendorTypeIds = new List<int> { 3 };
			});
			OnAddPartyModalVisibleChanged(true);
		}

		/// <summary>
		/// Shared by the open path, the window's own VisibleChanged (raised by its Close action)
		/// and the party form's OnClose. This keeps the flag and the rendered window in step.
		/// </summary>
		private void OnAddPartyModalVisibleChanged(bool isVisible)
		{
			_showAddPartyModal = isVisible;
			StateHasChanged();
		}

		private void OnAddPartyCancel()
		{
			OnAddPartyModalVisibleChanged(false);
		}
		#endregion CreateParty

		#region Layout
		/// <summary>
		/// The form and the party window are emitted as siblings at sequence 0 and 7. The window is
		/// always in the tree, and only its Visible attribute toggles it.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<TelerikForm>(0);
			builder.AddAttribute(1, "Model", TaxableAcreage);
			builder.AddAttribute(2, "ButtonsLayout", FormButtonsLayout.Stretch);
			builder.AddAttribute(3, "EditContext", _editContext);
			// Registering the FluentValidation validator here is what makes
			// _editContext.Validate() run the view model's validation rules.
			builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
			{
				validation.OpenComponent<FluentValidationValidator>(0);
				validation.CloseComponent();
			}));
			builder.AddAttribute(5, "FormItems", (RenderFragment)RenderFormContent);
			builder.AddAttribute(6, "FormButtons", (RenderFragment)RenderFormButtons);
			builder.CloseComponent();

			builder.OpenComponent<TelerikWindow>(7);
			builder.AddAttribute(8, "Width", "600px");
			builder.AddAttribute(9, "Centered", true);
			builder.AddAttribute(10, "Modal", true);
			builder.AddAttribute(11, "Draggable", false);
			builder.AddAttribute(12, "Resizable", false);
			builder.AddAttribute(13, "Height", "calc(100% - 200px)");
			builder.AddAttribute(14, "Visible", _showAddPartyModal);
			builder.AddAttribute(15, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnAddPartyModalVisibleChanged));
			// The title reads Party when the window renders its content, which OnAddPartyClicked
			// sets before making the window visible.
			builder.AddAttribute(16, "WindowTitle", (RenderFragment)(title => title.AddContent(0, Party.Title)));
			builder.AddAttribute(17, "WindowActions", (RenderFragment)(actions =>
			{
				actions.OpenComponent<WindowAction>(0);
				actions.AddAttribute(1, "Name", "Close");
				actions.CloseComponent();
			}));
			// The party form's OnClose only hides the window, and its OnSave is a no-op. Closing
			// after a save therefore goes through the party form calling OnClose.
			builder.AddAttribute(18, "WindowContent", (RenderFragment)(content =>
			{
				content.OpenComponent<PartyCreateOrEdit>(0);
				content.AddAttribute(1, "OnClose", (Action)OnAddPartyCancel);
				content.AddAttribute(2, "OnSave", (Action)(() => { }));
				content.AddAttribute(3, "Party", Party);
				content.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Wraps the fields in a two-column FormGroup. Items with ColSpan 2 (the ID label and Legal
		/// Description) take a full row.
		/// </summary>
		private void RenderFormContent(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "taxable-acreage-form-content");
			builder.AddAttribute(2, CssScope);
			builder.OpenComponent<FormGroup>(3);
			builder.AddAttribute(4, "Columns", 2);
			builder.AddAttribute(5, "ColumnSpacing", "15px");
			builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderFormItems);
			builder.CloseComponent();
			builder.CloseElement();
		}

		/// <summary>
		/// Each field uses its own block of sequence numbers spaced by ten (10, 20, … 130). Helpers
		/// add offsets inside a block, for example RenderFormItem at 20 emits 20, 21 and 22, and
		/// the blocks never overlap.
		/// </summary>
		private void RenderFormItems(RenderTreeBuilder builder)
		{
			// In edit mode only, a read-only label showing the record's Id is rendered first,
			// across both columns.
			if (TaxableAcreage.IsEdit)
			{
				builder.OpenComponent<FormItem>(0);
				builder.AddAttribute(1, "ColSpan", 2);
				builder.AddAttribute(2, "Template", (RenderFragment)(template =>
				{
					template.OpenElement(0, "label");
					template.AddAttribute(1, "class", "k-label k-form-label");
					template.AddAttribute(2, CssScope);
					template.AddContent(3, "Taxable Acreage ID: ");
					template.AddContent(4, TaxableAcreage.Id);
					template.CloseElement();
				}));
				builder.CloseComponent();
			}

			// Built inline instead of through RenderFormItem because it also needs LabelText and
			// Enabled. Enabled follows the AccountEditable parameter.
			builder.OpenComponent<FormItem>(10);
			builder.AddAttribute(11, "Field", "AccountSummary");
			builder.AddAttribute(12, "LabelText", "Account *");
			builder.AddAttribute(13, "Enabled", AccountEditable);
			builder.AddAttribute(14, "Template", (RenderFragment)(template =>
			{
				RenderLabel(template, 0, "account", "Account *");
				template.OpenComponent<Autocomplete>(1);
				template.AddAttribute(2, "RouteEntity", "account");
				template.AddAttribute(3, "Id", "account");
				template.AddAttribute(4, "Value", TaxableAcreage.AccountSummary);
				// The autocomplete reports text and id separately. The display summary and
				// AccountId are therefore stored through two callbacks.
				template.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TaxableAcreage.AccountSummary = value));
				template.AddAttribute(6, "SelectedId", TaxableAcreage.AccountId);
				template.AddAttribute(7, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => TaxableAcreage.AccountId = value));
				template.AddAttribute(8, "ItemTemplate", (RenderFragment<AutocompleteItemDto>)(item => itemBuilder =>
				{
					itemBuilder.OpenElement(0, "span");
					itemBuilder.AddAttribute(1, CssScope);
					itemBuilder.AddContent(2, item.DisplayValue);
					itemBuilder.CloseElement();
				}));
				template.CloseComponent();
			}));
			builder.CloseComponent();

			RenderFormItem(builder, 20, "FarmId", template =>
			{
				RenderLabel(template, 0, "farm", "Farm *");
				template.OpenComponent<Autocomplete>(1);
				template.AddAttribute(2, "RouteEntity", "farm");
				template.AddAttribute(3, "Id", "farm");
				// Farm suggestions are filtered by the selected AccountId and restricted to open
				// farms. Both values are cast to the nullable types passed as these parameters.
				template.AddAttribute(4, "AccountId", (int?)TaxableAcreage.AccountId);
				template.AddAttribute(5, "Placeholder", "-");
				template.AddAttribute(6, "OnlyOpenFarms", (bool?)true);
				template.AddAttribute(7, "SelectedId", TaxableAcreage.FarmId);
				template.AddAttribute(8, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => TaxableAcreage.FarmId = value));
				template.CloseComponent();
				RenderValidationMessage(template, 9, () => TaxableAcreage.FarmId);
			});

			RenderFormItem(builder, 30, "ParcelNumber", template =>
			{
				RenderLabel(template, 0, "parcelNumber", "Parcel Number *");
				// RenderTextBox uses sequence 1 through 5, so the validation message that follows
				// starts at 6.
				RenderTextBox(template, 1, "parcelNumber", TaxableAcreage.ParcelNumber, value => TaxableAcreage.ParcelNumber = value, () => TaxableAcreage.ParcelNumber);
				RenderValidationMessage(template, 6, () => TaxableAcreage.ParcelNumber);
			});

			RenderFormItem(builder, 40, "NumberOfAcres", template =>
			{
				RenderLabel(template, 0, "numberOfAcres", "No. of Acres *");
				template.OpenComponent<TelerikNumericTextBox<decimal>>(1);
				template.AddAttribute(2, "Min", 0m);
				// With Decimals 3 and this format, a value of 1234.5 displays as 1,234.500. Min
				// and Max keep input between 0 and 9999999999.
				template.AddAttribute(3, "Max", 9999999999m);
				template.AddAttribute(4, "Decimals", 3);
				template.AddAttribute(5, "Format", "#,##0.000");
				template.AddAttribute(6, "Id", "numberOfAcres");
				template.AddAttribute(7, "Value", TaxableAcreage.NumberOfAcres);
				template.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => TaxableAcreage.NumberOfAcres = value));
				// ValueExpression identifies the bound property to the EditContext. Without it,
				// the validation message below could not find this field's errors.
				template.AddAttribute(9, "ValueExpression", (Expression<Func<decimal>>)(() => TaxableAcreage.NumberOfAcres));
				template.CloseComponent();
				RenderValidationMessage(template, 10, () => TaxableAcreage.NumberOfAcres);
			});

			RenderFormItem(builder, 50, "TownshipNumber", template =>
			{
				RenderLabel(template, 0, "townshipNumber", "Township Number");
				RenderTextBox(template, 1, "townshipNumber", TaxableAcreage.TownshipNumber, value => TaxableAcreage.TownshipNumber = value, () => TaxableAcreage.TownshipNumber);
				RenderValidationMessage(template, 6, () => TaxableAcreage.TownshipNumber);
			});

			RenderFormItem(builder, 60, "TownshipName", template =>
			{
				RenderLabel(template, 0, "townshipName", "Township Name");
				RenderTextBox(template, 1, "townshipName", TaxableAcreage.TownshipName, value => TaxableAcreage.TownshipName = value, () => TaxableAcreage.TownshipName);
				RenderValidationMessage(template, 6, () => TaxableAcreage.TownshipName);
			});

			// County stores a nullable id through the SelectedIdNullable pair, unlike the
			// int-based account and farm lookups.
			RenderFormItem(builder, 70, "CountyPartyId", template =>
			{
				RenderLabel(template, 0, "county", "County *");
				template.OpenComponent<Autocomplete>(1);
				template.AddAttribute(2, "RouteEntity", "namedParty/countyVendors");
				template.AddAttribute(3, "Id", "county");
				template.AddAttribute(4, "SelectedIdNullable", TaxableAcreage.CountyPartyId);
				template.AddAttribute(5, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => TaxableAcreage.CountyPartyId = value));
				template.CloseComponent();
				RenderValidationMessage(template, 6, () => TaxableAcreage.CountyPartyId);
			});

			// A template-only item with no Field. It holds the button that opens the
			// party-creation window.
			builder.OpenComponent<FormItem>(80);
			builder.AddAttribute(81, "Template", (RenderFragment)(template =>
			{
				template.OpenElement(0, "div");
				template.AddAttribute(1, "class", "taxable-acreage-button-container");
				template.AddAttribute(2, CssScope);
				template.OpenComponent<TelerikButton>(3);
				template.AddAttribute(4, "Rounded", "full");
				template.AddAttribute(5, "Class", "primary-transparent");
				template.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddPartyClicked));
				template.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Create Party")));
				template.CloseComponent();
				template.CloseElement();
			}));
			builder.CloseComponent();

			RenderFormItem(builder, 90, "Section", template =>
			{
				RenderLabel(template, 0, "section", "Section");
				// Section is an optional whole number, bound as int? with 0 decimals and a minimum
				// of 0.
				template.OpenComponent<TelerikNumericTextBox<int?>>(1);
				template.AddAttribute(2, "Min", (int?)0);
				template.AddAttribute(3, "Decimals", 0);
				template.AddAttribute(4, "Id", "section");
				template.AddAttribute(5, "Value", TaxableAcreage.Section);
				template.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => TaxableAcreage.Section = value));
				template.AddAttribute(7, "ValueExpression", (Expression<Func<int?>>)(() => TaxableAcreage.Section));
				template.CloseComponent();
				RenderValidationMessage(template, 8, () => TaxableAcreage.Section);
			});

			RenderFormItem(builder, 100, "StateId", template =>
			{
				RenderLabel(template, 0, "state", "State *");
				// Options come from the view model's States list, using each LookupDto's Id as the
				// value and Name as the text.
				template.OpenComponent<TelerikDropDownList<LookupDto, int>>(1);
				template.AddAttribute(2, "Data", TaxableAcreage.States);
				template.AddAttribute(3, "ValueField", "Id");
				template.AddAttribute(4, "TextField", "Name");
				template.AddAttribute(5, "DefaultText", "Choose a state");
				template.AddAttribute(6, "Id", "state");
				template.AddAttribute(7, "Value", TaxableAcreage.StateId);
				template.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int>(this, value => TaxableAcreage.StateId = value));
				template.AddAttribute(9, "ValueExpression", (Expression<Func<int>>)(() => TaxableAcreage.StateId));
				template.CloseComponent();
				RenderValidationMessage(template, 10, () => TaxableAcreage.StateId);
			});

			RenderFormItem(builder, 110, "Range", template =>
			{
				RenderLabel(template, 0, "range", "Range");
				RenderTextBox(template, 1, "range", TaxableAcreage.Range, value => TaxableAcreage.Range = value, () => TaxableAcreage.Range);
				RenderValidationMessage(template, 6, () => TaxableAcreage.Range);
			});

			RenderFormItem(builder, 120, "ZipCode", template =>
			{
				RenderLabel(template, 0, "zipCode", "Zip Code *");
				template.OpenComponent<TelerikMaskedTextBox>(1);
				// The mask comes from StringExtension and constrains the zip code characters typed
				// into the box.
				template.AddAttribute(2, "Mask", StringExtension.UsZipCodeMask);
				template.AddAttribute(3, "Id", "zipCode");
				template.AddAttribute(4, "Value", TaxableAcreage.ZipCode);
				template.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TaxableAcreage.ZipCode = value));
				template.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => TaxableAcreage.ZipCode));
				template.CloseComponent();
				RenderValidationMessage(template, 7, () => TaxableAcreage.ZipCode);
			});

			// This item has no Template, so the Telerik form generates a text area itself, bound
			// to LegalDescription through the Field name.
			builder.OpenComponent<FormItem>(130);
			builder.AddAttribute(131, "LabelText", "Legal Description");
			builder.AddAttribute(132, "Field", "LegalDescription");
			builder.AddAttribute(133, "EditorType", FormEditorType.TextArea);
			builder.AddAttribute(134, "ColSpan", 2);
			builder.CloseComponent();
		}

		/// <summary>
		/// The footer always has a Cancel button. Edit mode adds a single Save that closes the
		/// form, and add mode adds both Save and Close and Save and Add Another.
		/// </summary>
		private void RenderFormButtons(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "taxable-acreage-form-footer");
			builder.AddAttribute(2, CssScope);

			builder.OpenComponent<TelerikButton>(3);
			// Cancel is wired to the view model's Close, not to this component's Cancel method.
			builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TaxableAcreage.Close));
			builder.AddAttribute(5, "Class", "primary-link");
			builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
			builder.CloseComponent();

			if (TaxableAcreage.IsEdit)
			{
				builder.OpenComponent<TelerikButton>(10);
				builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndCloseAsync));
				builder.AddAttribute(12, "Rounded", "full");
				builder.AddAttribute(13, "ThemeColor", "primary");
				builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save")));
				builder.CloseComponent();
			}
			else
			{
				builder.OpenComponent<TelerikButton>(20);
				builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndCloseAsync));
				builder.AddAttribute(22, "Rounded", "full");
				builder.AddAttribute(23, "Class", "primary-transparent");
				builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save and Close")));
				builder.CloseComponent();

				builder.OpenComponent<TelerikButton>(30);
				builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndAnotherAsync));
				builder.AddAttribute(32, "Rounded", "full");
				builder.AddAttribute(33, "ThemeColor", "primary");
				builder.AddAttribute(34, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save and Add Another")));
				builder.CloseComponent();
			}

			builder.CloseElement();
		}

		/// <summary>
		/// Uses three consecutive sequence numbers starting at sequence. Callers space their blocks
		/// so these never collide.
		/// </summary>
		private static void RenderFormItem(RenderTreeBuilder builder, int sequence, string field, RenderFragment template)
		{
			builder.OpenComponent<FormItem>(sequence);
			builder.AddAttribute(sequence + 1, "Field", field);
			builder.AddAttribute(sequence + 2, "Template", template);
			builder.CloseComponent();
		}

		/// <summary>
		/// The id and text are interpolated into raw markup without encoding, and every call in
		/// this component passes literal strings. The for attribute links the label to the editor
		/// rendered with the same Id.
		/// </summary>
		private static void RenderLabel(RenderTreeBuilder builder, int sequence, string id, string text)
		{
			builder.AddMarkupContent(sequence, $"<label class=\"k-label k-form-label\" for=\"{id}\" {CssScope}>{text}</label>");
		}

		/// <summary>
		/// Not static, because EventCallback.Factory.Create needs this component as the callback
		/// receiver. Uses sequence through sequence + 4.
		/// </summary>
		private void RenderTextBox(RenderTreeBuilder builder, int sequence, string id, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
		{
			builder.OpenComponent<TelerikTextBox>(sequence);
			builder.AddAttribute(sequence + 1, "Id", id);
			builder.AddAttribute(sequence + 2, "Value", value);
			builder.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create(this, setValue));
			builder.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
			builder.CloseComponent();
		}

		/// <summary>
		/// Generic so the message component's type matches the bound property's type, for example
		/// decimal for NumberOfAcres and int? for Section.
		/// </summary>
		private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
		{
			builder.OpenComponent<TelerikValidationMessage<TValue>>(sequence);
			builder.AddAttribute(sequence + 1, "For", field);
			builder.CloseComponent();
		}
		#endregion Layout
	}
}
