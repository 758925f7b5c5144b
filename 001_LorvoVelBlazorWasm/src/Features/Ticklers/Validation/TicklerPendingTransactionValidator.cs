/*
 * Validates a tickler's pending transaction before it is posted. Rules that need several fields
 * are written against the whole view model, and WithName places each error on a specific field
 * path. Debit and credit GL accounts are required and must differ. Vendor, Security and Units
 * become required depending on the transaction subtype or the debit/credit account pair. Effective
 * date and a non-negative amount are always checked.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Tickler;
using LorvoVel.BlazorWasm.Features.Ticklers.ViewModels;
using LorvoVel.Shared.Validation;

namespace LorvoVel.BlazorWasm.Features.Ticklers.Validation;
public class TicklerPendingTransactionValidator : AbstractValidator<TicklerCreateOrEditViewModel>
{
	public TicklerPendingTransactionValidator()
	{
		// With Cascade Stop, an empty debit account fails the child rule and the
		// different-accounts check is skipped, so only the required message appears.
		RuleFor(x => x)
			.Cascade(CascadeMode.Stop)
			.ChildRules(v => v.RuleFor(x => x.TransactionViewModel.DebitGLAccountId)
				.NotEmpty()
				.WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Debit GL Account")))
			.Must(x => x.TransactionViewModel.DebitGLAccountId != x.TransactionViewModel.CreditGLAccountId)
			.WithName("TransactionViewModel.DebitGLAccountId").WithMessage(ValidationMessages.GLAccountsMustBeDifferent);

		// Repeats the different-accounts check under the credit field name so that both inputs
		// show the error.
		RuleFor(x => x)
			.Cascade(CascadeMode.Stop)
			.ChildRules(v => v.RuleFor(x => x.TransactionViewModel.CreditGLAccountId)
				.NotEmpty()
				.WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Credit GL Account")))
			.Must(x => x.TransactionViewModel.DebitGLAccountId != x.TransactionViewModel.CreditGLAccountId)
			.WithName("TransactionViewModel.CreditGLAccountId").WithMessage(ValidationMessages.GLAccountsMustBeDifferent);

		// The cast requires Dto to be a TicklerCreateDto; any other runtime type throws
		// InvalidCastException here and in the rules below.
		RuleFor(x => x)
			.Must(x => x.TransactionViewModel.VendorId.HasValue)
			.When(x => ((TicklerCreateDto)x.Dto).PendingTransactionDto.TransactionSubTypeId == (int)TransactionTypeEnum.Purchase)
			.WithName("TransactionViewModel.VendorId")
			.WithMessage(x => ValidationMessages.RequiredFieldMessage("Vendor"));

		RuleFor(x => x)
			.Must(x => ((TicklerCreateDto)x.Dto).PendingTransactionDto.SecurityId.HasValue)
			.When(x => ((TicklerCreateDto)x.Dto).PendingTransactionDto.TransactionSubTypeId == (int)TransactionTypeEnum.Sell)
			.WithName("Dto.PendingTransactionDto.SecurityId")
			.WithMessage(x => ValidationMessages.RequiredFieldMessage("Security"));

		// A second trigger alongside Sell: Security is also required when the debit account number
		// equals the Securities role value and the credit equals the Cash role value.
		RuleFor(x => x)
			.Must(x => ((TicklerCreateDto)x.Dto).PendingTransactionDto.SecurityId.HasValue)
			.When(x => x.TransactionViewModel.DebitGLAccountNumber == (int)GLAccountRolesEnum.Securities
					   && x.TransactionViewModel.CreditGLAccountNumber == (int)GLAccountRolesEnum.Cash)
			.WithName("Dto.PendingTransactionDto.SecurityId")
			.WithMessage(x => ValidationMessages.RequiredFieldMessage("Security"));

		RuleFor(x => x)
			.Must(x => ((TicklerCreateDto)x.Dto).PendingTransactionDto.Units.HasValue)
			.When(x => ((TicklerCreateDto)x.Dto).PendingTransactionDto.TransactionSubTypeId == (int)TransactionTypeEnum.Sell)
			.WithName("Dto.PendingTransactionDto.Units")
			.WithMessage(x => ValidationMessages.RequiredFieldMessage("Units"));

		RuleFor(x => x)
			.Must(x => ((TicklerCreateDto)x.Dto).PendingTransactionDto.Units.HasValue)
			.When(x => x.TransactionViewModel.DebitGLAccountNumber == (int)GLAccountRolesEnum.Securities
					   && x.TransactionViewModel.CreditGLAccountNumber == (int)GLAccountRolesEnum.Cash)
			.WithName("Dto.PendingTransactionDto.Units")
			.WithMessage(x => ValidationMessages.RequiredFieldMessage("Units"));

		// NotEmpty rejects both null and the type's default value.
		RuleFor(x => x.EffectiveDate)
			.NotEmpty()
			.WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Effective Date"));

		// Zero passes; only negative amounts fail.
		RuleFor(x => x.Dto.PendingTransactionDto.Amount)
			.GreaterThanOrEqualTo(0)
			.WithMessage(ValidationMessages.RequiredFieldMessage("Post Transaction Amount"));
	}
}
