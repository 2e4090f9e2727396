/*
 * Checks how HttpRequestMessageManager turns response status codes into results or exceptions. The
 * fake factory gives each request a new HttpClient over StatusHandler, so the relative path of a
 * request, such as 429 resolved against the settings' base address, is the status code it gets
 * back.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanvoTo.API;
using LanvoTo.API.Web;
using NSubstitute;
using Xunit;

namespace Tests.LanvoToAPI
{
    public class HttpRequestMessageManagerTests
    {
        /// <summary>
        /// Answers each request with the status code that ends its path.
        /// </summary>
        class StatusHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // For the path /429 the segments are / and 429, so the last one parses to 429.
                var code = int.Parse(request.RequestUri.Segments.Last());
                var response = new HttpResponseMessage((HttpStatusCode)code) { RequestMessage = request };
                if (code == 429)
                    response.Content = new StringContent("<QuotaExceeded xmlns=\"" + GlobalConstants.WEB_NAMESPACE + "\"/>");
                return Task.FromResult(response);
            }
        }

        readonly IHttpRequestLog Log = Substitute.For<IHttpRequestLog>();
        readonly HttpRequestMessageManager Manager;
        readonly ClientSettings Settings = new ClientSettings("token", false, TimeSpan.FromDays(1), new Uri("http://api.example/"), new Uri("https://api.example/"));

        public HttpRequestMessageManagerTests()
        {
            var factory = Substitute.For<LanvoTo.API.Web.IHttpClientFactory>();
            factory.CreateClient(Arg.Any<WebRequestParameters>()).Returns(_ => new HttpClient(new StatusHandler()));
            Manager = new HttpRequestMessageManager(Log, factory);
        }

        [Fact]
        public async Task DefaultHandlers_MapStatusCodesToExceptions()
        {
            var quota = await Assert.ThrowsAsync<APIQuotaExceededException>(() => Manager.Send<NoContent>(new WebRequestParameters("429", HttpMethod.Get, Settings)));
            Assert.NotNull(quota.Quota);
            // The manager hands the quota exception to the request log once.
            Log.Received(1).LogException(quota);

            // Any other error status goes to the default handler.
            var error = await Assert.ThrowsAsync<APIRequestException>(() => Manager.Send<NoContent>(new WebRequestParameters("500", HttpMethod.Get, Settings)));
            // The message must hold the status name, InternalServerError for 500.
            Assert.Contains("InternalServerError", error.Message);
        }

        [Fact]
        public async Task CallersHandler_GivesTheResult()
        {
            // No default handler is given. One caller's handler covers 409 and 410, and its result
            // becomes the value Send returns.
            var handlers = new ResponseStatusCodeHandlers(null, HandleResponse.Codes(409, 410).With((r, h) => Task.FromResult("handled " + (int)r.StatusCode)));

            Assert.Equal("handled 410", await Manager.Send<string>(new WebRequestParameters("410", HttpMethod.Get, Settings, errorHandlers: handlers)));
            // A 204 is a success and none of the handled codes, and it gives NoContent.Value.
            Assert.Equal(NoContent.Value, await Manager.Send<NoContent>(new WebRequestParameters("204", HttpMethod.Get, Settings, errorHandlers: handlers)));
            // With no default handler, a status no handler holds fails as EnsureSuccessStatusCode does.
            await Assert.ThrowsAsync<HttpRequestException>(() => Manager.Send<string>(new WebRequestParameters("500", HttpMethod.Get, Settings, errorHandlers: handlers)));
        }
    }
}
