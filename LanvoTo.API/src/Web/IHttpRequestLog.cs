/*
 * Declares hooks for logging outgoing requests, their responses, and APIRequestFailedException
 * failures.
 */
using System.Net.Http;

namespace LanvoTo.API.Web
{
    public interface IHttpRequestLog
    {
        void LogRequest(HttpRequestMessage request);
        void LogResponse(HttpResponseMessage response);
        void LogException(APIRequestFailedException exception);
    }
}
