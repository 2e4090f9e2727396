/*
 * Runs sign-in and transport tests against a job board service started in-process on a loopback
 * port. An xUnit class fixture shares that service with every test in the class. The tests sign in
 * over SCRAM with the client classes and check which service errors become which exception types.
 * A bare TCP listener that never answers shows that a request with content is retried once after a
 * timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using LanvoTo.API;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using NORDEVEX.Authentication;
using Xunit;

namespace Tests.LanvoToAPI
{
    /// <summary>
    /// The job board stand-in, started once for the class on a free loopback port.
    /// </summary>
    public sealed class JobBoardServiceFixture : IDisposable
    {
        public readonly WebApplication App;
        public readonly Uri Address;

        public JobBoardServiceFixture()
        {
            // Port 0 lets the operating system pick a free port. The token given here is the one
            // the client settings below must send.
            App = JobBoardService.Service.Build(new[] { "--token", "api-token", "--user", "ann:secret", "--urls", "http://127.0.0.1:0" });
            App.Start();
            // The address is read after Start, because only the started app knows which port was
            // bound. A trailing slash is then appended.
            Address = new Uri(App.Urls.First() + "/");
        }

        public void Dispose()
        {
            // Blocks until the host has stopped.
            App.StopAsync().Wait();
        }
    }

    public class SignInTests : IClassFixture<JobBoardServiceFixture>
    {
        readonly ClientSettings Settings;
        readonly SCRAMServer Server;

        /// <summary>
        /// xUnit builds a new instance of this class for each test, so these fields are fresh every
        /// time while the service is shared.
        /// </summary>
        public SignInTests(JobBoardServiceFixture service)
        {
            Settings = new ClientSettings("api-token", false, TimeSpan.FromDays(1), service.Address, service.Address);
            Server = new SCRAMServer(Settings, new HttpRequestMessageManager());
            // Each test starts with no stored password.
            Settings.UserPassword = null;
        }

        [Fact]
        public void SignIn_SucceedsOnlyForAKnownUserWithItsPassword()
        {
            var client = new SCRAMCandidateClient(Settings);

            // One client instance serves all three attempts. A wrong password and an unknown user
            // fail with different SCRAM error texts.
            client.Authenticate(Server, "ann", "secret");
            Assert.Equal("Invalid proof", Assert.Throws<SCRAMException>(() => client.Authenticate(Server, "ann", "wrong")).Message);
            Assert.Equal("Unknown user name", Assert.Throws<SCRAMException>(() => client.Authenticate(Server, "bob", "secret")).Message);
        }

        [Fact]
        public void SignIn_ReusesTheStoredPassword()
        {
            var client = new SCRAMCandidateClient(Settings);
            // The success event hands over the password object, which is kept in the settings so
            // that later sign-ins can use it.
            client.LoginSuccessful += (sender, password) => Settings.UserPassword = password;
            try
            {
                // With no stored password, a missing clear password fails.
                Assert.IsType<ArgumentNullException>(Assert.Throws<SCRAMException>(() => client.Authenticate(Server, "ann", null)).InnerException);

                client.Authenticate(Server, "ann", "secret");
                Assert.Equal("ann", Settings.UserPassword.UserName);
                // A stored password does not override a wrong clear one. The explicit password is
                // used, so the attempt fails.
                Assert.Equal("Invalid proof", Assert.Throws<SCRAMException>(() => client.Authenticate(Server, "ann", "wrong")).Message);
                // With the password stored, a null clear password now succeeds.
                client.Authenticate(Server, "ann", null);
            }
            finally
            {
                // Clears the stored password even if an assert above fails.
                Settings.UserPassword = null;
            }
        }

        [Fact]
        public void ServiceErrors_BecomeTypedExceptions()
        {
            // Settings with a token the service does not accept make the first SCRAM step fail
            // with an authentication exception.
            var wrongToken = new SCRAMServer(Settings.Clone(apiToken: "wrong-token"), new HttpRequestMessageManager());
            Assert.Throws<APIAuthenticationRequiredException>(() => wrongToken.AcceptClientFirst("n,,n=ann,r=abc"));

            // An empty client-first message is refused as a bad request that carries validation
            // errors.
            var badRequest = Assert.Throws<BadAPIRequestException>(() => Server.AcceptClientFirst(string.Empty));
            Assert.NotNull(badRequest.ValidationErrors);

            // Wait wraps the failure in an AggregateException. Its inner not-found exception keeps
            // the response, whose request id must be known rather than UnknownRequestID.
            var notFound = Assert.Throws<AggregateException>(() => new HttpRequestMessageManager().Send<NoContent>(new WebRequestParameters("no/such/path", HttpMethod.Get, Settings)).Wait());
            var response = Assert.IsType<APINotFoundException>(notFound.InnerException).Response;
            Assert.NotEqual(HttpResponseMessageExtensions.UnknownRequestID, response.GetRequestID());
        }

        [Fact]
        public async Task SendWithContent_TriesOnceMoreAfterATimeout()
        {
            // The listener on a free loopback port accepts connections but never answers. Every
            // request therefore runs into the one-second timeout set below.
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var accepted = new List<TcpClient>();
            var accepting = Task.Run(async () =>
            {
                // Up to three connections are counted, so a second retry would show up as a count
                // of three.
                while (accepted.Count < 3)
                    accepted.Add(await listener.AcceptTcpClientAsync());
            });
            try
            {
                var address = new Uri("http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/");
                var settings = new ClientSettings("api-token", false, TimeSpan.FromDays(1), address, address, defaultRequestTimeout: TimeSpan.FromSeconds(1));
                var parameters = WebRequestParameters.Create("auth/candidate/first", HttpMethod.Post, settings, new SCRAMAuth { Message = "n,,n=ann,r=abc" });

                var failure = await Assert.ThrowsAsync<APIRequestFailedException>(() => new HttpRequestMessageManager().Send<SCRAMAuth, SCRAMAuth>(parameters));

                // The last timeout surfaces as a TaskCanceledException inside the failure. Two
                // accepted connections mean one first try and exactly one retry.
                Assert.IsType<TaskCanceledException>(failure.InnerException);
                Assert.Equal(2, accepted.Count);
            }
            finally
            {
                // Stopping the listener also ends the pending accept in the loop task.
                listener.Stop();
                accepted.ForEach(c => c.Dispose());
            }
        }
    }
}
