/*
 * Outbound tax bill that adds its id and expands the taxable acreage and department. Its paid
 * date, check number and transaction sequence are nullable and may be absent.
 */
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using System;

namespace LorvoVel.Shared.Dtos.TaxBill;

public class TaxBillOutDto : TaxBillBaseDto
{
    public int Id { get; set; }
    public TaxableAcreageOutDto TaxableAcreage { get; set; }
    public int DepartmentId { get; set; }
    public BankDto Department { get; set; }
    public DateTime? DatePaid { get; set; }
    public int? CheckNumber { get; set; }
    public int? TransactionSequenceNumber { get; set; }
}
