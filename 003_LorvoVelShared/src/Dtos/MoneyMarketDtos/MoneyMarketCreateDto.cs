/*
 * Create payload for money market, declaring nothing beyond its empty base.
 */
namespace LorvoVel.Shared.Dtos.MoneyMarketDtos;

public class MoneyMarketCreateDto : MoneyMarketBaseDto
{
}
