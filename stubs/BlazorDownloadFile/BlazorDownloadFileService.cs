// Stand-in for the BlazorDownloadFile package, written for this project: the download service the app injects.
using Microsoft.JSInterop;

namespace BlazorDownloadFile;

public interface IBlazorDownloadFileService
{
    Task DownloadFile(string fileName, byte[] bytes, CancellationToken cancellationToken, string contentType = "application/octet-stream");
}

public class BlazorDownloadFileService(IJSRuntime jsRuntime) : IBlazorDownloadFileService
{
    private IJSObjectReference _module;

    public async Task DownloadFile(string fileName, byte[] bytes, CancellationToken cancellationToken, string contentType = "application/octet-stream")
    {
        _module ??= await jsRuntime.InvokeAsync<IJSObjectReference>("import", cancellationToken, "./_content/BlazorDownloadFile/blazorDownloadFile.js");
        await _module.InvokeVoidAsync("downloadFile", cancellationToken, fileName, bytes ?? [], contentType);
    }
}
