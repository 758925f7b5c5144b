/*
 * Holds one farm's investment figures for an account, with an optional department: five years of
 * operating income and beginning value, an end value, the percentage change, and current per-acre
 * values.
 */
namespace LorvoVel.Shared.Dtos.Invest;

public class InvestDto
{
    public int Id { get; set; }

    public int AccountId { get; set; }

    public int FarmId { get; set; }

    public int? DepartmentId { get; set; }

    /// <summary>
    /// Each year is its own property, so the series is fixed at five years, and a sixth year would
    /// need new properties here.
    /// </summary>
    public decimal OperatingIncomeYear1 { get; set; }

    public decimal OperatingIncomeYear2 { get; set; }

    public decimal OperatingIncomeYear3 { get; set; }

    public decimal OperatingIncomeYear4 { get; set; }

    public decimal OperatingIncomeYear5 { get; set; }

    public decimal BeginValueYear1 { get; set; }

    public decimal BeginValueYear2 { get; set; }

    public decimal BeginValueYear3 { get; set; }

    public decimal BeginValueYear4 { get; set; }

    public decimal BeginValueYear5 { get; set; }

    public decimal EndValue { get; set; }

    public double PercentChangeInValue { get; set; }

    public decimal CurrentBeginValuePerAcre { get; set; }

    public decimal CurrentEndValuePerAcre { get; set; }

    public string Comment { get; set; }
}
