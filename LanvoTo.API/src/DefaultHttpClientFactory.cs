/*
 * Builds HttpClient instances for outgoing requests: CreateClient asks the overridable
 * CreateMessageHandler for a handler, wraps it in a client that disposes the handler with itself,
 * and sets the timeout from the request parameters.
 */
using System.Net.Http;
using LanvoTo.API.Web;

namespace LanvoTo.API
{
    public class DefaultHttpClientFactory : IHttpClientFactory
    {
        public static readonly DefaultHttpClientFactory Default = new DefaultHttpClientFactory();

        public virtual HttpClient CreateClient(WebRequestParameters parameters)
        {
            var handler = this.CreateMessageHandler(parameters);
            if(handler != null)
            {
                return new HttpClient(handler, disposeHandler: true)
                {
                    Timeout = parameters.RequestTimeout,
                };
            }
            else
            {
                // Reached only when an override of CreateMessageHandler returns null, so the
                // client falls back to the platform's default handler.
                return new HttpClient()
                {
                    Timeout = parameters.RequestTimeout,
                };
            }
        }

        protected virtual HttpMessageHandler CreateMessageHandler(WebRequestParameters parameters)
        {
            return new ClientMessageHandler(parameters.EnableCompression);
        }
    }
}
