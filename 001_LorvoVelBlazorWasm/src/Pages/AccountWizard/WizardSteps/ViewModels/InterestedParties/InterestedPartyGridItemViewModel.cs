/*
 * Turns one interested-party DTO into a grid row, working out display values up front: the party
 * name, the address, the yes/no text for M1099 and the masked phone.
 */
using System;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;

public class InterestedPartyGridItemViewModel
{
    public InterestedPartyOutDto Dto { get; }

    public PartyDtoBase NamedParty { get; }

    public PartyName NamedPartyName { get; }

    public LookupWithEnableDto Type { get; }

    public string? MobilePhone { get; }

    public string M1099 { get; }

    public LookupDto Status { get; }

    public Address Address { get; }

    public InterestedPartyGridItemViewModel(InterestedPartyOutDto dto)
    {
        // A null DTO throws at once, before any of the fields below read from it.
        Dto = dto ?? throw new ArgumentNullException(nameof(dto));

        Type = dto.Type;
        NamedParty = Dto.NamedParty;
        Address = new Address(Dto.NamedParty.Address);
        M1099 = NamedParty.M1099.ToYesNo();
        NamedPartyName = new PartyName(NamedParty.FirstName, NamedParty.LastName, NamedParty.OrgName);
        // Dashes are removed and whitespace is trimmed before masking; a missing phone stays null.
        MobilePhone = NamedParty.MobilePhone?.Replace("-", "").Trim().ToMaskedPhone();
        Status = dto.NamedParty.Status;
    }
}
