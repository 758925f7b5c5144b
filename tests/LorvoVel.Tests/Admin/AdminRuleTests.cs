/*
 * Checks admin-area rules without going through the pages: validators for new user groups,
 * holidays and users, and the permission grid's rule on which group permissions may be edited.
 * Most checks build a form model, run a validator on it and compare the exact list of messages.
 * The group-name validator is resolved from the app's services because its uniqueness check asks
 * the backend, and one holiday check renders the form to see its date picker fill in weekends.
 */
using Bunit;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Holidays.Components;
using LorvoVel.BlazorWasm.Features.Holidays.Validation;
using LorvoVel.BlazorWasm.Features.Permissions.ViewModels;
using LorvoVel.BlazorWasm.Features.Users.ViewModels;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos.UserGroup;
using LorvoVel.Tests.App;
using Microsoft.Extensions.DependencyInjection;

namespace LorvoVel.Tests.Admin;

public class AdminRuleTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public AdminRuleTests(BackendHost backend) => _backend = backend;

    /// <summary>
    /// Blocks on ValidateAsync so async rules such as the backend uniqueness check run too; returns
    /// the messages in order, empty when the model passes.
    /// </summary>
    private static string[] Errors<T>(IValidator<T> validator, T model) =>
        validator.ValidateAsync(model).Result.Errors.Select(e => e.ErrorMessage).ToArray();

    [Fact]
    public void New_user_group_needs_a_name_not_yet_taken()
    {
        using var ctx = new AppTestContext(_backend);
        var validator = ctx.Services.GetRequiredService<IValidator<NewUserGroup>>();
        Assert.Equal(new[] { "Group Name is required" }, Errors(validator, new NewUserGroup { GroupName = "" }));
        // "IT Admin" already exists in the backend, so the name is taken.
        Assert.Equal(new[] { "Group Name must be unique" }, Errors(validator, new NewUserGroup { GroupName = "IT Admin" }));
        Assert.Empty(Errors(validator, new NewUserGroup { GroupName = "Tellers" }));
    }

    [Fact]
    public void Holiday_is_a_weekday_not_yet_added_with_a_security_for_money_market()
    {
        var validator = new HolidayViewModelValidator();
        var wednesday = new DateTime(2030, 1, 16);
        // The chosen date is in the form's own list of dates already added.
        var form = new AddHolidayForm { Date = wednesday, DisabledHolidaysDates = new[] { wednesday } };
        Assert.Equal(new[] { "The date is already added." }, Errors(validator, form));
        // Three days after a Wednesday is a Saturday.
        form.Date = wednesday.AddDays(3);
        Assert.Equal(new[] { "Holiday can not be a weekend date." }, Errors(validator, form));
        // Thursday is a weekday and not yet added, so with type 2 the only error left is the
        // missing security.
        form.Date = wednesday.AddDays(1);
        form.TypeId = 2;
        Assert.Equal(new[] { "Security is required." }, Errors(validator, form));

        // Once the processing date is known, the form's date picker keeps weekends out.
        using var ctx = new AppTestContext(_backend);
        // Rendered with no added dates, so any Saturday in DisabledDates has been added by the
        // form itself.
        var added = Screen.Render<AddHolidayForm>(ctx, p => p.Add(x => x.DisabledHolidaysDates, Array.Empty<DateTime>())).Page.FindComponent<AddHolidayForm>();
        added.WaitForAssertion(() => Assert.Contains(added.Instance.DisabledDates, d => d.DayOfWeek == DayOfWeek.Saturday));
    }

    [Fact]
    public void Customer_portal_user_needs_a_party_and_permissions_of_customers_stay_fixed()
    {
        var groups = new[] { new UserGroupDto { Id = 1, Name = "IT Admin" }, new UserGroupDto { Id = 2, Name = "Customer" } };
        var user = new UserUpdateDto { FirstName = "Ann", LastName = "Lee", Email = "ann@x.org", DepartmentId = 1, UserGroupId = 2 };
        // Group 2 is the "Customer" group in the list passed in, and no party is set.
        var form = new UserCreateOrEditViewModel(user, new List<LorvoVel.Shared.Dtos.BankDto>(), groups, null!, null!);
        var validator = new UserCreateOrEditViewModelValidator();
        Assert.Equal(new[] { "Party is required." }, Errors(validator, form));
        // Switching to the other group drops the party requirement, leaving no errors.
        form.UserGroupId = 1;
        Assert.Empty(Errors(validator, form));

        var permissions = new PermissionsViewModel(null!, null!);
        // The Customer group's permissions can't be edited, even one that IT Admin may edit.
        Assert.False(permissions.CanEditPermission(groups[1], 101));
        Assert.False(permissions.CanEditPermission(groups[0], 1503));
        Assert.True(permissions.CanEditPermission(groups[0], 101));
    }
}
