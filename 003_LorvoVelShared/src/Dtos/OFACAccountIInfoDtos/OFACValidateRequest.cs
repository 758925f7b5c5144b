/*
 * Wraps a list, fixed at construction, of items that each give a named party, optional owner or
 * operator ids, and a check flag.
 */
using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class ValidationItem
{
    public int NamedPartyId { get; set; }
    public int? OwnerId { get; set; }
    public int? FarmOperatorId { get; set; }
    public bool IsForCheck { get; set; }
}

public class OFACValidateRequest(List<ValidationItem> items)
{
    public List<ValidationItem> Items { get; } = items;
}
