/*
 * Which GL accounts a GL account search offers.
 */
namespace LorvoVel.Shared.Dtos.AutocompleteDtos;

public enum GlAccountFilters
{
    Account,
}
