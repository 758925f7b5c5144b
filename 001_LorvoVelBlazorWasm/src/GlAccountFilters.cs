/*
 * Which GL accounts a GL account autocomplete offers; sent to the autocomplete endpoint as its
 * glAccountFilter parameter.
 */
namespace LorvoVel.BlazorWasm;

public enum GlAccountFilters
{
    Account
}
