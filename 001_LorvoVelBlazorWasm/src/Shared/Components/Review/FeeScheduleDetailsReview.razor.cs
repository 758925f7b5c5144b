/*
 * Wraps one fee schedule summary in a single-item panel bar. The header's Edit link calls the
 * owner's OnEdit. IsCollapsed fixes the panel's expanded state on first initialization.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorvoVel.BlazorWasm.Shared.Components.Review
{
    public partial class FeeScheduleDetailsReview : ComponentBase
    {
        [Parameter] public FeeScheduleReview FeeScheduleReview { get; set; }
        [Parameter] public Action OnEdit { get; set; }
        [Parameter] public bool IsCollapsed { get; set; }
        /// <summary>
        /// If OnEdit is null, the Edit link does nothing.
        /// </summary>
        public void Edit()
        {
            OnEdit?.Invoke();
        }
        public IEnumerable<FeeScheduleReview> Details { get; set; }
        public IEnumerable<FeeScheduleReview> DetailsExpanded { get; set; }
        protected override void OnInitialized()
        {
            Details = new List<FeeScheduleReview> { FeeScheduleReview };
            // An empty expanded list starts the panel closed. This is set only in OnInitialized,
            // so a later change to IsCollapsed has no effect.
            DetailsExpanded = IsCollapsed ? Enumerable.Empty<FeeScheduleReview>() : Details;
        }
    }
}
