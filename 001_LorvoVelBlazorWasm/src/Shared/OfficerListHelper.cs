/*
 * Replaces a model's officer list with managers fetched for the chosen department, or for none,
 * and preselects the current user where that fits.
 */
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.User;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Shared;

public static class OfficerListHelper
{
    public static async Task UpdateOfficersList<T>(this T model, UserOutDto currentUser, int? departmentId, UsersService usersService)
        where T : IHaveOfficers
    {
        var officers = !departmentId.HasValue
            ? await usersService.GetUsersAsync("Manager", false)
            : await usersService.GetUsersAsync(departmentId.Value, "Manager", false);

        // A reply for a department no longer chosen is dropped; the reload for the chosen one fills the list.
        if (departmentId != model.DepartmentId)
            return;

        // Clearing first replaces the list instead of appending, so repeated reloads add no
        // duplicates.
        model.Officers.Clear();
        model.Officers.AddRange(officers);
        
        // Preselects only for a manager in their own department or when no department is chosen;
        // otherwise OfficerId keeps its earlier value.
        if (currentUser.UserGroup.Name.Equals("Manager") && (departmentId == currentUser.DepartmentId || !departmentId.HasValue))
            model.OfficerId = currentUser.Id;
    }
}
