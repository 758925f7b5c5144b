/*
 * One changed field of an audit log entry (its old and new value), or the raw data of an OFAC check.
 */
namespace LorvoVel.Shared.Dtos.Admin;

public class LogDetailsItem
{
    public string FieldName { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public string RawData { get; set; }
}
