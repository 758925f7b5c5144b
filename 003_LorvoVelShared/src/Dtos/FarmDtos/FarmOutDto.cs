/*
 * Output shape of a farm: its fields with its internal number and the looked-up records.
 */
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Shared.Dtos.FarmDtos;

public class FarmOutDto
{
    public int Id { get; set; }
    public string InternalId { get; set; }
    public string FarmName { get; set; }
    public string ShortName { get; set; }
    public int AccountId { get; set; }
    public AccountOutDto Account { get; set; }
    public PartyOutDto PrimaryOperator { get; set; }
}
