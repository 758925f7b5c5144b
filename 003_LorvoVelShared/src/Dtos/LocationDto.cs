/*
 * A grain delivery location.
 */
namespace LorvoVel.Shared.Dtos;

public class LocationDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int NamedPartyId { get; set; }
}
