/*
 * Holds expense and payment factors for one department and year, optionally for one officer, and
 * exposes them to auditing through IAuditableEntity. Factors change through UpdateFactors.
 * CopyForOfficer produces an id-less copy tied to another officer, and CreateEmpty builds a zeroed
 * record.
 */
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.Users;
using System.Collections.Generic;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Budgeting;

public class BudgetFactor : DepartmentEntityBase, IAuditableEntity
{
    /// <summary>
    /// Always null, so auditing gets no extra tracked properties from this entity.
    /// </summary>
    public ICollection<string>? AdditionalTrackedProperties { get; } = null;

    public BudgetFactor(int departmentId,
                        int? officerId,
                        int budgetYear,
                        double cropOperatingExpenses,
                        double otherOperatingExpenses,
                        double governmentPayments,
                        double realEstateTaxes)
    {
        DepartmentId = departmentId;
        OfficerId = officerId;
        BudgetYear = budgetYear;
        CropOperatingExpenses = cropOperatingExpenses;
        OtherOperatingExpenses = otherOperatingExpenses;
        GovernmentPayments = governmentPayments;
        RealEstateTaxes = realEstateTaxes;
    }

    protected BudgetFactor()
    {
    }

    public int? OfficerId { get; private set; }
    public User? Officer { get; private set; }
    public int BudgetYear { get; private set; }
    public double CropOperatingExpenses { get; private set; }
    public double OtherOperatingExpenses { get; private set; }
    public double GovernmentPayments { get; private set; }
    public double RealEstateTaxes { get; private set; }

    /// <summary>
    /// A null argument keeps the current value, so a caller changes only what it passes:
    /// UpdateFactors(governmentPayments: 5) leaves the other three unchanged. A factor can still be
    /// set to zero by passing 0 explicitly.
    /// </summary>
    public void UpdateFactors(double? cropOperatingExpenses = null,
                              double? otherOperatingExpenses = null,
                              double? governmentPayments = null,
                              double? realEstateTaxes = null)
    {
        CropOperatingExpenses = cropOperatingExpenses ?? CropOperatingExpenses;
        OtherOperatingExpenses = otherOperatingExpenses ?? OtherOperatingExpenses;
        GovernmentPayments = governmentPayments ?? GovernmentPayments;
        RealEstateTaxes = realEstateTaxes ?? RealEstateTaxes;
    }

    public BudgetFactor CopyForOfficer(int officerId)
    {
        var budgetFactor = this.CloneWithoutId();
        // Clears the officer navigation so that the copy does not point at a different user than
        // its new OfficerId.
        budgetFactor.Officer = null;
        budgetFactor.OfficerId = officerId;
        return budgetFactor;
    }

    /// <summary>
    /// The taxYear argument becomes BudgetYear, and all four factors start at 0.
    /// </summary>
    public static BudgetFactor CreateEmpty(int departmentId, int? officerId, int taxYear) =>
        new BudgetFactor(departmentId, officerId, taxYear, 0D, 0D, 0D, 0D);
    
    string IAuditableEntity.Name => "BudgetFactor";
    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    int? IAuditableEntity.GLAccountId => null;
    /// <summary>
    /// Audit details are this entity's primitive properties, gathered by the shared extension.
    /// </summary>
    IDictionary<string, dynamic?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
}
