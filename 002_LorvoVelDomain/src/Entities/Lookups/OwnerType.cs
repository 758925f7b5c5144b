/*
 * Kinds of account owner, kept as an editable system table of id, name and enabled flag.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record OwnerType(int Id, string Name, bool Enabled = true)
    : LookupEntityWithEnable(Id, Name, Enabled, DefaultCode, Const.SYS), IAuditableEntity;
