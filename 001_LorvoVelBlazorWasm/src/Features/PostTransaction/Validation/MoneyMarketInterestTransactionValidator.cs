/*
 * Validates a money market interest posting unless the modal is in view mode. It requires a
 * security and keeps the date range within the first and last interest factor dates the service
 * returns for that security. It requires DateFrom to be no later than DateTo. It rejects the
 * posting if any listed account's department has submitted balancing, whatever the dates are.
 */
using System;
using FluentValidation;
using LorvoVel.Shared.Validation;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using LorvoVel.Shared.Dtos.MoneyMarketDtos;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.Validation;

public class MoneyMarketInterestTransactionValidator : AbstractValidator<MoneyMarketInterestTransactionViewModel>
{
    public MoneyMarketInterestTransactionValidator(MoneyMarketService moneyMarketService)
    {
        // In view mode none of these rules run, so a read-only display never reports errors.
        When(x => x.Mode != ModalMode.View, () =>
        {
            RuleFor(x => x.SecurityId).NotEmpty()
                .WithMessage(ValidationMessages.RequiredFieldMessage("Security"));

            RuleFor(x => x)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (model, _) =>
                {
                    // With no security the lower bound is DateOnly.MinValue, so this passes and
                    // only the Security rule fails. FromDateTime drops DateFrom's time of day.
                    var firstInterestFactorDate = model.SecurityId.HasValue
                        ? await moneyMarketService.GetDateFromAsync(model.SecurityId.Value)
                        : DateOnly.MinValue;

                    return DateOnly.FromDateTime(model.DateFrom) >= firstInterestFactorDate;
                })
                .WithName("DateFrom")
                .WithMessage("Date From must be greater than or equal to first date where there is an Interest Rate Factor");

            RuleFor(x => x)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (model, _) =>
                {
                    // With no security the upper bound is DateOnly.MaxValue, so this rule passes
                    // as well.
                    var lastInterestFactorDate = model.SecurityId.HasValue
                        ? await moneyMarketService.GetDateToAsync(model.SecurityId.Value)
                        : DateOnly.MaxValue;

                    return DateOnly.FromDateTime(model.DateTo) <= lastInterestFactorDate;
                })
                .WithName("DateTo")
                .WithMessage(
                    "Date To must be less than or equal to last date where there is an Interest Rate Factor set by user");

            // This rule and the next state one constraint from each side, so both date fields
            // carry an error when the range is reversed.
            RuleFor(x => x.DateFrom.Date)
                .LessThanOrEqualTo(x => x.DateTo.Date)
                .WithMessage("'Date From' must be less than or equal to 'Date To'");

            RuleFor(x => x.DateTo.Date)
                .GreaterThanOrEqualTo(x => x.DateFrom.Date)
                .WithMessage("'Date To' must be greater than or equal to 'Date From'");

            RuleFor(x => x.AccountInterests)
                .Must((model, accounts, _) =>
                {
                    // A single validator, built from the model's statuses, serves every account.
                    var validator = new DepartmentBalancingValidator(model.DepartmentBalancingStatuses);

                    foreach (var account in accounts)
                    {
                        var result = validator.Validate(account.DepartmentId);
                        // The first failing account ends the check. For example, with accounts in
                        // departments 3 and 5 where 5 is submitted, the result is false.
                        if (!result.IsValid) return false;
                    }

                    return true;
                })
                .WithMessage("One or more department's balancing is submitted for today. Posting transaction is disabled.");
        });
    }
}
