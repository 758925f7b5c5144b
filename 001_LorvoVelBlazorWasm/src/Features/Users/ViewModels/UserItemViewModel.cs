/*
 * One row of the users grid: the user and the texts the grid shows for it.
 */
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.BlazorWasm.Features.Users.ViewModels;

public class UserItemViewModel
{
    public UserItemViewModel(UserOutDto dto) => Dto = dto;

    public UserOutDto Dto { get; }
    public string Initials => Dto.Initials;
    public string Phone => Dto.Phone;
    public string Status => Dto.IsEnabled ? "Enabled" : "Disabled";
}
