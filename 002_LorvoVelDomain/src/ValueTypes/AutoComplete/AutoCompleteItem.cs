/*
 * Base autocomplete entry of an id and display text. DisplayValue has a protected setter, so
 * subclasses can replace the text that this constructor built.
 */
namespace LorvoVel.Domain.ValueTypes.Autocomplete
{
    public class AutocompleteItem
    {
        public AutocompleteItem(int id, string displayValue)
        {
            Id = id;
            DisplayValue = displayValue;
        }

        public int Id { get; }
        public string DisplayValue { get; protected set; }
    }
}
