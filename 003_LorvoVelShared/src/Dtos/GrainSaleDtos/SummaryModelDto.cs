/*
 * Holds the summary items passed to the constructor; with no setter, the collection reference
 * cannot be replaced afterwards.
 */
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.GrainSaleDtos;

public class SummaryModelDto
{
    public SummaryModelDto(ICollection<SummaryItemDto> items)
    {
        Items = items;
    }

    public ICollection<SummaryItemDto> Items { get; }
}
