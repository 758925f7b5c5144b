/*
 * Creation variant of an asset.
 */
namespace LorvoVel.Shared.Dtos.AssetDtos;

public class AssetCreateDto : AssetBaseDto
{
}
