/*
 * Validates tickler create and update DTOs with one generic rule set. The generic type must be a
 * TicklerCreateDto, so both DTO types expose the same properties. The constructor is protected, so
 * this rule set is used only through the two subclasses at the end. The allowed renewal term
 * depends on the term frequency id. Tickler type 2 switches on the report and external recipient
 * rules, and type 3 requires at least one internal recipient target.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.Tickler;
using System;
using System.Linq;

namespace LorvoVel.Shared.Validation
{
    public class TicklerUpdateDtoValidator<TTicklerDto> : AbstractValidator<TTicklerDto>
        where TTicklerDto : TicklerCreateDto
    {
        private const int TermFrequencyEndOfMonth = 1;
        private const int TermFrequencyDaily = 2;
        private const int TermFrequencyMonthly = 3;
        private const int TermFrequencySemiMonthly = 4;

        protected TicklerUpdateDtoValidator()
        {
            // AllValidators makes the When condition guard the Must. A null term fails the range
            // pattern, so monthly and end-of-month ticklers need a term. For example, 12 passes
            // and 13 fails.
            RuleFor(x => x)
                .Must(x => x.RenewalTerm is >= 1 and <= 12)
                .When(x => x.TermFrequencyId == TermFrequencyEndOfMonth 
                           || x.TermFrequencyId == TermFrequencyMonthly, ApplyConditionTo.AllValidators)
                .WithName("RenewalTerm")
                .WithMessage("When Term Frequency is 'End of Month' or 'Monthly' the value of Renewal Term should be between 1 and 12");
            // Daily frequency allows terms from 1 to 30, so 31 fails, and a null term fails too.
            RuleFor(x => x)
                .Must(x => x.RenewalTerm is >= 1 and <= 30)
                .When(x => x.TermFrequencyId == TermFrequencyDaily, ApplyConditionTo.AllValidators)
                .WithName("RenewalTerm")
                .WithMessage("When Term Frequency is 'Daily' the value of Renewal Term should be between 1 and 30");
            // Semi-monthly accepts only null or 0, so a term of 2 fails.
            RuleFor(x => x)
                .Must(x => x.RenewalTerm == null || x.RenewalTerm == 0)
                .When(x => x.TermFrequencyId == TermFrequencySemiMonthly, ApplyConditionTo.AllValidators)
                .WithName("RenewalTerm")
                .WithMessage("When Term Frequency is 'Semi Monthly' the value of Renewal Term is not used and so should be 0 or null");

            // When registers the helper methods' rules under the condition, so those rules run
            // only for that tickler type.
            When(x => x.TicklerTypeId == 2, ApplySetComponentRules);
            When(x => x.TicklerTypeId == 3, ApplySetToDueRules);

            // These required-field rules apply whatever the tickler type or frequency.
            RuleFor(x => x.AccountId).NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Account"));

            RuleFor(x => x.EffectiveDate).NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Effective Date"));
            RuleFor(x => x.TermFrequencyId).NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Term Frequency"));
            RuleFor(x => x.TicklerTypeId).NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Tickler Type"));
        }

        /// <summary>
        /// The null check runs before Any, so a null list fails the rule instead of throwing.
        /// </summary>
        private void ApplySetComponentRules()
        {
            RuleFor(x => x.ReportTypes).Must(x => x is not null && x.Any())
                .WithMessage("Report Types should be specified");
            RuleFor(x => x.ExternalRecipients).Must(x => x is not null && x.Any())
                .WithMessage("External Recipients should be specified");
        }

        /// <summary>
        /// Passes if any one source is set: a non-empty Recipients list, a non-empty
        /// RecipientGroups list, or SendToAccountOfficer set to true. A null list counts as zero.
        /// </summary>
        private void ApplySetToDueRules()
        {
            RuleFor(x => x)
                .Must(x => (x.Recipients?.Count ?? 0) > 0 || (x.RecipientGroups?.Count ?? 0) > 0 || x.SendToAccountOfficer)
                .WithName("Recipients")
                .WithMessage("At least one of the fields should be selected: Internal Recipients, Internal Recipient Groups, Send to Account Officer");
        }
    }

    public class TicklerCreateDtoValidator : TicklerUpdateDtoValidator<TicklerCreateDto>
    {
    }

    public class TicklerUpdateDtoValidator : TicklerUpdateDtoValidator<TicklerUpdateDto>
    {
    }
}
