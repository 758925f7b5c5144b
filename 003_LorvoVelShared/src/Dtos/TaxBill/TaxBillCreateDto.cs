/*
 * Create payload for a tax bill with exactly the base members.
 */
namespace LorvoVel.Shared.Dtos.TaxBill;

public class TaxBillCreateDto : TaxBillBaseDto
{
}
