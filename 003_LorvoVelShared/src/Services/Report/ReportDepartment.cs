/*
 * Immutable pair of department id and name, passed as arrays in the fee-rate conditions.
 */
namespace LorvoVel.Shared.Services.Report;

public class ReportDepartment
{
    public int Id { get; }
    public string Name { get; }

    public ReportDepartment(int id, string name)
    {
        Id = id;
        Name = name;
    }
}
