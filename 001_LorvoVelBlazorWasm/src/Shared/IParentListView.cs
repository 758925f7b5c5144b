/*
 * List view contract for rebinding, clearing filters and setting the page, which by default does
 * nothing.
 */
namespace LorvoVel.BlazorWasm.Shared
{
    public interface IParentListView : IView
    {
        void GridRebind();

        void ClearAllFilters();

        public void SetCurrentPage(int page) { }
    }
}
