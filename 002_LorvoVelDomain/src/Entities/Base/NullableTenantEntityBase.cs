/*
 * Holds the same optional tenant id and public-access flag as the domain variant, but over
 * EntityBase, so it has no audit stamps, soft delete or domain events.
 */
namespace LorvoVel.Domain.Entities.Base;

public abstract class NullableTenantEntityBase : EntityBase, INullableTenantEntity
{
    public int? TenantId { get; private set; }

    public void SetTenantId(int? tenantId) => TenantId = tenantId;

    public bool IsPublicAccess { get; private set; }

    public void SetPublicAccess(bool isPublicAccess = true) => IsPublicAccess = isPublicAccess;
}
