/*
 * Inbound money market payload, declaring nothing beyond its empty base.
 */
namespace LorvoVel.Shared.Dtos.MoneyMarketDtos;

public class MoneyMarketInDto : MoneyMarketBaseDto
{
}
