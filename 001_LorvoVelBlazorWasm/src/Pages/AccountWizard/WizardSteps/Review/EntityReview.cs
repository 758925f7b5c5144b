/*
 * Describes one tabular section of a review, with an optional title, a set of column keys, and
 * rows that each map a key to its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review
{
    public class EntityReview : EntityReviewBase
    {
        /// <summary>
        /// The count enumerates Data again on every read, and it is 0 when Data is null.
        /// </summary>
        public int Count => Data?.Count() ?? 0;

        public ICollection<string> Keys { get; }

        public IEnumerable<IDictionary<string, object>> Data { get; }

        public EntityReview(ICollection<string> keys, IEnumerable<IDictionary<string, object>> data) : this(string.Empty, keys, data)
        {
        }

        public EntityReview(string title, ICollection<string> keys, IEnumerable<IDictionary<string, object>> data) : base(title)
        {
            Keys = keys;
            Data = data;
            Edit = () => Task.CompletedTask;
        }
    }
}
