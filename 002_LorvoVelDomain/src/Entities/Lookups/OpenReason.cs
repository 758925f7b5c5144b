/*
 * Reasons a farm or account is opened. The list is kept as an editable system table, so the
 * record carries only an id, a name and an enabled flag; code and owner are fixed.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record OpenReason(int Id, string Name, bool Enabled = true)
    : LookupEntityWithEnable(Id, Name, Enabled, DefaultCode, Const.SYS), IAuditableEntity;
