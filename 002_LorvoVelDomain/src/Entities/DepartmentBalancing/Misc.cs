namespace LorvoVel.Domain.Entities.DepartmentBalancing;

/// <summary>
/// Fee group whose Total is subtracted from ending cash.
/// </summary>
public class Misc
{
    public decimal AutoFees { get; set; }
    public decimal ManualFees { get; set; }
    public decimal Total => AutoFees + ManualFees;
}
