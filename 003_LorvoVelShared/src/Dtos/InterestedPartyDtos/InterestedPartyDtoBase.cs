/*
 * Generic base for interested-party records that tie a named party to an account, with a type and
 * optional notes.
 */
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Shared.Dtos.InterestedPartyDtos;

/// <summary>
/// TP and TA let each variant choose its own party and account shapes while sharing the ids below.
/// </summary>
public abstract class InterestedPartyDtoBase<TP, TA> where TP : PartyDtoBase where TA : AccountBaseDto
{
    public int Id { get; set; }

    public int TypeId { get; set; }

    public LookupWithEnableDto Type { get; set; }

    public int AccountId { get; set; }

    public int NamedPartyId { get; set; }

    public string? Notes { get; set; }

    public TA Account { get; set; }

    public TP NamedParty { get; set; }
}
