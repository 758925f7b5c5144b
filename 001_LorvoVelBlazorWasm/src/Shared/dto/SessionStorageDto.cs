/*
 * Session-storage payload carrying an access token.
 */
using System.Text.Json.Serialization;

namespace LorvoVel.BlazorWasm.Shared.dto
{
    public class SessionStorageDto
    {
        /// <summary>
        /// Maps the JSON key "access_token".
        /// </summary>
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; } = null!;
    }
}
