/*
 * Models the fee schedule part of a review as a single key/value record for the account plus a
 * tabular farms section. The constructor takes only the title, so both parts are assigned
 * afterwards through their public setters.
 */
using System.Collections.Generic;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review
{
    public class FeeScheduleAccountReview
    {
        public FeeScheduleAccountReview(ICollection<string> keys, IDictionary<string, object> data)
        {
            Keys = keys;
            Data = data;
        }

        public ICollection<string> Keys { get; }

        public IDictionary<string, object> Data { get; }
    }

    public class FeeScheduleReview : EntityReviewBase
    {
        public FeeScheduleAccountReview AccountReview { get; set; }

        public EntityReview FarmsReview { get; set; }

        public FeeScheduleReview(string title) : base(title)
        {
        }
    }
}
