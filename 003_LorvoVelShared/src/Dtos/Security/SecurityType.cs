/*
 * Security type ids the screens filter security lookups by. Equity is the co-op stock type (id 5 of the
 * security types, whose holdings post to the co-op equity GL account).
 */
namespace LorvoVel.Shared.Dtos.Security;

public enum SecurityType
{
    Equity = 5
}
