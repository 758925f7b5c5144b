/*
 * The printed checks of a print run.
 */
namespace LorvoVel.Shared.Dtos.CheckDtos;

public class PrintChecksOutDto
{
}
