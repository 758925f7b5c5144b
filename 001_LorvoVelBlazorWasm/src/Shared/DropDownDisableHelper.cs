/*
 * Keeps disabled lookup entries from being picked in Telerik drop-down and multi-select lists.
 * Item-render handlers give entries whose Enabled is false the k-disabled CSS class. Change
 * handlers write a selection into the view model only when the matching entry is enabled. They
 * find that entry in a lookup list on the model, located by property name through reflection.
 */
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Shared
{
    public static class DropDownDisableHelper
    {
        public static void OnDropDownItemRender<T>(DropDownListItemRenderEventArgs<T> args) where T : ILookupWithEnableDto
        {
            if (args.Item is ILookupWithEnableDto value)
            {
                if (!value.Enabled)
                {
                    args.Class = "k-disabled";
                }
            }
        }

        public static void OnMultiSelectItemRender<T>(MultiSelectItemRenderEventArgs<T> args) where T : LookupWithEnableDto
        {
            if (args.Item is LookupWithEnableDto value)
            {
                if (!value.Enabled)
                {
                    args.Class = "k-disabled";
                }
            }
        }

        /// <summary>
        /// valueId must be a boxed int because it is cast directly. The id is written only if
        /// lookupName names a List&lt;LookupWithEnableDto&gt; holding an enabled entry with that
        /// id; otherwise the model is left unchanged.
        /// </summary>
        public static void OnDropDownChange<T>(this T viewModel, object valueId, string valuePropertyPath, string lookupName)
        {
            if (viewModel == null || valueId == null)
            {
                return;
            }
            var valueIdInt = (int)valueId;
            if ((viewModel.GetType().GetProperty(lookupName)?.GetValue(viewModel) as List<LookupWithEnableDto>)?.FirstOrDefault(x => x.Id == valueIdInt)?.Enabled == true)
            {
                viewModel.SetNestedPropertyValue(valuePropertyPath, (int)valueId);
            }
        }

        public static void OnMultiSelectChange<TModel>(TModel viewModel, object valueIds, string valuePropertyPath, string lookupName)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            // Missing or disabled ids are dropped, so picking 3 and 5 with 5 disabled stores [3],
            // replacing the whole target list.
            var selectedIds = (valueIds as List<int>)
                .Select(id => (viewModel.GetPropertyValue(lookupName) as List<LookupWithEnableDto>)?.FirstOrDefault(x => x.Id == id))
                .Where(x => x != null && x.Enabled)
                .Select(x => x.Id)
                .ToList();
            viewModel.SetNestedPropertyValue(valuePropertyPath, selectedIds);
        }
    }
}
