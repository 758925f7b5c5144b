using System.Collections.Generic;

namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class OFACAccountInfoOverrideRequest(Dictionary<int, string> overrides)
{
    /// <summary>
    /// Named Party Id to Override Message Map
    /// </summary>
    public Dictionary<int, string> Overrides { get; set; } = overrides;
}
