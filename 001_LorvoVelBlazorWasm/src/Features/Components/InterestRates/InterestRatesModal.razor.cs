/*
 * Code-behind for a daily interest-rate modal that shows, loads and saves rates through an
 * injected view model, re-rendering whenever the view model raises PropertyChanged. Show opens the
 * modal, which clears the view model, then loads data. Both save paths run the callback only when
 * Save reports success. The percentage and factor fields are kept in step, each derived from the
 * other.
 */
using LorvoVel.BlazorWasm.Features.Components.InterestRates.ViewModels;
using LorvoVel.Shared.Dtos.InterestRateDtos;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Components.InterestRates;

public partial class InterestRatesModal
{
    private static string WindowTitle => "Money Market - Daily Rates";

    [Inject] private InterestRatesViewModel ViewModel { get; set; } = null!;

    private bool IsVisible { get; set; }
    private Action? _onSave;

    // --------------------------------------------------------------------------------------------
    protected override Task OnInitializedAsync()
    {
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        return base.OnInitializedAsync();
    }
    // --------------------------------------------------------------------------------------------
    public async Task Show()
    {
        VisibleChanged(true);
        await ViewModel.LoadAsync();
        StateHasChanged();
    }

    private void VisibleChanged(bool visible)
    {
        // Clearing happens only on a real visibility change, so calling Show while already open
        // reloads without wiping entries.
        if (IsVisible == visible) return;

        IsVisible = visible;
        ViewModel.Clear();
    }

    private void Cancel()
        => VisibleChanged(false);

    private async Task SaveAndCloseAsync()
    {
        if (await ViewModel.Save())
        {
            _onSave?.Invoke();
            VisibleChanged(false);
        }
    }

    private async Task SaveAndAddAnotherAsync()
    {
        if (await ViewModel.Save())
        {
            _onSave?.Invoke();
            // Clears instead of closing, leaving the modal open for the next entry.
            ViewModel.Clear();
        }
    }

    void PercentageOnChange(InterestRateUIDto dto)
    {
        int daysInAYear = 365;
        int percentageDivideAmount = 100;
        // Annual percentage to daily factor, e.g. 7.3 gives 7.3 / 365 / 100 = 0.0002; a null
        // percentage yields a null factor.
        dto.FactorNullable = dto.PercentageNullable / daysInAYear / percentageDivideAmount;
    }

    void FactorOnChange(InterestRateUIDto dto)
    {
        int daysInAYear = 365;
        int percentageDivideAmount = 100;
        // Inverse of the percentage conversion: 0.0002 * 365 * 100 = 7.3.
        dto.PercentageNullable = dto.FactorNullable * daysInAYear * percentageDivideAmount;
    }
}
