/*
 * Holds the state of the clear-date dialog. Show makes it visible and builds a new EditContext
 * over this object. Apply validates that context, sends the check number and date to the check
 * service and, on a non-null response, runs CompleteActionAsync and closes. Any exception is
 * written to standard error.
 */
using LorvoVel.BlazorWasm.Services;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Checks.ViewModels;

public class ClearDateViewModel
{
    private readonly CheckService _checkService;

    public DateTime? DateCleared { get; set; }
    public int CheckNumber { get; set; }
    public Func<Task> CompleteActionAsync { get; set; }
    public bool IsVisible { get; set; }
    public EditContext EditContext { get; set; }

    public ClearDateViewModel(CheckService checkService)
    {
        _checkService = checkService;
        // A no-op default, so Apply can always await the completion callback even when none is
        // set.
        CompleteActionAsync = () => Task.CompletedTask;
    }

    public async void Apply()
    {
        try
        {
            // EditContext is created by Show, so Apply must come after Show; an invalid form keeps
            // the dialog open.
            if (EditContext.Validate())
            {
                var response = await _checkService.ClearAsync(CheckNumber, DateCleared);

                if (response is not null)
                {
                    await CompleteActionAsync();
                    Close();
                }
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
    }

    public void Show()
    {
        IsVisible = true;
        EditContext = new EditContext(this);
    }

    public void Close()
    {
        IsVisible = false;
    }
}
