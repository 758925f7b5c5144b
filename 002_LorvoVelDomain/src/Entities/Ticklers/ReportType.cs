/*
 * Reports a tickler can send to its recipients; the list is stored as a table, so the record
 * holds only an id and a name.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Ticklers;

public record ReportType(int Id, string Name) : LookupEntityBase(Id, Name, DefaultCode, "SYS");
