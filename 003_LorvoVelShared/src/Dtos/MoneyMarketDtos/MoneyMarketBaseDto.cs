/*
 * Empty base type shared by the money market create, in and out payloads.
 */
namespace LorvoVel.Shared.Dtos.MoneyMarketDtos;

public class MoneyMarketBaseDto
{
}
