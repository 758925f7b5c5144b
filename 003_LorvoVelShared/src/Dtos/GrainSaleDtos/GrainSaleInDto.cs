/*
 * Adds nothing to the shared grain-sale fields; it is a distinct input type.
 */
namespace LorvoVel.Shared.Dtos.GrainSaleDtos;

public class GrainSaleInDto : GrainSaleBaseDto
{
}
