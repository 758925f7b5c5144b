/*
 * Lookup row that can be switched off: disabled rows stay readable but are not offered for new
 * choices.
 */
namespace LorvoVel.Shared.Dtos;

public interface ILookupWithEnableDto
{
    bool Enabled { get; }
}

public record LookupWithEnableDto(int Id, string Name, string Code, bool Enabled) : LookupDto(Id, Name, Code), ILookupWithEnableDto;
