/*
 * Gives data-model records a shared identity: records of inheritance-related types are equal when
 * their identifiers match, and unsaved ones equal only themselves. Hashing follows the identifier,
 * copies keep or reset it, and a small value tags a record's pending change.
 */
using System;

namespace LorvoVel.Domain.Entities.Base
{
    public record struct SavingEntityState(int Id)
    {
        public static readonly SavingEntityState Added = new SavingEntityState(1);
        public static readonly SavingEntityState Updated = new SavingEntityState(2);
        public static readonly SavingEntityState Deleted = new SavingEntityState(3);
    }

    public abstract class EntityBase : IEntity, IEntity<int>, IEntityBase, IEquatable<EntityBase>
    {
        public int Id { get; set; }

        /// <summary>
        /// Zero marks an unsaved record, and CloneWithoutId resets copies to it.
        /// </summary>
        public bool IsNew => Id == 0;

        public override bool Equals(object obj) => Equals(obj as EntityBase);

        public virtual bool Equals(EntityBase? obj)
        {

            if (obj is null)
            {
                return false;
            }

            var type = GetType();
            var objectType = obj.GetType();

            // Either type being assignable from the other is enough, so base- and derived-typed
            // records with one Id are equal.
            if (type != objectType &&
                !type.IsAssignableFrom(objectType) &&
                !objectType.IsAssignableFrom(type))
            {
                return false;
            }

            // Without this, all unsaved records would share Id 0 and compare equal.
            if (Id == 0 && obj.Id == 0)
                return ReferenceEquals(this, obj);

            return Id == obj.Id;
        }

        public override int GetHashCode() => Id.GetHashCode();

        /// <summary>
        /// object.Equals treats two nulls as equal and one null as unequal before calling the
        /// virtual Equals.
        /// </summary>
        public static bool operator ==(EntityBase x, EntityBase y) => Equals(x, y);

        public static bool operator !=(EntityBase x, EntityBase y) => !(x == y);

        /// <summary>
        /// Creates a shallow copy of the original object.
        /// </summary>
        public virtual T Clone<T>()
        {
            return (T)MemberwiseClone();
        }

        /// <summary>
        /// Creates a shallow copy of the original object with Id equals to 0.
        /// </summary>
        public virtual T CloneWithoutId<T>()
        {
            // Casting to EntityBase allows resetting Id; a T unlike the runtime type throws
            // InvalidCastException.
            var clone = (EntityBase)MemberwiseClone();
            clone.Id = 0;
            return (T)(object)clone;
        }
    }
}
