/*
 * Contracts the entity base classes fulfil: identity, soft deletion, audit stamps, concurrency,
 * queued domain events, the loaded identifiers and tenant scoping, plus the navigation contracts
 * of entities tied to an account, a farm, a state or a department.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Events;

namespace LorvoVel.Domain.Entities.Base;

public interface IEntityBase { }

public interface IEntity { }

public interface IEntity<TKey>
{
    TKey Id { get; }
}

public interface ISoftDeleteEntity
{
    bool IsDeleted { get; }
    void SetDeleted(bool isDeleted = true);
}

public interface IConcurrencyEntity
{
    byte[] RowVersion { get; set; }
}

public interface IAuditEntity
{
    int CreatedByUser { get; }
    DateTimeOffset CreatedDate { get; }
    int LastModifiedByUser { get; }
    DateTimeOffset LastModifiedDate { get; }
    void OnAdded(DateTimeOffset createdDate, int createdByUser);
    void OnUpdated(DateTimeOffset lastModifiedDate, int lastModifiedByUser);
}

/// <summary>
/// Events queued on the entity, to be published once its changes are saved.
/// </summary>
public interface IDomainEntity
{
    IList<IDomainEvent> DomainEvents { get; }
}

/// <summary>
/// Marks entities whose saving must not publish domain events, such as the audit log itself.
/// </summary>
public interface ISuppressDomainEventsBehavior { }

public interface IInternalEntity
{
    string? InternalId { get; set; }
}

public interface IHasInternalId
{
    string? InternalId { get; }
}

public interface IPublicEntity
{
    string PublicId { get; set; }
}

public interface IOrgControlEntity
{
    string? OrgControlCode { get; }
    void SetOrgControlCode(string? orgControlCode);
}

public interface IEtlEntity
{
    string? EtlEntityId { get; }
    void SetEtlEntityId(string? etlEntityId);
}

public interface ITenantEntity
{
    int TenantId { get; }
    void SetTenantId(int tenantId);
}

public interface INullableTenantEntity
{
    int? TenantId { get; }
    bool IsPublicAccess { get; }
    void SetTenantId(int? tenantId);
}

public interface IDepartmentEntity
{
    int? DepartmentId { get; }
}

public interface IHasAccountEntity
{
    Account Account { get; }
}

public interface IHasFarmEntity
{
    Farm Farm { get; }
}

public interface IHasStateEntity
{
    State State { get; }
}
