// Stand-in for Telerik UI for Blazor: saves an exported grid file as a browser download.
export function saveFile(name, base64, mime) {
    const link = document.createElement('a');
    link.href = `data:${mime};base64,${base64}`;
    link.download = name;
    document.body.appendChild(link);
    link.click();
    link.remove();
}
