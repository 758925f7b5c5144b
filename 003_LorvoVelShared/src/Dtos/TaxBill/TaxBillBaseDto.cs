/*
 * Core tax bill fields: amount due, assessed value, due date, short tax year and the taxable
 * acreage id.
 */
using System;

namespace LorvoVel.Shared.Dtos.TaxBill;

public class TaxBillBaseDto
{
    public decimal AmountDue { get; set; }

    public decimal AssessedValue { get; set; }

    public DateTime DateDue { get; set; }
    public int TaxableAcreageId { get; set; }

    public short TaxYear { get; set; }
}
