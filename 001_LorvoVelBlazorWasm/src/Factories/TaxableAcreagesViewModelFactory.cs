/*
 * Builds the taxable acreages view model from five injected services, each rejected with
 * ArgumentNullException when null; CreateAsync awaits nothing and returns a new view model sharing
 * those instances.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.BlazorWasm.Utilities;
using System.Net.Http;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;

namespace LorvoVel.BlazorWasm.Factories;

public class TaxableAcreagesViewModelFactory
{
    private readonly LookupService _lookupService;
    private readonly TaxableAcreageService _taxableAcreageService;
    private readonly FarmService _farmService;
    private readonly NamedPartyService _namedPartyService;
    private readonly AccountService _accountService;

    public TaxableAcreagesViewModelFactory(LookupService lookupService, TaxableAcreageService taxableAcreageService, FarmService farmService, NamedPartyService namedPartyService, AccountService accountService)
    {
        _taxableAcreageService = taxableAcreageService ?? throw new ArgumentNullException(nameof(taxableAcreageService));
        _lookupService = lookupService ?? throw new ArgumentNullException(nameof(lookupService));
        _accountService = accountService ?? throw new ArgumentNullException(nameof(accountService));
        _farmService = farmService ?? throw new ArgumentNullException(nameof(farmService));
        _namedPartyService = namedPartyService ?? throw new ArgumentNullException(nameof(namedPartyService));
    }

    public async Task<TaxableAcreagesViewModel> CreateAsync()
    {
        // Constructor order is account, taxable acreage, farm, named party, then lookup service,
        // which differs from this factory's own parameter order; keep the positions matched when
        // editing.
        return new TaxableAcreagesViewModel(_accountService, _taxableAcreageService, _farmService, _namedPartyService, _lookupService);
    }
}
