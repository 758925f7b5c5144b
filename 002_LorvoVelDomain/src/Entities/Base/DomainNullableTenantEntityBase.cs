/*
 * Domain entity with an optional tenant id and a public-access flag. Both change only through
 * their Set methods, and IsPublicAccess starts as false.
 */
namespace LorvoVel.Domain.Entities.Base;

public abstract class DomainNullableTenantEntityBase : DomainEntityBase, INullableTenantEntity
{
    public int? TenantId { get; private set; }

    public void SetTenantId(int? tenantId) => TenantId = tenantId;

    public bool IsPublicAccess { get; private set; }

    public void SetPublicAccess(bool isPublicAccess = true) => IsPublicAccess = isPublicAccess;
}
