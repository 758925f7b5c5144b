/*
 * Base for HTTP API clients: holds the shared HttpClient, the "/api/v1" route prefix, and an error
 * handler taken from the accessor when constructed.
 */
using System.Net.Http;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Api;

public abstract class ApiService
{
    protected const string ApiPathPrefix = "/api/v1";

    protected readonly HttpClient HttpClient;

    public ErrorHandler ErrorHandler { get; set; }

    protected ApiService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor)
    {
        HttpClient = httpClient;
        ErrorHandler = errorHandlerAccessor.ErrorHandler;
    }
}
