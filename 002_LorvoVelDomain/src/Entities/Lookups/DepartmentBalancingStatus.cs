/*
 * Fixed states for a department's balancing, with the code set to DefaultCode and the owner set to
 * "SYS".
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record DepartmentBalancingStatus(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS")
{
    public static readonly DepartmentBalancingStatus Unsubmitted = new(1, "Unsubmitted");

    public static readonly DepartmentBalancingStatus Submitted = new(2, "Submitted");

    /// <summary>
    /// The display name "Re-Opened" is hyphenated, while the member name is not.
    /// </summary>
    public static readonly DepartmentBalancingStatus ReOpened = new(3, "Re-Opened");
}
