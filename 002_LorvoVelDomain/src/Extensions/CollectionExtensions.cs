/*
 * Removes and adds collection items by entity id or by predicate. Each method first checks its
 * arguments with NotNull, so a null list, item or predicate throws ArgumentNullException.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Extensions
{
    public static class CollectionExtensions
    {
        public static void RemoveEntity<T>(this ICollection<T> list, T item)
            where T : IEntity<int>
        {
            RemoveEntity<T, int>(list, item);
        }

        public static void RemoveEntity<T, TKey>(this ICollection<T> list, T item)
            where T : IEntity<TKey>
        {
            list.NotNull(nameof(list));
            // Single throws when no element, or more than one element, has the item's id. The
            // element found in the list is removed, not the argument, so a different instance with
            // the same id still works.
            var itemInList = list.Single(x => x.Id!.Equals(item.Id));
            list.Remove(itemInList);
        }

        public static bool RemoveIfExists<T>(this ICollection<T> list, Func<T, bool> predicate, bool isSingle = true)
        {
            list.NotNull(nameof(list));
            predicate.NotNull(nameof(predicate));
            // Matches are copied into a list before any removal, so the collection is not changed
            // while the predicate query is still being enumerated.
            var itemsToDelete = list.Where(predicate).ToList();

            if (isSingle)
            {
                // SingleOrDefault throws if more than one element matches. With no match, nothing
                // is removed.
                var item = itemsToDelete.SingleOrDefault();
                if (item is not null)
                {
                    list.Remove(item);
                }
            }
            else
            {
                foreach (var item in itemsToDelete)
                {
                    list.Remove(item);
                }
            }
            return itemsToDelete.Any();
        }

        public static bool AddIfMissing<T>(this ICollection<T> list, T item, Func<T, bool> predicate)
        {
            list.NotNull(nameof(list));
            item.NotNull(nameof(item));
            predicate.NotNull(nameof(predicate));
            // The predicate is tested against the existing elements, not against the new item. Any
            // match means nothing is added and false is returned.
            var alreadyExists = list.Where(predicate).ToList().Any();
            if (alreadyExists)
            {
                return false;
            }

            list.Add(item);
            return true;
        }
    }

}
