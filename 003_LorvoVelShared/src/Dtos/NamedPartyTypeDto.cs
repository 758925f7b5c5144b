/*
 * A type a named party can have; it shows as its name.
 */
namespace LorvoVel.Shared.Dtos;

public class NamedPartyTypeDto
{
    public int Id { get; set; }
    public string Name { get; set; }

    public override string ToString() => Name;
}
