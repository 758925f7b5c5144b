/*
 * Update shape of a farm: the creation fields and its id.
 */
namespace LorvoVel.Shared.Dtos.FarmDtos;

public class FarmUpdateDto : FarmCreateDto
{
    public int Id { get; set; }
}
