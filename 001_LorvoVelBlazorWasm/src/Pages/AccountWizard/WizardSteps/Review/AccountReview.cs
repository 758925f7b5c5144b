/*
 * Holds one account's data for the wizard's review step: the account id, the account DTO, one
 * review per entity section and the fee schedule review. Edit starts as a no-op and can only be
 * replaced from code in the same assembly, because its setter is internal.
 */
using LorvoVel.Shared.Dtos.AccountDtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review
{
    public class AccountReview
    {
        public int AccountId { get; }

        public AccountOutDto Account { get; }

        public Func<Task> Edit { get; internal set; }

        public ICollection<EntityReview> EntityReviews { get; }

        public FeeScheduleReview FeeScheduleReview { get; }

        public AccountReview(int accountId, AccountOutDto account, ICollection<EntityReview> entityReviews, FeeScheduleReview feeScheduleReview)
        {
            AccountId = accountId;
            Account = account;
            Edit = () => Task.CompletedTask;
            EntityReviews = entityReviews;
            FeeScheduleReview = feeScheduleReview;
        }
    }
}
