using System;
using Microsoft.AspNetCore.Http;

namespace Melronor.Host
{
    /// <summary>
    /// Studio AI-provider helpers used by StudioWeb and StudioTasks.
    /// </summary>
    public static partial class StudioProvider
    {
        /// <summary>
        /// The request reached the host over HTTPS, directly or through a proxy that says so in
        /// X-Forwarded-Proto.
        /// </summary>
        internal static bool isSecureRequest(HttpContext ctx) =>
            ctx.Request.IsHttps
            || string.Equals(ctx.Request.Headers["X-Forwarded-Proto"].ToString().Split(',')[0].Trim(), "https", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The endpoint is Anthropic's own HTTPS API host on the default port.
        /// </summary>
        public static bool isOfficialAnthropicEndpoint(Uri endpoint) =>
            endpoint != null
            && endpoint.IsAbsoluteUri
            && string.Equals(endpoint.Scheme, Uri.UriSchemeHttps, StringComparison.Ordinal)
            && string.Equals(endpoint.Host, "api.anthropic.com", StringComparison.OrdinalIgnoreCase)
            && endpoint.IsDefaultPort;
    }
}
