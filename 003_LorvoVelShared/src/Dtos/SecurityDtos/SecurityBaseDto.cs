/*
 * Describes a security for an optional department: names, internal id, type, GL account and
 * optional income GL account. It also carries an optional crop year and maturity date, a unit
 * price and maximum price, descriptions and an active flag.
 */
using System;

namespace LorvoVel.Shared.Dtos.SecurityDtos;

public class SecurityBaseDto
{
    public int Id { get; set; }
    public int? DepartmentId { get; set; }
    public string Name { get; set; }
    public string ShortName { get; set; }
    public string InternalId { get; set; }
    public int TypeId { get; set; }
    public int GLAccountId { get; set; }
    public int? IncomeGLAccountId { get; set; }
    public short? CropYear { get; set; }
    public decimal UnitPrice { get; set; }
    public DateTime? MaturityDate { get; set; }
    public string SecurityDescription { get; set; }
    public string UnitDescription { get; set; }
    public decimal MaxPrice { get; set; }
    public bool IsActive { get; set; }
}
