/*
 * Caps the audit log report date range at 31 days, checked when either date is set.
 */
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;

namespace LorvoVel.BlazorWasm.Features.Reports.Validation
{
    public class AuditLogReportSelectionCriteriaViewModelValidator : AbstractValidator<AuditLogReportSelectionCriteriaViewModel>
    {
        public AuditLogReportSelectionCriteriaViewModelValidator()
        {
            When(x => x.StartDate != null || x.EndDate != null, () =>
            {
                // End minus start must be at most 31 days: 32 days fails, and an end before the
                // start gives a negative count, which passes.
                RuleFor(x => x.EndDate)
                    .Must(((x, y) => (x.EndDate - x.StartDate).Days <= 31))
                    .WithMessage("Date range exceeds 31 calendar days");
            });
        }
    }
}
