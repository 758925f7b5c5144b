/*
 * Creation variant of a farm operator.
 */
namespace LorvoVel.Shared.Dtos.FarmOperator;

public class FarmOperatorCreateDto
{
}
