/*
 * Carries one investment-value record for an account's farm. It holds five yearly operating-income
 * and beginning-value figures as separate properties, plus an ending value, current per-acre
 * values and a free-text comment. The In and Update variants add nothing, and the Out variant adds
 * totals.
 */
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Shared.Dtos.InvestDto;

public class InvestBaseDto
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public int FarmId { get; set; }
    public int? DepartmentId { get; set; }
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
    /// <summary>
    /// This is a double while the money fields are decimal, so arithmetic mixing them needs an
    /// explicit cast.
    /// </summary>
    public double PercentChangeInValue { get; set; }
    public decimal CurrentBeginValuePerAcre { get; set; }
    public decimal CurrentEndValuePerAcre { get; set; }
    public string Comment { get; set; }
}
