/*
 * Holds prior-year budget amounts and an average computed once in the constructor. Missing years
 * count as 0 and the sum is divided by numberOfBudgetYears, so 100, 200 and null over 2 years give
 * 150.
 */
namespace LorvoVel.Domain.Entities.Budgeting;

public class BudgetHistoryInfo
{
    public BudgetHistoryInfo(decimal? priorYear1, decimal? priorYear2, decimal? priorYear3, int numberOfBudgetYears)
    {
        PriorYear1 = priorYear1;
        PriorYear2 = priorYear2;
        PriorYear3 = priorYear3;

        // Skipping a zero count avoids a decimal divide-by-zero exception and leaves the average
        // at 0, which is also what Empty() produces.
        if (numberOfBudgetYears != 0)
        {
            ThreeYearsAvg = ((priorYear1 ?? 0) + (priorYear2 ?? 0) + (priorYear3 ?? 0)) / numberOfBudgetYears;
        }
    }

    public decimal? PriorYear1 { get; private set; }
    public decimal? PriorYear2 { get; private set; }
    public decimal? PriorYear3 { get; private set; }

    public decimal ThreeYearsAvg { get; private set; }

    public static BudgetHistoryInfo Empty() => new(null, null, null, 1);
}
