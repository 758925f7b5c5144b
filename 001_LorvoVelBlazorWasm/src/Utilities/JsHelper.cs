/*
 * Thin wrapper over IJSRuntime that calls the page's scrollToElement and selectText JavaScript
 * functions, skipping the call when the element argument is null or empty.
 */
using Microsoft.JSInterop;

namespace LorvoVel.BlazorWasm.Utilities;

public class JSHelper
{
    private readonly IJSRuntime _js;

    public JSHelper(IJSRuntime js)
    {
        _js = js;
    }

    public async ValueTask ScrollToElement(string element)
    {
        if (!string.IsNullOrEmpty(element))
        {
            await _js.InvokeVoidAsync("scrollToElement", element);
        }
    }

    public async Task SelectText(string element)
    {
        if (!string.IsNullOrEmpty(element))
        {
            await _js.InvokeVoidAsync("selectText", element);
        }
    }
}
