/*
 * Settings the server gives the client app: how long a user may be idle before being signed out.
 */
namespace LorvoVel.Shared.Settings;

public class ClientAppOptionsDto
{
    public int IdleTimeoutMilliseconds { get; set; }
}
