/*
 * Renders the account wizard's review step by building the render tree by hand: a heading, the
 * account-details review, one wrapped review block per non-empty entity review, then the
 * fee-schedule review. Each section's collapsed state is looked up on the view model by section
 * title. Both edit callbacks await the view model's edit and then re-render.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
using LorvoVel.BlazorWasm.Shared.Components.Review;
using ReviewComponent = LorvoVel.BlazorWasm.Shared.Components.Review.Review;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review;

public class ReviewStep : ComponentBase
{
    /// <summary>
    /// Must be set before rendering, because BuildRenderTree dereferences ViewModel and
    /// AccountReview directly.
    /// </summary>
    [Parameter]
    public AccountReviewViewModel ViewModel { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "review-step");
        builder.AddMarkupContent(2, "<h1>Review</h1>\n    ");

        builder.OpenComponent<AccountDetailsReview>(3);
        // Because the async lambda is wrapped as an Action, it runs as async void. StateHasChanged
        // runs only after Edit finishes, so the step redraws with the edited data.
        builder.AddAttribute(4, "OnEdit", new Action(async () => { await ViewModel.AccountReview.Edit(); StateHasChanged(); }));
        builder.AddAttribute(5, "AccountReview", ViewModel.AccountReview);
        builder.AddAttribute(6, "IsCollapsed", ViewModel.IsReviewSectionCollapsed("Account Details"));
        builder.CloseComponent();

        for (int i = 0; i < ViewModel.AccountReview.EntityReviews.Count; i++)
        {
            var entity = ViewModel.AccountReview.EntityReviews.ElementAt(i);
            // An entity review whose Count is zero emits nothing, not even its wrapper div.
            if (entity.Count > 0)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "review-shift");
                builder.OpenComponent<ReviewComponent>(9);
                builder.AddAttribute(10, "Entity", entity);
                builder.AddAttribute(11, "IsCollapsed", ViewModel.IsReviewSectionCollapsed(entity.Title));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        builder.OpenComponent<FeeScheduleDetailsReview>(12);
        builder.AddAttribute(13, "FeeScheduleReview", ViewModel.AccountReview.FeeScheduleReview);
        // The fee-schedule collapse key is its own Title, while account details uses the fixed
        // text "Account Details".
        builder.AddAttribute(14, "IsCollapsed", ViewModel.IsReviewSectionCollapsed(ViewModel.AccountReview.FeeScheduleReview.Title));
        builder.AddAttribute(15, "OnEdit", new Action(async () => { await ViewModel.AccountReview.FeeScheduleReview.Edit(); StateHasChanged(); }));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
