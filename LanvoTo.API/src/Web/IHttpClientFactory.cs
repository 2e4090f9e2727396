/*
 * Declares building an HttpClient configured from a WebRequestParameters object.
 */
using System.Net.Http;

namespace LanvoTo.API.Web
{
    public interface IHttpClientFactory
    {
        HttpClient CreateClient(WebRequestParameters parameters);
    }
}
