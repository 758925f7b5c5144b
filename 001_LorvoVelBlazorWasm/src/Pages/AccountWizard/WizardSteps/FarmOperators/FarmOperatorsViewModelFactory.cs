/*
 * Builds the farm operators step view model and the add/edit form view models, holding the
 * services both of them need. CreateAsync passes the factory itself into the step, so the step can
 * ask it for a form view model later. CreateAddOrEditViewModelAsync gathers lookups, the
 * processing date, the account's farms and its existing operators before it builds the form. With
 * no DTO it starts a new record; given one, it prepares an edit of that record.
 */
using LorvoVel.BlazorWasm.Factories;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public class FarmOperatorsViewModelFactory
{
    private readonly LookupService _lookupService;
    private readonly FarmOperatorService _farmOperatorService;
    private readonly FarmService _farmService;
    private readonly PartyCreateOrEditViewModelFactory _partyCreateOrEditViewModelFactory;
    private readonly OFACService _ofacService;
    private readonly OFACResultsViewModel _ofacResultsViewModel;
    private readonly ProcessingDateService _processingDateService;
    private readonly IErrorHandlerAccessor _errorHandlerAccessor;
    private readonly ILoaderAccessor _loaderAccessor;

    public FarmOperatorsViewModelFactory(
        LookupService lookupService,
        FarmOperatorService farmOperatorService,
        FarmService farmService,
        PartyCreateOrEditViewModelFactory partyCreateOrEditViewModelFactory,
        OFACService ofacService,
        OFACResultsViewModel ofacResultsViewModel,
        ProcessingDateService processingDateService,
        IErrorHandlerAccessor errorHandlerAccessor,
        ILoaderAccessor loaderAccessor)
    {
        _lookupService = lookupService;
        _farmOperatorService = farmOperatorService;
        _farmService = farmService;
        _partyCreateOrEditViewModelFactory = partyCreateOrEditViewModelFactory;
        _ofacService = ofacService;
        _ofacResultsViewModel = ofacResultsViewModel;
        _processingDateService = processingDateService;
        _errorHandlerAccessor = errorHandlerAccessor;
        _loaderAccessor = loaderAccessor;
    }

    /// <summary>
    /// Contains no await, so the returned task is already complete; every step shares this
    /// factory's single OFACResultsViewModel.
    /// </summary>
    public async Task<FarmOperatorsViewModel> CreateAsync(AccountOutDto accountDto)
    {
        return new FarmOperatorsViewModel(_farmOperatorService, this, accountDto, _ofacService,
            _ofacResultsViewModel, _errorHandlerAccessor);
    }

    public async Task<FarmOperatorCreateOrEditViewModel> CreateAddOrEditViewModelAsync(ModalWindowActions modalWindowActions, AccountOutDto accountDto,
       FarmOperatorUpdateDto? dto = null)
    {
        // Lookups, the processing date, farms and operators are fetched one after another each
        // time a form opens, so the data is fresh but opening costs four round trips.
        var lookups =  await _lookupService.GetLookupsAsync();
        var systemDateTime = await _processingDateService.GetProcessingDateAsync();
        // The server's processing date, not the browser clock, is used as today for defaults and
        // for the form.
        var currentDate = systemDateTime.Current.ToDateTime();

        // Adding passes no DTO, so a blank one is made with DateLeaseSigned set to the processing
        // date; editing keeps the caller's DTO unchanged.
        dto ??= new FarmOperatorUpdateDto()
        {
            DateLeaseSigned = currentDate
        };

        var farms = await _farmService.GetAccountFarmsAsync(accountDto.Id);
        var farmOperators = await _farmOperatorService.GetFarmOperatorsAsync(accountDto.Id);

        // A null farm list becomes an empty list, and the existing operators of the account are
        // also handed to the form.
        var farmOperatorViewModel = new FarmOperatorCreateOrEditViewModel(_farmOperatorService, (farms ?? Enumerable.Empty<FarmOutDto>()).ToList(), farmOperators, _partyCreateOrEditViewModelFactory,
            modalWindowActions, lookups.ArrangementCodes, dto, accountDto, currentDate, _loaderAccessor);

        return farmOperatorViewModel;
    }
}
