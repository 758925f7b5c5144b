/*
 * Checks a new user group's name: it must be non-empty, and then it must not match any existing
 * group name fetched from the user group service.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Permissions.ViewModels;
using LorvoVel.BlazorWasm.Services;

namespace LorvoVel.BlazorWasm.Validation;

public class NewUserGroupValidator : AbstractValidator<NewUserGroup>
{
    public NewUserGroupValidator(UserGroupService userGroupService)
    {
        // The Stop cascade skips the service call when the name is empty, and both failures are
        // reported under GroupName.
        RuleFor(x => x)
            .Cascade(CascadeMode.Stop)
            .Must(x => !string.IsNullOrEmpty(x.GroupName))
                .WithName(nameof(NewUserGroup.GroupName))
                .WithMessage("Group Name is required")
            .MustAsync(async (model, cancellation) =>
            {
                var groups = (await userGroupService.GetUserGroups())
                    .Select(dto => dto)
                    .ToList();

                // The match is exact and case-sensitive.
                return !groups.Exists(group => group.Name == model.GroupName);
            })
                .WithName(nameof(NewUserGroup.GroupName))
                .WithMessage("Group Name must be unique");
    }
}
