/*
 * Update variant of an asset, with its id.
 */
namespace LorvoVel.Shared.Dtos.AssetDtos;

public class AssetInDto : AssetBaseDto
{
    public int Id { get; set; }
}
