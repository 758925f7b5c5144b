// The JavaScript functions the app invokes through IJSRuntime.

// Clicks the first element the CSS selector finds (a grid's toolbar button, say).
function clickButton(selector) {
    document.querySelector(selector)?.click();
}

// Scrolls the element with this id, or found by this selector, into view.
function scrollToElement(element) {
    (document.getElementById(element) ?? document.querySelector(element))?.scrollIntoView({ behavior: "smooth", block: "center" });
}

// Selects the text of the input with this id, or found by this selector.
function selectText(element) {
    (document.getElementById(element) ?? document.querySelector(element))?.select?.();
}

// Calls OnUserInactive on the .NET object once the user has done nothing for timeout milliseconds.
function addUserIdleListener(dotNetObject, timeout) {
    let timer;
    const restart = () => {
        clearTimeout(timer);
        timer = setTimeout(() => dotNetObject.invokeMethodAsync("OnUserInactive"), timeout);
    };
    ["mousemove", "mousedown", "keydown", "scroll", "touchstart"].forEach(e => document.addEventListener(e, restart, { passive: true }));
    restart();
    return "";
}
