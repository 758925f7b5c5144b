/*
 * Create payload for a security with exactly the base members.
 */
namespace LorvoVel.Shared.Dtos.SecurityDtos;

public class SecurityCreateDto : SecurityBaseDto
{
}
