/*
 * Holds one HttpClient, passed in at construction and never replaced, as the service's only state.
 */

namespace LorvoVel.BlazorWasm.Utilities
{
    /// <summary>
    /// Provides HTTP access to the server backend.
    /// </summary>
    public class HTTPClientBackendService
    {
        private readonly HttpClient _httpClient;

        public HTTPClientBackendService(HttpClient httpClient)
        {
            // Kept as given; this class neither creates nor disposes it.
            _httpClient = httpClient;
        }
    }
}
