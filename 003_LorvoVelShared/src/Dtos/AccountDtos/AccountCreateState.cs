/*
 * How far an account has come through the account wizard: Draft before its first step, then the
 * index of each wizard step. BasicInformation, Operators and TaxableAcreages are the names the
 * review page uses for the Details, FarmOperators and AccountServices steps.
 */
namespace LorvoVel.Shared.Dtos.AccountDtos;

public enum AccountCreateState
{
    Draft = -1,
    Details = 0,
    Owners = 1,
    InterestedParties = 2,
    Farms = 3,
    FarmOperators = 4,
    AccountServices = 5,
    Ticklers = 6,
    FeeSchedule = 7,
    Review = 8,
    BasicInformation = Details,
    Operators = FarmOperators,
    TaxableAcreages = AccountServices
}
