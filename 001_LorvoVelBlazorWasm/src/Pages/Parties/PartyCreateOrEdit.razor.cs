/*
 * Drives a form that creates or edits a party, which is passed in as a required Party view model.
 * SetParametersAsync runs first: it checks that Party is set and hooks the model's OFAC-results
 * callback to the same report-then-close steps the save buttons use. OnInitialized then wraps the
 * model in an EditContext, and both save methods validate through it. A field-changed handler
 * re-validates the organization name against the first and last names, using flags stored in the
 * context's Properties so its own notifications do not loop. Change handlers for the country and
 * the multi-selects update the address flag and the model's selections.
 */
using System;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Components.OFAC;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

namespace LorvoVel.BlazorWasm.Pages.Parties
{
    public partial class PartyCreateOrEdit
    {
        private OFACResultsViewModel _ofacResultsViewModel;
        private EditContext _editContext;
        /// <summary>
        /// Starts true, then is set from the party's country in OnInitialized and again on each
        /// country change; it is true only for country id 1.
        /// </summary>
        private bool _statesSpecificAddress = true;

        public OFACResultsViewModel OFACResultsViewModel
        {
            get => _ofacResultsViewModel;
            private set => _ofacResultsViewModel = value;
        }
        [Inject]
        private ILoaderAccessor _loaderAccessor { get; set; }

        [Inject]
        private PartyCreateOrEditViewModelFactory PartyCreateOrEditViewModelFactory { get; set; }

        [Parameter] public PartyCreateOrEditViewModel Party { get; set; }
        [Parameter] public Action OnClose { get; set; }
        [Parameter] public Action OnSave { get; set; }

        [CascadingParameter] public ErrorHandler ErrorHandler { get; set; }

        [Inject] public TaxBillViewModel TaxBillViewModel { get; set; }

        /// <summary>
        /// Parameters are applied by hand so Party can be checked and the callback attached first;
        /// passing ParameterView.Empty to the base still runs the normal lifecycle without
        /// assigning the parameters a second time.
        /// </summary>
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            parameters.SetParameterProperties(this);

            if (Party == null)
                throw new InvalidOperationException($"{nameof(PartyCreateOrEdit)} requires a {nameof(Party)} parameter.");
            
            // This replaces any earlier handler on each parameter set; when OFAC results arrive,
            // the form reports a save and then closes, in that order.
            Party.OnOFACResultsUpdated = () =>
            {
                OnSave?.Invoke();
                OnClose?.Invoke();
            };

            await base.SetParametersAsync(ParameterView.Empty);
        }

        public void Cancel()
        {
            OnClose?.Invoke();
        }

        public async Task SaveAndCloseAsync()
        {
            // Saving goes ahead only when every validator on the context passes; the finally block
            // hides the loader even if SaveAsync throws.
            if (_editContext.Validate())
            {
                try
                {
                    _loaderAccessor.Loader.Show();
                    var saved = await Party.SaveAsync();

                    if (saved)
                    {
                        OnSave?.Invoke();
                        OnClose?.Invoke();
                    }
                }
                finally
                {
                    _loaderAccessor.Loader.Hide();
                }
            }
            
        }

        public async Task SaveAndAnotherAsync()
        {
            if (_editContext.Validate())
            {
                _loaderAccessor.Loader.Show();
                try
                {
                    var saved = await Party.SaveAsync();
                    if (saved)
                    {
                        // Unlike SaveAndCloseAsync, this keeps the form open: the model is reset
                        // for a new entry, and StateHasChanged re-renders the cleared fields.
                        Party.Reset();
                        OnSave?.Invoke();
                        StateHasChanged();
                    }
                }
                finally
                {
                    _loaderAccessor.Loader.Hide();
                }
            }
            
        }

        protected override void OnInitialized()
        {
            _statesSpecificAddress = Party.Address.CountryId == 1;

            _ = TaxBillViewModel;

            // Both save methods call Validate on this context, so it has to be built here, before
            // any button can be used.
            _editContext = new EditContext(Party);

            base.OnInitialized();
            // The handler is attached only after the context exists, because it keeps its
            // loop-stopping flags in the context's Properties dictionary.
            _editContext.OnFieldChanged += ForceNamingValidation;
        }

        /// <summary>
        /// Example: an edit to OrgName sets FirstName_forced and LastName_forced to true and
        /// notifies both fields. Each of those notifications re-enters this method, finds its flag
        /// true, clears it and returns. The chain therefore stops after one level instead of
        /// bouncing between the name fields.
        /// </summary>
        private void ForceNamingValidation(object sender, FieldChangedEventArgs args)
        {
            // If the fields have been validated, we need to ignore the next call
            // of this method as it is invoked by NotifyFieldChanged() in this method.
            if (_editContext.Properties.TryGetValue($"{args.FieldIdentifier.FieldName}_forced", out var isForced) &&
                (bool)isForced)
            {
                _editContext.Properties[$"{args.FieldIdentifier.FieldName}_forced"] = false;
                return;
            }
            
            if (args.FieldIdentifier.FieldName == nameof(PartyCreateOrEditViewModel.OrgName))
            {
                _editContext.Properties[$"{nameof(PartyCreateOrEditViewModel.FirstName)}_forced"] = true;
                _editContext.Properties[$"{nameof(PartyCreateOrEditViewModel.LastName)}_forced"] = true;

                _editContext.NotifyFieldChanged(_editContext.Field(nameof(PartyCreateOrEditViewModel.FirstName)));
                _editContext.NotifyFieldChanged(_editContext.Field(nameof(PartyCreateOrEditViewModel.LastName)));
            }

            if (args.FieldIdentifier.FieldName == nameof(PartyCreateOrEditViewModel.FirstName) ||
                args.FieldIdentifier.FieldName == nameof(PartyCreateOrEditViewModel.LastName))
            {
                _editContext.Properties[$"{nameof(PartyCreateOrEditViewModel.OrgName)}_forced"] = true;
                _editContext.NotifyFieldChanged(_editContext.Field(nameof(PartyCreateOrEditViewModel.OrgName)));
            }

            if (args.FieldIdentifier.FieldName == nameof(PartyCreateOrEditViewModel.AssignAsVendor) &&
                _editContext.Model is PartyCreateOrEditViewModel { AssignAsVendor: false })
            {
                // The second term of the bool statement is true as we are unchecking the check-box
                // Fields can be forced to be validated by NotifyFieldChanged()
                _editContext.NotifyFieldChanged(_editContext.Field(nameof(PartyCreateOrEditViewModel.VendorTypeIds)));
            }
        }

        private void OnCountryChange(object value)
        {
            // A value that is not an int, including null, sets the flag to false.
            _statesSpecificAddress = value is int countryId && countryId == 1;
            StateHasChanged();
        }

        private void OnProjectMultiSelectChange(object values)
        {
            // The helper gets the model, the name of the id list and the name of its matching
            // all-items flag; the vendor-type handler below uses the same pattern.
            DropDownDisableHelper.OnMultiSelectChange<PartyCreateOrEditViewModel>(Party, values, nameof(Party.ProjectIds), nameof(Party.AllProjects));
        }

        private void OnVendorTypeChange(object values)
        {
            DropDownDisableHelper.OnMultiSelectChange<PartyCreateOrEditViewModel>(Party, values, nameof(Party.VendorTypeIds), nameof(Party.AllVendorTypes));
        }
    }
}
