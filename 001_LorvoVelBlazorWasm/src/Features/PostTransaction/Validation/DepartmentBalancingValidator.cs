/*
 * Checks a nullable department id against a map of department balancing statuses. An id that is
 * null, or that has no entry in the map, passes. An id that has an entry fails only when that
 * status reports the balancing as submitted. The other validators here reuse this check.
 */
using System.Collections.Generic;
using FluentValidation;
using LorvoVel.Shared.Dtos.DepartmentBalancing;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Validation;

public class DepartmentBalancingValidator : AbstractValidator<int?>
{
    public const string DepartmentsErrorMessage =
        "One or more department's balancing is submitted for today. Posting transaction is disabled.";

    public DepartmentBalancingValidator(IDictionary<int, DepartmentBalancingStatusDto> statuses)
    {
        RuleFor(x => x)
            .Must((_, departmentId, _) =>
            {
                // For example, with statuses holding only department 4, an id of 9 or null passes.
                // Id 4 passes only when its IsSubmitted is false.
                if (!departmentId.HasValue || !statuses.ContainsKey(departmentId.Value)) return true;
                return !statuses[departmentId.Value].IsSubmitted;
            })
            .WithMessage("Department Balancing is submitted for today. Posting transaction is disabled.");
    }
}
