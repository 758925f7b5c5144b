/*
 * Shows one account from the review parameter in a Telerik panel bar, decides once whether it
 * starts open, and routes the Edit link to the parent's callback.
 */
using Microsoft.AspNetCore.Components;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review;

namespace LorvoVel.BlazorWasm.Shared.Components.Review;

public partial class AccountDetailsReview
{
    [Parameter]
    public AccountReview AccountReview { get; set; }

    [Parameter]
    public Action OnEdit { get; set; }

    [Parameter]
    public bool IsCollapsed { get; set; }

    public void Edit()
    {
        if(OnEdit is not null)
        {
            OnEdit();
        }
    }

    public IEnumerable<AccountOutDto> Details { get; set; }

    public IEnumerable<AccountOutDto> DetailsExpanded { get; set; }

    protected override void OnInitialized()
    {
        // The panel bar binds to a sequence, so the single account is wrapped as a one-item list.
        Details = new List<AccountOutDto> { AccountReview.Account };
        // An empty expanded list starts the panel closed; this runs only at initialization.
        DetailsExpanded = IsCollapsed ? Enumerable.Empty<AccountOutDto>() : Details;
    }

    private string SetValue(object value)
    {
        if (value != null)
        {
            return value.ToString();
        }
        else
        {
            return "—";
        }
    }
}
