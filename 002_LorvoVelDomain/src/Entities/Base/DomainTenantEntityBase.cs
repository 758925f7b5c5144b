/*
 * Domain entity with a required tenant id, changed only through SetTenantId.
 */
namespace LorvoVel.Domain.Entities.Base;

public abstract class DomainTenantEntityBase : DomainEntityBase, ITenantEntity
{
    public int TenantId { get; private set; }
    public void SetTenantId(int tenantId) => TenantId = tenantId;
}
