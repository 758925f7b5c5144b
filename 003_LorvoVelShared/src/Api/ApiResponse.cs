namespace LorvoVel.Shared.Api;

/// <summary>
/// The envelope of every API answer: Code 1 is success, any other code an error described by
/// Messages.
/// </summary>
public record ApiResponse
{
    public int Code { get; set; } = ApiResponseCode.Success;
    public List<ApiMessage> Messages { get; set; } = new();
}

public record ApiResponse<T> : ApiResponse
{
    public T Data { get; set; }
}

/// <summary>
/// A message of an answer; Type is the notice colour it shows with ("error", "warning", "success").
/// </summary>
public record ApiMessage(string Message, string Type);
