namespace LorvoVel.Shared.Api;

public static class ApiResponseCode
{
    public const int Success = 1;
    /// <summary>
    /// The saved party failed the OFAC check; Data holds the OFAC account information.
    /// </summary>
    public const int OFACBlockedAccount = 2;
}
