/*
 * Carries one batch of audit changes as three lists: added, deleted and updated auditable
 * entities, with each update holding its property changes.
 */
using System.Collections.Generic;
using System.Linq;
using LorvoVel.Domain.Entities;

namespace LorvoVel.Domain.Events
{
    public class AuditLogEvent : IDomainEvent
    {
        public IList<IAuditableEntity> AddedEntities { get; init; }
        public IList<IAuditableEntity> DeletedEntities { get; init; }
        public IList<UpdatedEntity> UpdatedEntities { get; init; }

        public bool HasChanges => AddedEntities.Any() || DeletedEntities.Any() || UpdatedEntities.Any();
    }

    public class UpdatedEntity
    {
        public IAuditableEntity Entity { get; init; }
        public IList<UpdatedEntityPropertyChange> PropertyChanges { get; init; }

        /// <summary>
        /// An update counts as a soft delete when a change to IsDeleted has a new value equal to
        /// boxed true, even if other properties changed as well.
        /// </summary>
        public bool IsSoftDeleted => PropertyChanges.Any(p => p.PropertyName == "IsDeleted" && Equals(p.NewValue, true));
    }
}
