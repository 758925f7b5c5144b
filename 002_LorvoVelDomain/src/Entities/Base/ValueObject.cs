/*
 * Base for objects without identity of their own, such as join rows: two of the same type are
 * equal when their atomic values are equal in order, and the hash code follows those values.
 */
namespace LorvoVel.Domain.Entities.Base;

public abstract class ValueObject : IEquatable<ValueObject>
{
    protected abstract IEnumerable<object> GetAtomicValues();

    public bool Equals(ValueObject? other)
        => other is not null && other.GetType() == GetType() && GetAtomicValues().SequenceEqual(other.GetAtomicValues());

    public override bool Equals(object? obj) => Equals(obj as ValueObject);

    public override int GetHashCode()
        => GetAtomicValues().Aggregate(new HashCode(), (hash, value) => { hash.Add(value); return hash; }).ToHashCode();

    public static bool operator ==(ValueObject? left, ValueObject? right) => Equals(left, right);

    public static bool operator !=(ValueObject? left, ValueObject? right) => !Equals(left, right);
}
