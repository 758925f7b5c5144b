/*
 * Names of the authorization policies; each requires the claim of the same name that
 * CustomAccountClaimsPrincipalFactory adds for the signed-in user.
 */
namespace LorvoVel.BlazorWasm.Authorization;

public static class Policies
{
    public const string CydeNexUser = "CydeNexUser";
    public const string CustomerPortalUser = "CustomerPortalUser";
    public const string SuperAdminUser = "SuperAdminUser";
}
