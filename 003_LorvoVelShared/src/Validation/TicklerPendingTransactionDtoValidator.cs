/*
 * Requires both GL account ids and the amount on a debit-credit transaction. NotEmpty treats a
 * default value, such as a zero amount, as missing.
 */
using FluentValidation;
using LorvoVel.Shared.Dtos.TransactionDtos;

namespace LorvoVel.Shared.Validation
{
    public class TicklerPendingTransactionDtoValidator : AbstractValidator<DebitCreditTransactionDto>
    {
        public TicklerPendingTransactionDtoValidator()
        {
            RuleFor(x => x.CreditGLAccountId).NotEmpty();
            RuleFor(x => x.DebitGLAccountId).NotEmpty();
            RuleFor(x => x.Amount).NotEmpty();
        }
    }
}
