/*
 * Holds the group name typed into the add-user-group form.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvoVel.BlazorWasm.Features.Permissions.ViewModels
{
    public class NewUserGroup
    {
        public string GroupName { get; set; } = null!;
    }
}
