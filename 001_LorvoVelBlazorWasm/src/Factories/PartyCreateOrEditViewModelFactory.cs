/*
 * Prepares party create and edit view models: each receives the lookup lists (projects, vendor
 * types, tax flags, states, countries) and then fixed defaults, and the edit model is finally
 * overwritten from the stored party. Both methods assign the caller's error handler to the shared
 * NamedPartyService, replacing whatever handler a previous call set.
 */
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Factories;

public class PartyCreateOrEditViewModelFactory
{
    private readonly LookupService _lookupService;
    private readonly NamedPartyService _namedPartyService;
    private readonly OFACResultsViewModel _ofacResultsViewModel;
    private readonly OFACService _ofacService;
    private readonly OwnerService _ownerService;
    private readonly FarmOperatorService _farmOperatorService;

    public PartyCreateOrEditViewModelFactory(LookupService lookupService, NamedPartyService namedPartyService, OFACResultsViewModel ofacResultsViewModel, OFACService ofacService, OwnerService ownerService, FarmOperatorService farmOperatorService)
    {
        _lookupService = lookupService;
        _namedPartyService = namedPartyService;
        _ofacResultsViewModel = ofacResultsViewModel;
        _ofacService = ofacService;
        _ownerService = ownerService;
        _farmOperatorService = farmOperatorService;
    }

    public async Task<PartyEditViewModel> CreatePartyEditViewModelAsync(PartyOutDto partyOutDto, ErrorHandler errorHandler = null)
    {
        _namedPartyService.ErrorHandler = errorHandler;

        // The edit model gets the OFAC results view model, owner and farm operator services
        // through its constructor, while the create model receives only the OFAC results, through
        // an initializer.
        var party = new PartyEditViewModel(_namedPartyService, _ofacResultsViewModel, _ownerService, _farmOperatorService);

        await UpdatePartyCreateOrEditViewModel(party);
        SetDefaultValues(party);
        party.UpdateFrom(partyOutDto);

        return party;
    }

    public async Task<PartyCreateViewModel> CreatePartyCreateViewModelAsync(ErrorHandler errorHandler = null, Action<PartyCreateOrEditViewModel> setCustomValues = null)
    {
        _namedPartyService.ErrorHandler = errorHandler;

        var party = new PartyCreateViewModel(_namedPartyService)
        {
            OFACResultsViewModel = _ofacResultsViewModel,
            SetDefaultValues = model =>
            {
                SetDefaultValues(model);
                setCustomValues?.Invoke(model);
            }
        };

        // Lookups must be loaded before defaults, because the default country is taken from the
        // Countries list set here.
        await UpdatePartyCreateOrEditViewModel(party);
        party.SetDefaultValues(party);

        return party;
    }

    private void SetDefaultValues(PartyCreateOrEditViewModel model)
    {
        // StatusId 1 and TaxFlagId 1 are fixed values, so TaxFlagId 1 replaces the first tax
        // flag's id chosen during lookup loading.
        model.StatusId = 1;
        model.TaxFlagId = 1;
        model.M1099 = true;
        // Picks the first country, or null when the list is empty.
        model.Address.Country = model.Countries.FirstOrDefault();
        model.DateFormat = "MM/dd/yyyy";
    }

    private async Task UpdatePartyCreateOrEditViewModel(PartyCreateOrEditViewModel party)
    {
        var lookups = await _lookupService.GetLookupsAsync();
        var types = lookups.Projects;
        var vendorTypes = lookups.VendorTypes;
       var taxFlags = lookups.TaxFlags;
        var states = lookups.States.ToList();
        var countries = lookups.Countries.ToList();

        party.AllProjects = types;
        party.AllVendorTypes = vendorTypes;
        party.TaxFlags = taxFlags;
        party.States = states;
        party.Countries = countries;

        party.TaxFlagId = taxFlags.FirstOrDefault().Id;
    }
}
