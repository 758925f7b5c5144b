using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Utilities;

public static class NavigationManagerExtensions
{
    /// <summary>
    /// Build url with / and lowercase route of the current blazor page
    /// </summary>
    /// <param name="navigationManager"></param>
    /// <returns>URL in the format of /currentroute</returns>
    public static string GetRelativeRouteUrl(this NavigationManager navigationManager)
    {
        return "/" + navigationManager.ToBaseRelativePath(navigationManager.Uri).ToLower();
    }
}
