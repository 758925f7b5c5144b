/*
 * Reflection-based property access, plus null guards and null-propagating helpers. NotNull and
 * Required differ only in the exception they throw: ArgumentNullException or DomainException.
 */
namespace LorvoVel.Domain.Extensions;

public static class TypeExtensions
{
        /// <summary>
        /// Looks up a public property on the runtime type. An unknown name gives null, and a null
        /// source throws at GetType.
        /// </summary>
        public static object? GetPropertyValue(this object? source, string propertyName) => source.GetType().GetProperty(propertyName)?.GetValue(source);

        public static void SetNestedPropertyValue<TValue>(this object? source, string propertyPath, TValue value) =>
            SetNestedPropertyValue(source, propertyPath.Split('.'), value);

        /// <summary>
        /// For the path "A.B.C" it reads A, reads B from that value, then sets C. An unknown final
        /// name is ignored, while a null value partway along the path fails at the next GetType.
        /// </summary>
        public static void SetNestedPropertyValue<TValue>(this object? source, IEnumerable<string> propertyPath, TValue value)
        {
            var path = propertyPath.ToList();
            if (path.Count() == 1)
                source.GetType().GetProperty(path.First())?.SetValue(source, value);
            else
                source.GetPropertyValue(path.First()).SetNestedPropertyValue(path.Skip(1), value);
        }

        public static T NotNull<T>(this T? source, string? argumentName = null)
        {
            if (source is null)
            {
                throw new ArgumentNullException(argumentName);
            }

            return source;
        }

        public static T Required<T>(this T? source, string? argumentName = null)
        {
            if (source is null)
            {
                // For argumentName "Price" the message is "Price must have value".
                throw new Exceptions.DomainException(argumentName + " must have value");
            }
            
            return source;
        }

        public static TInput? Do<TInput>(this TInput? o, Action<TInput> action) where TInput : class
        {
            action.NotNull();
            // A null input skips the action and returns null. Also, just below, runs its action
            // with no null check.
            if (o == null) return null;            
            
            action.Invoke(o);
            return o;
        }

        public static TInput Also<TInput>(this TInput o, Action<TInput> action) where TInput : class
        {
            action(o);
            return o;
        }
        
        public static TResult? Return<TInput, TResult>(
            this TInput? o,
            Func<TInput, TResult> evaluator, TResult? failureValue = default) where TInput : class
        {
            evaluator.NotNull();
            // A null input gives failureValue, which is default(TResult) unless given.
            // RecomposeList relies on this to map null to null.
            return o == null ? failureValue : evaluator(o);
        }

        public static TResult? ReturnN<TInput, TResult>(
            this TInput? o,
            Func<TInput, TResult> evaluator, TResult? failureValue = default) where TInput : struct
        {
            evaluator.NotNull();
            return o.HasValue ? evaluator(o.Value) : failureValue;
        }

        public static TInput? If<TInput>(this TInput? o, Predicate<TInput> predicate) where TInput : class
        {
            predicate.NotNull();
            // Keeps o only when the predicate holds, so a failed test and a null input both give
            // null.
            return o == null ? null : (predicate(o) ? o : null);
        }

        /// <summary>
        /// With treatDefaultAsNull set, 0 becomes null and 5 stays 5. With it false, v always comes
        /// back unchanged.
        /// </summary>
        public static TInput? ToNullable<TInput>(this TInput v, bool treatDefaultAsNull = true)
            where TInput : struct, IEquatable<TInput>
            => v.Equals(default(TInput)) && treatDefaultAsNull ? null : v;

        /// <summary>
        /// Any value other than the type's default counts, so -3 is true and 0 is false.
        /// </summary>
        public static bool HasValue<TInput>(this TInput v)
            where TInput : struct, IEquatable<TInput>, IComparable<TInput>
            => !v.Equals(default(TInput));

        /// <summary>
        /// Compares against the type's default, so -3 is false and 0.01m is true.
        /// </summary>
        public static bool HasPositiveValue<TInput>(this TInput v)
            where TInput : struct, IComparable<TInput>
            => v.CompareTo(default(TInput)) > 0;

        /// <summary>
        /// A null nullable is false, and so is one that holds the default value.
        /// </summary>
        public static bool HasValue<TInput>(this TInput? v)
            where TInput : struct, IEquatable<TInput>, IComparable<TInput>
            => v.HasValue && v.Value.HasValue();

        public static bool HasPositiveValue<TInput>(this TInput? v)
            where TInput : struct, IComparable<TInput>
            => v.HasValue && v.Value.HasPositiveValue();

        /// <summary>
        /// 10 divided by 4 gives 2.5. 10 divided by 0 gives failureValue, which is 0 unless given.
        /// </summary>
        public static decimal SafeDivide(this decimal v, decimal divider, decimal failureValue = 0) =>
            divider.Equals(decimal.Zero) ? failureValue : v / divider;
    }
