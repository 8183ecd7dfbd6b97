using System;
using System.Net.Http;

namespace Veltalia.SocialApi
{
    /// <summary>
    /// A request made within a session: it sends the session key given by CreateSessionRequest.
    /// </summary>
    internal abstract class AuthenticatedRestRequest : RestRequest
    {
        public const string SessionKeyHeader = "X-Session-Key";

        public string SessionKey;

        /// <summary>
        /// The header is left off while SessionKey is null, so the request is sent without a
        /// session.
        /// </summary>
        protected override void AddHeaders(HttpRequestMessage request)
        {
            if (this.SessionKey != null)
                request.Headers.Add(SessionKeyHeader, this.SessionKey);
        }
    }
}
