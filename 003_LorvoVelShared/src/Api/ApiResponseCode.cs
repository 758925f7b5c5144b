namespace LorvoVel.Shared.Api;

public static class ApiResponseCode
{
    public const int Success = 1;
}
