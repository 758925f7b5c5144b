/*
 * Update variant of a check.
 */
namespace LorvoVel.Shared.Dtos.CheckDtos;

public class CheckUpdateDto
{
    public int Id { get; set; }
}
