using System;
using System.Net;

namespace Veltalia.SocialApi
{
    /// <summary>
    /// A failed REST request: the HTTP status and the server's error code.
    /// </summary>
    public class RestException : Exception
    {
        public class ErrorBody
        {
            public string code;
            public string message;
        }

        private HttpStatusCode _statusCode;
        private RestErrorCode _errorCode;

        public RestException(HttpStatusCode statusCode, RestErrorCode errorCode, string message)
            : base(message)
        {
            _statusCode = statusCode;
            _errorCode = errorCode;
        }

        public HttpStatusCode StatusCode { get { return _statusCode; } }

        public RestErrorCode ErrorCode { get { return _errorCode; } }

        public override string ToString()
        {
            return "RestException " + (int)_statusCode + " " + _errorCode + ": " + Message;
        }
    }
}
