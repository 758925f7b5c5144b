/*
 * A check to print or printed.
 */
namespace LorvoVel.Shared.Dtos.CheckDtos;

public class CheckOutDto
{
    public int Id { get; set; }
}
