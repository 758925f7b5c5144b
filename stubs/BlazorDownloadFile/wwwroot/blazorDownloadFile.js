// Stand-in for the BlazorDownloadFile package, written for this project: saves bytes as a browser download.
export function downloadFile(fileName, bytes, contentType) {
    const url = URL.createObjectURL(new Blob([bytes], { type: contentType }));
    const link = document.createElement("a");
    link.href = url;
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
}
