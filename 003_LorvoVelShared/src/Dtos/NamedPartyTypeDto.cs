/*
 * A type a named party can have.
 */
namespace LorvoVel.Shared.Dtos;

public class NamedPartyTypeDto
{
    public int Id { get; set; }
    public string Name { get; set; }
}
