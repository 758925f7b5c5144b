/*
 * Base for domain entities that adds a soft-delete flag, audit stamps, a concurrency RowVersion
 * and a per-instance list of domain events on top of EntityBase. OnAdded stamps creation and
 * modification together. OnUpdated changes only the modification pair. The Set methods overwrite
 * one stamp each.
 */
using LorvoVel.Domain.Events;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Base;

public abstract class DomainEntityBase : EntityBase, ISoftDeleteEntity, IConcurrencyEntity, IAuditEntity, IDomainEntity
{
    [JsonIgnore]
    public bool IsDeleted { get; private set; }

    /// <summary>
    /// Defaults to true; pass false to undo a soft delete.
    /// </summary>
    public void SetDeleted(bool isDeleted = true) => IsDeleted = isDeleted;

    public int CreatedByUser { get; protected set; }
    public DateTimeOffset CreatedDate { get; protected set; }

    public int LastModifiedByUser { get; protected set; }
    public DateTimeOffset LastModifiedDate { get; protected set; }

    [JsonIgnore]
    public byte[] RowVersion { get; set; } = Array.Empty<byte>();

    public void OnAdded(DateTimeOffset createdDate, int createdByUser)
    {
        CreatedDate = createdDate;
        CreatedByUser = createdByUser;
        // A new entity starts with its last-modified stamp equal to its creation stamp.
        LastModifiedDate = createdDate;
        LastModifiedByUser = createdByUser;
    }

    public void OnUpdated(DateTimeOffset lastModifiedDate, int lastModifiedByUser)
    {
        LastModifiedDate = lastModifiedDate;
        LastModifiedByUser = lastModifiedByUser;
    }


    [JsonIgnore] public IList<IDomainEvent> DomainEvents { get; private set; } = new List<IDomainEvent>();

    /// <summary>
    /// MemberwiseClone is shallow, so reference members such as RowVersion and navigations are
    /// shared with the source. Only DomainEvents is replaced, so events queued on the source are
    /// not carried into the copy. With suppressId the copy's Id is 0.
    /// </summary>
    public DomainEntityBase Clone(bool suppressId)
    {
        var clone = (DomainEntityBase)MemberwiseClone();

        if (suppressId)
        {
            clone.Id = 0;
        }

        clone.DomainEvents = new List<IDomainEvent>();

        return clone;
    }

    public void SetCreatedDate(DateTimeOffset createdDate)
        => CreatedDate = createdDate;

    public void SetLastModifiedDate(DateTimeOffset lastModifiedDate)
        => LastModifiedDate = lastModifiedDate;

    public void SetCreatedByUser(int userId)
        => CreatedByUser = userId;

    public void SetLastModifiedByUser(int userId)
        => LastModifiedByUser = userId;
}
