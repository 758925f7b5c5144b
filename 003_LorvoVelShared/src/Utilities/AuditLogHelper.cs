using LorvoVel.Shared.Extensions;

namespace LorvoVel.Shared.Utilities;

public static class AuditLogHelper
{
    /// <summary>
    /// Adds the primitive properties of an owned part to audit details under "Part.Property" names.
    /// </summary>
    public static void JoinOwnedTypeDetails(this IDictionary<string, object> details, string name, object owned)
    {
        if (owned == null) return;
        foreach (var (key, value) in owned.GetPrimitiveProperties())
            details[$"{name}.{key}"] = value;
    }
}
