/*
 * Tests the shared DTO validators by calling them directly. Most tests first show that a
 * known-good DTO passes, then change fields and check the error message or property name that
 * comes back. Each test makes its own validator and DTO, so the tests share no state. Messages are
 * compared as exact text, so rewording a validator message breaks these assertions.
 */
using LorvoVel.Shared.Dtos.Department;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.Tickler;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Utilities;
using LorvoVel.Shared.Validation;

namespace LorvoVel.Tests.Shared;

public class ValidatorTests
{
    /// <summary>
    /// This farm passes every rule. The tests copy it and change one field, so any failure points
    /// at that field, for example TillableAcres 80 against TotalAcres 100.
    /// </summary>
    private static FarmCreateDto ValidFarm() => new()
    {
        FarmName = "North", ShortName = "N1", StateId = 1, County = "Story", TotalAcres = 100, TillableAcres = 80,
        TotalValue = 1000, TotalValueDate = DateTime.Today, FarmManagerId = 1, FarmClassId = 1,
        DateOpened = DateTime.Today, StatusId = 1, OpenReasonId = 1
    };

    [Fact]
    public void Farm_requires_its_fields_and_tillable_acres_within_total()
    {
        var validator = new FarmCreateDtoValidator();
        Assert.True(validator.Validate(ValidFarm()).IsValid);

        // A DTO left at its defaults fails on the name, and the unset OpenReasonId is reported
        // under its own property name.
        var empty = validator.Validate(new FarmCreateDto());
        Assert.Contains(empty.Errors, e => e.ErrorMessage == "Farm Name is required.");
        Assert.Contains(empty.Errors, e => e.PropertyName == nameof(FarmCreateDto.OpenReasonId));

        var farm = ValidFarm();
        // At 120, tillable acres exceed the 100 total acres and break the cross-field rule. The
        // expected message uses a typographic apostrophe, so a plain one would not match.
        farm.TillableAcres = 120;
        Assert.Contains(validator.Validate(farm).Errors, e => e.ErrorMessage == "Tillable acres can’t be bigger than Total acres");
    }

    [Fact]
    public void Department_zip_code_is_checked_for_the_United_States_only()
    {
        var validator = new DepartmentCreateDtoValidator();
        // With CountryId 1 the four-digit zip fails, but the same zip passes with CountryId 2. A
        // nine-digit zip with no hyphen passes under CountryId 1.
        Assert.False(validator.Validate(new DepartmentCreateDto { Name = "Ames", ZipCode = "1234", CountryId = 1 }).IsValid);
        Assert.True(validator.Validate(new DepartmentCreateDto { Name = "Ames", ZipCode = "1234", CountryId = 2 }).IsValid);
        Assert.True(validator.Validate(new DepartmentCreateDto { Name = "Ames", ZipCode = "500101234", CountryId = 1 }).IsValid);
        // A DepartmentUpdateDto with no Name is passed to the create validator and fails even
        // though its five-digit zip is well formed.
        Assert.False(validator.Validate(new DepartmentUpdateDto { ZipCode = "50010", CountryId = 1 }).IsValid);
    }

    [Fact]
    public void Farm_operator_percent_and_lease_dates_are_checked()
    {
        var validator = new FarmOperatorDtoValidation();
        var dto = new FarmOperatorUpdateDto { FarmId = 1, PartyId = 2, ArrangementCodeId = 3, OperatorPercent = 50, DateLeaseSigned = DateTime.Today };
        Assert.True(validator.Validate(dto).IsValid);

        // Two faults are set at once: 101 is above the 0–100 range, and a renewal date one day
        // before signing breaks the date order. Both messages must appear in one result.
        dto.OperatorPercent = 101;
        dto.LeaseRenewalDate = DateTime.Today.AddDays(-1);
        var errors = validator.Validate(dto).Errors.Select(e => e.ErrorMessage).ToList();
        Assert.Contains("Operator Percent should be between 0 and 100", errors);
        Assert.Contains("Lease Renewal Date cannot be earlier than Date Lease Signed", errors);
    }

    [Fact]
    public void Internal_id_needs_plain_characters_and_its_check_digit()
    {
        var validator = new InternalIdValidator();
        // Each call adds one digit to an eight-character input. The second pair fixes the output
        // when the input contains a letter.
        Assert.Equal("037833100", CheckDigit.AppendCheckDigit("03783310"));
        Assert.Equal("17275R102", CheckDigit.AppendCheckDigit("17275R10"));
        Assert.True(validator.Validate("17275R102").IsValid);
        // Assert.Single shows that a wrong last digit yields exactly one error. A hyphen yields
        // only the format error, with no check-digit error on top.
        Assert.Equal("Invalid check digit entered. System will correct",
            Assert.Single(validator.Validate("17275R101").Errors).ErrorMessage);
        Assert.Equal("Number has invalid format. It must contain no special characters.",
            Assert.Single(validator.Validate("1727-R102").Errors).ErrorMessage);
    }

    [Fact]
    public void Tickler_renewal_term_and_recipients_follow_its_type_and_frequency()
    {
        var validator = new TicklerCreateDtoValidator();
        // The limit on RenewalTerm depends on TermFrequencyId: 12 passes and 13 fails under 3, 13
        // passes under 2, and 13 fails under 4.
        var dto = new TicklerCreateDto { AccountId = 1, EffectiveDate = DateTime.Today, TermFrequencyId = 3, TicklerTypeId = 1, RenewalTerm = 12 };
        Assert.True(validator.Validate(dto).IsValid);

        dto.RenewalTerm = 13;
        Assert.Contains(validator.Validate(dto).Errors, e => e.PropertyName == "RenewalTerm");
        dto.TermFrequencyId = 2;
        Assert.True(validator.Validate(dto).IsValid);
        dto.TermFrequencyId = 4;
        Assert.False(validator.Validate(dto).IsValid);

        // Clearing RenewalTerm removes the term errors, so only the recipient rules are left. Type
        // 3 without the account officer requires Recipients, and type 2 also requires report types
        // and external recipients.
        dto.RenewalTerm = null;
        dto.TicklerTypeId = 3;
        dto.SendToAccountOfficer = false;
        Assert.Contains(validator.Validate(dto).Errors, e => e.PropertyName == "Recipients");
        dto.TicklerTypeId = 2;
        var errors = validator.Validate(dto).Errors.Select(e => e.ErrorMessage).ToList();
        Assert.Contains("Report Types should be specified", errors);
        Assert.Contains("External Recipients should be specified", errors);
    }

    [Fact]
    public void User_needs_names_email_group_and_short_initials()
    {
        var validator = new UserCreateDtoValidator();
        var user = new UserCreateDto { DepartmentId = 1, FirstName = "Ann", LastName = "Lee", Initials = "AL", Email = "ann@example.com", UserGroupId = 1 };
        Assert.True(validator.Validate(user).IsValid);

        // Four-character initials and a malformed email each add exactly one error, which gives
        // the count of two.
        user.Initials = "ANNL";
        user.Email = "not-an-email";
        Assert.Equal(2, validator.Validate(user).Errors.Count);
    }
}
