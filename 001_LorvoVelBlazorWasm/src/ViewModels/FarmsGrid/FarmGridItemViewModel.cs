/*
 * Adapts a farm DTO for a grid row. It exposes numeric fields directly, formats dates as
 * MM/dd/yyyy and money in the current culture's currency format, and builds relative links to the
 * farm's account pages.
 */
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.ViewModels.FarmsGrid;

public class FarmGridItemViewModel
{
    public FarmGridItemViewModel(FarmOutDto dto)
    {
        Dto = dto;
        // Built even when there is no primary operator, in which case a null party is passed.
        OperatorName = new PartyName(dto.PrimaryOperator?.Party);
    }

    public FarmOutDto Dto { get; }

    public decimal? EstimatedAnnualFee => Dto.EstimatedAnnualFee;

    public decimal TotalAcres => Dto.TotalAcres;

    public decimal TillableAcres => Dto.TillableAcres;

    public decimal TotalValue => Dto.TotalValue;

    public decimal ValuePerAcre => Dto.ValuePerAcre;

    public string FarmClass => $"{Dto.FarmClass.Code} - {Dto.FarmClass.Name}";

    public PartyName OperatorName { get; }

    public string AccountReviewUrl
    {
        get
        {
            var url = "/farms";
            // The callback points back to the farms list, and the section parameter selects the
            // farms part of the review page.
            return $"account/{Dto.AccountId}/edit/review?section=farms&callbackUrl={url}";
        }
    }

    public string AccountFarmUrl => $"account/{Dto.AccountId}/edit/farms";

    public string LeaseRenewalDate => Dto.LeaseRenewalDate?.ToString("MM/dd/yyyy") ?? string.Empty;

    public string HasPrimaryOperator => Dto.HasPrimaryOperator.ToYesNo();

    public string ValuePerAcreString => ValuePerAcre.ToString("C");

    public string TotalValueString => TotalValue.ToString("C");

    public string DateOpened => Dto.DateOpened.ToString("MM/dd/yyyy");

    /// <summary>
    /// Unlike DateOpened and LeaseRenewalDate, this date is converted to local time before
    /// formatting.
    /// </summary>
    public string DateClosed => Dto.DateClosed?.ToLocalTime().ToString("MM/dd/yyyy") ?? string.Empty;
}
