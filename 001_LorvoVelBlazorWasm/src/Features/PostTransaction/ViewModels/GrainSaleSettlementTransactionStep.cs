/*
 * The two steps of a grain sale settlement entry: Select (pick the commitments) and Item (enter
 * fees and settle). The page names them Step1 and Step2, the view model Select and Item.
 */
namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;

public enum GrainSaleSettlementTransactionStep
{
    Select,
    Item,
    Step1 = Select,
    Step2 = Item
}
