using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace LorvoVel.Shared.Utilities;

/// <summary>
/// The [Display(Name = ...)] names of an enum's members (the member name where there is none), and back.
/// </summary>
public static class EnumHelpers<T> where T : struct, Enum
{
    public static string GetDisplayName(T value) =>
        typeof(T).GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();

    public static IEnumerable<string> GetDisplayNames() => Enum.GetValues<T>().Select(GetDisplayName);

    public static T ParseByDisplayName(string displayName) =>
        Enum.GetValues<T>().First(v => GetDisplayName(v) == displayName);
}
