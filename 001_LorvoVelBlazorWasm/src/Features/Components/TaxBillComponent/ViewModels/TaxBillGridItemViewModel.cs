/*
 * Turns a tax bill DTO into display values for one grid row. Names and dates become ready-made
 * text, and the source DTO is kept alongside.
 */
using LorvoVel.Shared.Dtos.TaxBill;

namespace LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;

public class TaxBillGridItemViewModel
{
    public TaxBillGridItemViewModel(TaxBillOutDto dto)
    {
        Dto = dto;
        
        Id = dto.Id;
        // A missing farm or account gives an empty name, but TaxableAcreage itself is used without
        // a null check.
        AccountName = dto.TaxableAcreage.Farm?.Account?.ShortName ?? "";
        FarmName = dto.TaxableAcreage.Farm?.ShortName ?? "";
        DueDate = dto.DateDue.ToString("MM/dd/yyyy");
        // An unpaid bill, with a null DatePaid, shows a dash instead of a date.
        DatePaid = dto.DatePaid?.ToString("MM/dd/yyyy") ?? "-";
        AmountDue = dto.AmountDue;
    }

    public TaxBillOutDto Dto { get; }

    public int Id { get; }
    public string AccountName { get; }
    public string FarmName { get; }
    public string DueDate { get; }
    public string DatePaid { get; } 
    public decimal AmountDue { get; }
}
