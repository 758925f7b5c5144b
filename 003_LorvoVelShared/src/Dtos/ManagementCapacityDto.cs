/*
 * Owner management capacity lookup.
 */
namespace LorvoVel.Shared.Dtos;

public record ManagementCapacityDto(int Id, string Name, string Code, bool Enabled) : LookupWithEnableDto(Id, Name, Code, Enabled)
{
    /// <summary>
    /// Set through an initializer, not the positional constructor; record equality still compares
    /// it.
    /// </summary>
    public bool ExcludeFromDiscIrs { get; init; }
}
