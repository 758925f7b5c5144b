/*
 * Turns a (status, message, data) tuple into a browser download through BlazorDownloadFile, or
 * shows the message through the error handler when status is false. The handler is taken from the
 * accessor once, at construction, and the constructor throws if it or the download service is
 * null.
 */
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Services;

public class DownloadFileService
{
    private readonly IBlazorDownloadFileService _blazorDownloadFileService;
    private ErrorHandler _errorHandler;

    public DownloadFileService(IBlazorDownloadFileService blazorDownloadFileService, IErrorHandlerAccessor errorHandlerAccessor)
    {
        ArgumentNullException.ThrowIfNull(_blazorDownloadFileService = blazorDownloadFileService, nameof(blazorDownloadFileService));
        ArgumentNullException.ThrowIfNull(_errorHandler = errorHandlerAccessor.ErrorHandler, nameof(errorHandlerAccessor.ErrorHandler));
    }

    public async Task DownloadFileFromResponse((bool status, string message, byte[] data) response, string fileName = "Default name")
    {
        if (response.status)
        {
            var dataString = response.data;
            var value       = dataString;

            // ".pdf" is always appended, so "Report" downloads as "Report.pdf".
            await _blazorDownloadFileService.DownloadFile(fileName + ".pdf", value, CancellationToken.None, "application/octet-stream");
        }
        else
        {
            _errorHandler.ShowErrorMessage(response.message);
        }
    }
}
