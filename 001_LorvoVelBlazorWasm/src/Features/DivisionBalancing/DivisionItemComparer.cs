/*
 * Orders division items with null first. Rows not manually created come before manual ones, and
 * rows within each group are ordered by ordinal Name comparison.
 */
namespace LorvoVel.BlazorWasm.Features.DivisionBalancing;

public class DivisionItemComparer : IComparer<IDivisionItem>
{
    public int Compare(IDivisionItem? x, IDivisionItem? y)
    {
        if (ReferenceEquals(x, y))
        {
            return 0;
        }

        if (y is null)
        {
            return 1;
        }

        if (x is null)
        {
            return -1;
        }

        if (x.IsManuallyCreated && y.IsManuallyCreated)
        {
            return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
        }

        if (!x.IsManuallyCreated && !y.IsManuallyCreated)
        {
            return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
        }

        // Mixed case: for example, a manual x against a non-manual y returns 1, placing x after y.
        return x.IsManuallyCreated ? 1 : -1;
    }
}
