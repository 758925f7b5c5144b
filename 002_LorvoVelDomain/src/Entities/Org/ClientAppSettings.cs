/*
 * Holds client settings; the idle timeout defaults to 30 minutes, which is 1,800,000 ms.
 */
namespace LorvoVel.Domain.Entities.Org;

public class ClientAppSettings
{
  public int IdleTimeoutMilliseconds { get; set; } = (int) TimeSpan.FromMinutes(30).TotalMilliseconds;
}
