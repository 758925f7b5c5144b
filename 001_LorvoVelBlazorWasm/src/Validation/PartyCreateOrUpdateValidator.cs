/*
 * Defines the FluentValidation rules for the party create-or-edit form model: cross-field name
 * requirements, a Short Name that must be present and unused by any other party, length limits on
 * text fields, a range check, and format checks that run only when a value is entered. The Short
 * Name uniqueness rule awaits the injected party service, so the model has to be validated through
 * the library's asynchronous path.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.ViewModels.Parties;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Validation
{
    public class PartyCreateOrUpdateValidator : AbstractValidator<PartyCreateOrEditViewModel>
    {
        /// <summary>
        /// The party service is captured by the Short Name uniqueness lambda and is used nowhere
        /// else.
        /// </summary>
        public PartyCreateOrUpdateValidator(NamedPartyService partyService)
        {

            // The first three rules target the whole model because each reads several properties;
            // WithName files each failure under a field name so the form can mark that field. The
            // two empty messages flag the field without adding text, leaving the wording to the
            // OrgName rule. Example: FirstName "Ann" with LastName and OrgName empty passes this
            // rule but fails the next two.
            RuleFor(x => x).Must(x => !string.IsNullOrEmpty(x.FirstName) || !string.IsNullOrEmpty(x.OrgName))
                .WithName("FirstName").WithMessage(_ => "");
            RuleFor(x => x).Must(x => !string.IsNullOrEmpty(x.LastName) || !string.IsNullOrEmpty(x.OrgName))
                .WithName("LastName").WithMessage(_ => "");
            // Because && binds tighter than ||, this reads as (first and last name) or
            // organization.
            RuleFor(x => x).Must(x => !string.IsNullOrEmpty(x.FirstName) && !string.IsNullOrEmpty(x.LastName) || !string.IsNullOrEmpty(x.OrgName))
                .WithName("OrgName").WithMessage("Either First and Last Name OR Organization is required");
            // Cascade Stop means an empty Short Name fails with "required" and skips the service
            // search below.
            RuleFor(x => x).Cascade(CascadeMode.Stop).Must(x => !string.IsNullOrEmpty(x.ShortName))
                .WithName("ShortName").WithMessage("Short Name is required")
                .MustAsync(async (model, cancellation) =>
                {
                    // The search asks for parties whose ShortName equals the entered value.
                    var searchRequest = new SearchRequest(0, 10, filters: new List<QueryFilter>()
                    {
                        new QueryFilter(nameof(model.ShortName), "eq", model.ShortName)
                    });
                    var existingParties = await partyService.SearchAsync(searchRequest);
                    // Results matching the model's own Id are ignored, so saving an existing party
                    // under its current short name still passes. Example: editing party 7 passes
                    // when only party 7 is returned, but fails if party 9 is also returned.
                    return !existingParties.Items.Any(i => i.Id != model.Id);
                })
                .WithName("ShortName").WithMessage("Short Name must be unique");

            RuleFor(x => x.FirstName)
                .MaximumLength(20).WithMessage(x => ValidationMessages.MaxLengthMessage("First Name", 20, x.FirstName));

            RuleFor(x => x.LastName)
                .MaximumLength(20).WithMessage(x => ValidationMessages.MaxLengthMessage("Last Name", 20, x.LastName));

            RuleFor(x => x.Name2)
                .MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Name 2", 40, x.Name2));

            RuleFor(x => x.Name3)
                .MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Name 3", 40, x.Name3));

            RuleFor(x => x.Name4)
                .MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Name 4", 40, x.Name4));

            RuleFor(x => x.OrgName)
                .MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Entity", 40, x.OrgName));

            RuleFor(x => x.ShortName)
                .MaximumLength(18).WithMessage(x => ValidationMessages.MaxLengthMessage("Short Name", 18, x.ShortName));

            RuleFor(x => x.Address.AddressLine1)
                .MaximumLength(30).WithMessage(x => ValidationMessages.MaxLengthMessage("Address 1", 30, x.Address.AddressLine1));

            RuleFor(x => x.Address.AddressLine2)
                .MaximumLength(30).WithMessage(x => ValidationMessages.MaxLengthMessage("Address 2", 30, x.Address.AddressLine2));

            RuleFor(x => x.Address.AddressLine3)
                .MaximumLength(30).WithMessage(x => ValidationMessages.MaxLengthMessage("Address 3", 30, x.Address.AddressLine3));

            RuleFor(x => x.Address.City)
                .MaximumLength(20).WithMessage(x => ValidationMessages.MaxLengthMessage("City", 20, x.Address.City));

            RuleFor(x => x.Notes)
                .MaximumLength(60).WithMessage(x => ValidationMessages.MaxLengthMessage("Notes", 60, x.Notes));

            RuleFor(x => x.Operator.Nickname)
                .MaximumLength(18).WithMessage(x => ValidationMessages.MaxLengthMessage("Nickname", 18, x.Operator.Nickname));

            RuleFor(x => x.Operator.SpousesName)
                .MaximumLength(40).WithMessage(x => ValidationMessages.MaxLengthMessage("Spouse Full Name", 40, x.Operator.SpousesName));

            RuleFor(x => x.Operator.HomeTownship)
                .MaximumLength(20).WithMessage(x => ValidationMessages.MaxLengthMessage("Home Township", 20, x.Operator.HomeTownship));

            RuleFor(x => x.Operator.HomeCounty)
                .MaximumLength(20).WithMessage(x => ValidationMessages.MaxLengthMessage("Home County", 20, x.Operator.HomeCounty));

            // The range is inclusive, so 0 and 999 both pass and 1000 fails.
            RuleFor(x => x.Operator.HomeSection)
                .InclusiveBetween(0, 999).WithMessage(ValidationMessages.InclusiveBetweenMessage("Home Section", 0, 999));


            // When covers the preceding validator, so a blank or whitespace-only email is not
            // checked.
            RuleFor(x => x.Email)
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.Net4xRegex).WithMessage("Invalid email")
                .When(x => !string.IsNullOrWhiteSpace(x.Email));

            // Exactly ten digits with no separators, so "5551234567" passes and "555-123-4567"
            // fails. The phone checks skip only null or empty values, so a value of spaces is
            // still checked and fails.
            RuleFor(x => x.BusinessPhone)
                .Matches(@"^\d{10}$")
                .WithMessage(ValidationMessages.PhoneNumberRuleFormatMessage("Business Phone"))
                .When(x => !string.IsNullOrEmpty(x.BusinessPhone));

            RuleFor(x => x.HomePhone)
                .Matches(@"^\d{10}$")
                .WithMessage(ValidationMessages.PhoneNumberRuleFormatMessage("Home Phone"))
                .When(x => !string.IsNullOrEmpty(x.HomePhone));

            RuleFor(x => x.MobilePhone)
                .Matches(@"^\d{10}$")
                .WithMessage(ValidationMessages.PhoneNumberRuleFormatMessage("Mobile Phone"))
                .When(x => !string.IsNullOrEmpty(x.MobilePhone));

            RuleFor(x => x.FaxNumber)
                .Matches(@"^\d{10}$")
                .WithMessage(ValidationMessages.PhoneNumberRuleFormatMessage("Fax Number"))
                .When(x => !string.IsNullOrEmpty(x.FaxNumber));

            // Accepts five or nine digits, e.g. "12345" or "123456789", but not "12345-6789". It
            // is checked only when the address country Id is 1; a null Country skips it through
            // the ?. operator.
            RuleFor(x => x.ZipCode)
                .Matches(@"^\d{5}$|^\d{9}$")
                .WithMessage(ValidationMessages.UsZipCodeFormatMessage("Zip Code"))
                .When(x => !string.IsNullOrEmpty(x.ZipCode) && x.Address.Country?.Id == 1);

            // Vendor types are required only when the party is being assigned as a vendor.
            RuleFor(x => x).Must(x => x.VendorTypeIds.Any()).WithName("VendorTypeIds")
                .WithMessage("Vendor Types are required")
                .When(x => x.AssignAsVendor);
        }
    }
}
