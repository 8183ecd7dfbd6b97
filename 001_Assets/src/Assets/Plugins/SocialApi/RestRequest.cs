using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    /// <summary>
    /// A request to the Social API server: subclasses give the Uri, the method and the body, and read the response.
    /// Execute() sends it synchronously (the client calls it from its worker thread) and throws RestException on failure.
    /// </summary>
    internal abstract class RestRequest
    {
        /// <summary>
        /// The base URL of the server (ClientSettings.Server), set by the client before it sends requests.
        /// </summary>
        public static string Server;

        private static readonly HttpClient _http = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };

        protected abstract string Uri { get; }

        protected abstract HttpMethod Method { get; }

        protected virtual String ContentType
        {
            get { return "application/json"; }
        }

        protected virtual byte[] GetRequestBody()
        {
            return null;
        }

        protected abstract void ReadResponseBody(Stream responseStream);

        protected virtual void AddHeaders(HttpRequestMessage request)
        {
        }

        protected string BuildQueryString(Dictionary<string, string> queryMap)
        {
            var query = new StringBuilder();
            foreach (var pair in queryMap)
            {
                query.Append(query.Length == 0 ? "?" : "&");
                query.Append(System.Uri.EscapeDataString(pair.Key)).Append('=').Append(System.Uri.EscapeDataString(pair.Value));
            }
            return query.ToString();
        }

        protected void Execute()
        {
            var request = new HttpRequestMessage(new System.Net.Http.HttpMethod(Method.ToString()), Server.TrimEnd('/') + Uri);
            byte[] body = GetRequestBody();
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(ContentType);
            }
            AddHeaders(request);

            HttpResponseMessage response;
            try
            {
                response = _http.Send(request);
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is IOException)
            {
                // the server can't be reached: a temporary condition, as when it answers 503
                throw new RestException(HttpStatusCode.ServiceUnavailable, RestErrorCode.None, e.Message);
            }

            using (response)
            {
                if (response.StatusCode == HttpStatusCode.NotModified)
                    return;

                Stream responseStream = response.Content.ReadAsStream();
                if (!response.IsSuccessStatusCode)
                    throw _ReadError(response.StatusCode, responseStream);

                ReadResponseBody(responseStream);
            }
        }

        private static RestException _ReadError(HttpStatusCode statusCode, Stream responseStream)
        {
            RestException.ErrorBody error = null;
            try
            {
                error = new JsonReader(responseStream).Deserialize<RestException.ErrorBody>();
            }
            catch (Exception) { }

            RestErrorCode code = RestErrorCode.None;
            if (error == null || error.code == null || !Enum.TryParse(error.code, out code))
                code = RestErrorCode.None;

            return new RestException(statusCode, code, error != null ? error.message : statusCode.ToString());
        }
    }
}
