/*
 * Presents the daily factor to a form as an annual percentage and through nullable wrappers; only
 * FactorNullable writes back into Factor.
 */
namespace LorvoVel.Shared.Dtos.InterestRateDtos;

public class InterestRateUIDto : InterestRateDtoBase
{

    private decimal? _factorNullable;
    private decimal? _percentageNullable;

    public bool Enabled { get; set; }

    /// <summary>
    /// Annualizes over 365 days and scales to percent: a factor of 0.0001 reads as 3.65, and
    /// setting 3.65 stores 3.65 / 365 / 100 = 0.0001.
    /// </summary>
    public decimal Percentage
    {
        get => Factor * 365 * 100;
        set => Factor = value / 365 / 100;
    }

    /// <summary>
    /// Only stores its value; Factor and Percentage do not change when it is set.
    /// </summary>
    public decimal? PercentageNullable
    {
        get => _percentageNullable;
        set => _percentageNullable = value;
    }

    /// <summary>
    /// Setting this also overwrites Factor, and null becomes zero; setting Factor directly leaves
    /// this value as it was.
    /// </summary>
    public decimal? FactorNullable
    {
        get => _factorNullable;
        set
        {
            _factorNullable = value;
            Factor = _factorNullable.GetValueOrDefault();
        }
    }
}
