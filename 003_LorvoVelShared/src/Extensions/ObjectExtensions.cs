using System.Reflection;

namespace LorvoVel.Shared.Extensions;

public static class ObjectExtensions
{
    /// <summary>
    /// The readable public properties of primitive-like types (numbers, strings, dates, enums,
    /// and their nullable forms) by name, as audit details.
    /// </summary>
    public static IDictionary<string, object> GetPrimitiveProperties(this object entity)
    {
        return entity.GetType()
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsPrimitive(p.PropertyType))
            .ToDictionary(p => p.Name, p => p.GetValue(entity));
    }

    /// <summary>
    /// The value itself, or an InvalidOperationException where it has none.
    /// </summary>
    public static T? Required<T>(this T? value) where T : struct =>
        value ?? throw new InvalidOperationException($"A required {typeof(T).Name} value is missing.");

    private static bool IsPrimitive(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
               || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(DateOnly)
               || type == typeof(TimeOnly) || type == typeof(Guid);
    }
}
