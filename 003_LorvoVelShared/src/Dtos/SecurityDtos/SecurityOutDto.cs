/*
 * Outbound security that adds a display name and expands the department, type and both GL account
 * ids into objects.
 */
using System;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.Shared.Dtos.SecurityDtos;

public class SecurityOutDto : SecurityBaseDto
{
    public string DisplayName { get; set; }
    public BankDto Department { get; set; }
    public LookupWithEnableDto Type { get; set; }
    public GLAccountOutDto GLAccount { get; set; }
    public GLAccountOutDto IncomeGLAccount { get; set; }
}
