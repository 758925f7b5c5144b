/*
 * A view model with a chosen department, an officer list and a chosen officer, filled by
 * OfficerListHelper.
 */
using System.Collections.ObjectModel;
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public interface IHaveOfficers
{
    int? DepartmentId { get; }

    ObservableCollection<UserOutDto> Officers { get; }

    int? OfficerId { get; set; }
}
