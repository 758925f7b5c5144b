/*
 * Inbound security payload with exactly the base members.
 */
namespace LorvoVel.Shared.Dtos.SecurityDtos;

public class SecurityInDto : SecurityBaseDto
{
}
