/*
 * Saves a new interested party from the form. SaveAsync fills a create DTO from the inherited form
 * state, attaches the chosen owner ids and sends the DTO through the interested-party service.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;

public class InterestedPartyAddViewModel : InterestedPartyAddOrEditViewModel
{
    private readonly IMapper _mapper;

    public override string Title => "Add Interested Party";

    public override FormType FormType => FormType.Add;

    public InterestedPartyAddViewModel(InterestedPartyService interestedPartyService, NamedPartyService namedPartyService, OwnerService ownerService, AccountOutDto account)
        : base(interestedPartyService, namedPartyService, ownerService, account)
    {
    }

    public override async Task<bool> SaveAsync()
    {
        var data = new InterestedPartyCreateDto();
        UpdateTo<PartyCreateDto, AccountCreateDto>(data);
        // The cast needs SelectedOwners to be an ICollection<int> at run time. Any other type
        // throws InvalidCastException before anything is sent.
        data.OwnerIds = (ICollection<int>)SelectedOwners;
        var savedCustomer = await InterestedPartyService.CreateAsync(data);

        // A null result from CreateAsync counts as a failed save, and any returned object counts
        // as success.
        return (savedCustomer is not null);
    }
}
