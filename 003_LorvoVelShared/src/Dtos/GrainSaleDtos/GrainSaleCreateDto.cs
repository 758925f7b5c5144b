/*
 * Adds nothing to the shared grain-sale fields; it is a distinct creation type.
 */
namespace LorvoVel.Shared.Dtos.GrainSaleDtos;

public class GrainSaleCreateDto : GrainSaleBaseDto
{
}
