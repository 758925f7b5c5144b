/*
 * Prepares owner add and edit view models: both get the lookup lists and first-option selections,
 * then account-derived defaults, and the edit model is finally overwritten with the existing
 * owner's values. Both methods set the shared OwnerService's ErrorHandler before building, so the
 * most recent caller's handler is the one that service uses.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Factories;

public class OwnerAddOrEditViewModelFactory
{
    private readonly LookupService _lookupService;
    private readonly OwnerService _ownerService;

    public OwnerAddOrEditViewModelFactory(LookupService lookupService, OwnerService ownerService)
    {
        _lookupService = lookupService;
        _ownerService = ownerService;
    }

    public async Task<OwnerEditViewModel> CreateOwnerEditViewModelAsync(OwnerOutDto ownerOutDto, AccountOutDto account, ErrorHandler? errorHandler)
    {
        _ownerService.ErrorHandler = errorHandler;

        var owner = new OwnerEditViewModel(_ownerService);

        await UpdateOwnerCreateOrEditViewModel(owner);
        SetDefaultValues(owner, account);

        // Applied last so the owner's stored values replace the lookup-based and default
        // selections.
        owner.UpdateFrom(ownerOutDto);

        return owner;
    }

    public async Task<OwnerAddViewModel> CreateOwnerCreateViewModelAsync(AccountOutDto account, ErrorHandler errorHandler)
    {
        _ownerService.ErrorHandler = errorHandler;

        // The add model keeps SetDefaultValues as a callback bound to this account, so the model
        // can reapply the same account defaults itself.
        var owner = new OwnerAddViewModel(_ownerService)
        {
            SetDefaultValues = model => SetDefaultValues(model, account)
        };

        await UpdateOwnerCreateOrEditViewModel(owner);
        SetDefaultValues(owner, account);

        return owner;
    }

    private void SetDefaultValues(OwnerAddOrEditViewModel model, AccountOutDto accountOutDto)
    {
        model.AccountId = accountOutDto.Id;
        model.Account = accountOutDto;
        // For example, InternalId "A12" and ShortName "Smith" give "A12 Smith".
        model.AccountSummary = accountOutDto.InternalId + " " + accountOutDto.ShortName;
        model.GrainSaleReport = false;
        model.DepositDistributions = false;
        model.DateFormat = "MM/dd/yyyy";
    }

    private async Task UpdateOwnerCreateOrEditViewModel(OwnerAddOrEditViewModel owner)
    {
        var lookups = await _lookupService.GetLookupsAsync();
        owner.Types = lookups.OwnerTypes.ToList();
        owner.ManagementCapacities = lookups.ManagementCapacities;
        owner.BankAccountTypes = lookups.BankAccountTypes.ToList();
       
        // Selects the first owner type and management capacity; an empty list leaves the id at 0.
        owner.TypeId = owner.Types.FirstOrDefault()?.Id ?? 0;
        owner.ManagementCapacityId = owner.ManagementCapacities.FirstOrDefault()?.Id ?? 0;
    }
}
