/*
 * Holds the section that the markup lays out three records per row, with address heights aligned.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Shared.Components.Review
{
    public partial class ReviewContent : ComponentBase
    {
        [Parameter] public EntityReview Entity { get; set; }
    }
}
