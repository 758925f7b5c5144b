/*
 * Declares a money market entity that adds nothing to DomainEtlEntityBase.
 */
namespace LorvoVel.Domain.Entities.MoneyMarkets
{
    public class MoneyMarket : DomainEtlEntityBase
    {
        
    }
}
