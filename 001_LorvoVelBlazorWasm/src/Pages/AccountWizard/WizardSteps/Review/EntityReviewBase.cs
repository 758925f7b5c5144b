/*
 * Gives every review section a fixed title and an Edit callback that defaults to an already
 * completed task.
 */
using System;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review
{
    public class EntityReviewBase
    {
        public string Title { get; }

        public Func<Task> Edit { get; internal set; }

        public EntityReviewBase(string title)
        {
            Title = title;
            Edit = () => Task.CompletedTask;
        }
    }
}
