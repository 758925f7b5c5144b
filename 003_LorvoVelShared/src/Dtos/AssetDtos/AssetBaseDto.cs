/*
 * Fields of an asset: the security it holds.
 */
namespace LorvoVel.Shared.Dtos.AssetDtos;

public abstract class AssetBaseDto
{
    public int SecurityId { get; set; }
}
