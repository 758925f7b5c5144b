/*
 * Uses the same single-item panel pattern for any wizard section. The header shows the section's
 * title and count, ReviewContent lays out the body, and Edit runs the section's own delegate.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Linq;

namespace LorvoVel.BlazorWasm.Shared.Components.Review
{
    public partial class Review : ComponentBase
    {
        [Parameter] public EntityReview Entity { get; set; }
        [Parameter] public bool IsCollapsed { get; set; }

        public Task Edit()
        {
            // If the section has no Edit delegate, the link does nothing.
            return Entity.Edit?.Invoke() ?? Task.CompletedTask;
        }
        public IEnumerable<EntityReview> Details { get; set; }
        public IEnumerable<EntityReview> DetailsExpanded { get; set; }
        protected override void OnInitialized()
        {
            Details = new List<EntityReview> { Entity };
            // Set once, so IsCollapsed matters only at first render.
            DetailsExpanded = IsCollapsed ? Enumerable.Empty<EntityReview>() : Details;
        }
    }
}
