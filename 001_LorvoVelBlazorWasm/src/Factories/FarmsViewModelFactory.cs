/*
 * Creates the farms view model over the injected FarmService, first awaiting a lookup load from
 * LookupService; both services are required at construction, and a null one throws
 * ArgumentNullException.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.BlazorWasm.Utilities;
using System.Net.Http;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Farms;

namespace LorvoVel.BlazorWasm.Factories;

public class FarmsViewModelFactory
{
    private readonly LookupService _lookupService;
    private readonly FarmService _farmService;
    public FarmsViewModelFactory(HttpClient httpClient, LookupService lookupService, FarmService farmService)
    {
        _farmService = farmService ?? throw new ArgumentNullException(nameof(farmService));
        _lookupService = lookupService ?? throw new ArgumentNullException(nameof(lookupService));
    }

    public async Task<FarmsViewModel> CreateAsync()
    {
        var lookups = await _lookupService.GetLookupsAsync();

        var vm = new FarmsViewModel(_farmService);
        return vm;
    }
}
