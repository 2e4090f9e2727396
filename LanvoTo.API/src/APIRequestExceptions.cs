using System;
using System.Net.Http;

namespace LanvoTo.API
{
    /// <summary>
    /// A request to the service failed: it could not be sent, or the service answered with an error.
    /// </summary>
    public class APIRequestFailedException : Exception
    {
        /// <summary>
        /// Null when no response was received.
        /// </summary>
        public HttpResponseMessage Response { get; private set; }

        public HttpRequestMessage Request { get; private set; }

        public APIRequestFailedException(HttpResponseMessage response, HttpRequestMessage request, Exception innerException)
            : this(response, request, "The request to the API failed (see inner exception)", innerException)
        {
        }

        protected APIRequestFailedException(HttpResponseMessage response, HttpRequestMessage request, string message, Exception innerException)
            : base(message, innerException)
        {
            Response = response;
            Request = request;
        }
    }

    /// <summary>
    /// The service answered a request with an error status.
    /// </summary>
    public class APIRequestException : APIRequestFailedException
    {
        public APIRequestException(HttpResponseMessage response, string message = null)
            : base(response, response?.RequestMessage, message ?? "The API answered with status code {0}".FormatWith(response?.StatusCode), null)
        {
        }
    }

    /// <summary>
    /// The service refused the API or user token (401).
    /// </summary>
    public class APIAuthenticationRequiredException : APIRequestException
    {
        public APIAuthenticationRequiredException(HttpResponseMessage response)
            : base(response)
        {
        }
    }

    /// <summary>
    /// The service forbade the request (403).
    /// </summary>
    public class APIRequestForbiddenException : APIRequestException
    {
        public APIRequestForbiddenException(HttpResponseMessage response)
            : base(response)
        {
        }
    }

    /// <summary>
    /// The service has nothing at the requested address (404).
    /// </summary>
    public class APINotFoundException : APIRequestException
    {
        public APINotFoundException(HttpResponseMessage response)
            : base(response)
        {
        }
    }

    /// <summary>
    /// The caller has used up its quota of requests (429).
    /// </summary>
    public class APIQuotaExceededException : APIRequestException
    {
        /// <summary>
        /// Null when the service sent no quota details.
        /// </summary>
        public QuotaExceeded Quota { get; private set; }

        public APIQuotaExceededException(HttpResponseMessage response, string message = null, QuotaExceeded quota = null)
            : base(response, message)
        {
            Quota = quota;
        }
    }
}
