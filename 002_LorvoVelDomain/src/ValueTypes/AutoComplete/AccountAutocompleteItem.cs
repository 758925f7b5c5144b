/*
 * Autocomplete entry for an account. Its display text is internalId and shortName joined by a
 * space, untrimmed, and an optional department id is kept alongside.
 */
namespace LorvoVel.Domain.ValueTypes.AutoComplete
{
    public class AccountAutocompleteItem : Autocomplete.AutocompleteItem
    {
        public int? DepartmentId { get; }

        public AccountAutocompleteItem(int id, string internalId, string shortName, int? departmentId = null) : base(id, $"{internalId} {shortName}")
        {
            DepartmentId = departmentId;
        }
    }
}
