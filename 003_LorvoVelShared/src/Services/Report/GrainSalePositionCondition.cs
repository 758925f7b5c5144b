/*
 * Immutable grain sale position filter with a required account; a null farm becomes 0, a null
 * start the first day of 1900, and a null end DateTime.Today.
 */
namespace LorvoVel.Shared.Services.Report;

public class GrainSalePositionCondition
{
    public GrainSalePositionCondition(int? departmentId, int accountId, int? farmId, int? cropYear, DateTime? startDate, DateTime? endDate)
    {
        DepartmentId = departmentId;
        AccountId = accountId;
        // With 0 stored here, FarmId cannot tell an omitted farm apart from an explicit 0.
        FarmId = farmId ?? 0;
        CropYear = cropYear;
        StartDate = startDate ?? new DateTime(1900, 01, 01);
        EndDate = endDate ?? DateTime.Today;
    }

    public int? DepartmentId { get; }
    public int AccountId { get; }
    public int FarmId { get; }
    public int? CropYear { get; }
    public DateTime StartDate { get; }
    public DateTime EndDate { get; }
}
