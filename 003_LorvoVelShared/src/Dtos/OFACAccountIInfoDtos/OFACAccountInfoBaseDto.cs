/*
 * Holds a screening result for one named party, optionally tied to an account, owner or farm
 * operator. It has an error flag and message, an override flag and message, details, and a check
 * flag.
 */
namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class OFACAccountInfoBaseDto
{
    public int? AccountId { get; set; }
    public int NamedPartyId { get; set; }
    public int? OwnerId { get; set; }
    public int? FarmOperatorId { get; set; }
    public bool IsError { get; set; }
    public string ErrorMessage { get; set; }
    public bool IsOverridden { get; set; }
    public string OverrideMessage { get; set; }
    public string Details { get; set; }
    public bool IsForCheck { get; set; }
}
