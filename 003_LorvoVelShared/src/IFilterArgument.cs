namespace LorvoVel.Shared
{
    /// <summary>
    /// A filter value that JsonObjectConverter writes as the plain value it wraps.
    /// </summary>
    public interface IFilterArgument
    {
        object FilterValue { get; }
    }
}
