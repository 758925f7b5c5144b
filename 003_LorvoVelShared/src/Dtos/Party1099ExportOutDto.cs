/*
 * A named party's 1099 figures for the export.
 */
namespace LorvoVel.Shared.Dtos;

public class Party1099ExportOutDto
{
}
