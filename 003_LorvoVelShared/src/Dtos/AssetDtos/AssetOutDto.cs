/*
 * Output variant of an asset.
 */
namespace LorvoVel.Shared.Dtos.AssetDtos;

public class AssetOutDto : AssetBaseDto
{
    public int Id { get; set; }
}
