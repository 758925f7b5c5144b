/*
 * Holds a list of autocomplete entries together with a total count that is given separately from
 * Items.Count, so the two can differ. Empty is one instance per TItem, built by the protected
 * constructor with an empty list and a count of 0.
 */
namespace LorvoVel.Domain.ValueTypes.Autocomplete
{
    public class AutocompleteItems<TItem> where TItem : AutocompleteItem
    {
        public AutocompleteItems(IList<TItem> items, int totalItemsCount)
        {
            Items = items;
            TotalItemsCount = totalItemsCount;
        }

        protected AutocompleteItems()
        {
            Items = new List<TItem>();
            TotalItemsCount = 0;
        }

        public static AutocompleteItems<TItem> Empty = new AutocompleteItems<TItem>();

        public IList<TItem> Items { get; }
        public int TotalItemsCount { get; }
    }
}
