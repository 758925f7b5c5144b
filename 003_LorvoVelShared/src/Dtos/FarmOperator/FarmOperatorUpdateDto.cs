/*
 * A farm operator as it is saved: the created fields with its id.
 */
namespace LorvoVel.Shared.Dtos.FarmOperator;

public class FarmOperatorUpdateDto : FarmOperatorCreateDto
{
    public int Id { get; set; }
}
