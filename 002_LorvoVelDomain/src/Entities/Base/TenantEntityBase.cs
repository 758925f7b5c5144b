/*
 * Required tenant id over plain EntityBase, changed only through SetTenantId.
 */
namespace LorvoVel.Domain.Entities.Base;

public abstract class TenantEntityBase : EntityBase, ITenantEntity
{
    public int TenantId { get; private set; }

    public void SetTenantId(int tenantId) => TenantId = tenantId;
}
