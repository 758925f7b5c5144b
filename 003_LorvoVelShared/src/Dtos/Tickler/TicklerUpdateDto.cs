/*
 * Update payload that reuses the tickler create shape and adds the record's Id.
 */
namespace LorvoVel.Shared.Dtos.Tickler;

public class TicklerUpdateDto : TicklerCreateDto
{
    public int Id { get; set; }
}
