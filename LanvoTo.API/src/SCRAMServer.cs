namespace LanvoTo.API
{
    using System;
    using System.Threading.Tasks;
    using System.Net.Http;
    using NORDEVEX.Authentication;
    using LanvoTo.API.Web;

    /// <summary>
    /// Provides a <see cref="SCRAMServer"/> object that facilitates client authentication.
    /// </summary>
    public class SCRAMServer: ISCRAMServer
    {
        /// <summary>
        /// Initializes a new <see cref="SCRAMServer"/> object that uses the specified <see cref="IClientSettings"/>.
        /// </summary>
        /// <param name="settings">The <see cref="IClientSettings"/> used during authentication.</param>
        /// <param name="requestManager">The web requests manager to use.</param>
        /// <exception cref="ArgumentNullException">The supplied settings or request manager is a null reference.</exception>
        /// <exception cref="ArgumentException">The SSL Base Address isn't set on the supplied <paramref name="settings"/>.</exception>
        public SCRAMServer( IClientSettings settings,
                            IWebRequestManager requestManager )
        {
            settings.ThrowIfNull( "settings" );
            requestManager.ThrowIfNull( "requestManager" );
            // Runs after the null checks, so the predicate never sees a null settings object.
            // Sign-in is refused up front when no SSL base address is configured.
            settings.ThrowIf( s => s.SSLBaseAddress == null, "settings", "The settings' SSLBaseAddress must be set for sign-in to be supported" );

            Settings = settings;
            RequestManager = requestManager;
        }

        /// <summary>
        /// Gets the <see cref="IClientSettings"/> used during authentication.
        /// </summary>
        public IClientSettings Settings { get; private set; }

        /// <summary>
        /// Gets <see cref="IWebRequestManager"/> used in the current <see cref="SCRAMServer"/> object.
        /// </summary>
        public IWebRequestManager RequestManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Accepts the client's first <see cref="SCRAMAuth"/> message.
        /// </summary>
        /// <param name="clientFirstMessage">The <see cref="SCRAMAuth"/> message sent by the client.</param>
        /// <returns>The server's first response message.</returns>
        /// <seealso cref="ISCRAMServer.AcceptClientFirst(string)"/>
        public string AcceptClientFirst( string clientFirstMessage )
        {
            // The ISCRAMServer methods return strings, so this blocks on the asynchronous request
            // until the server's first message arrives.
            Task<SCRAMAuth> task = RequestManager.Send<SCRAMAuth, SCRAMAuth>( WebRequestParameters.Create<SCRAMAuth>( "auth/candidate/first",
                                                                                                                       HttpMethod.Post,
                                                                                                                       Settings,
                                                                                                                       new SCRAMAuth()
                                                                                                                       {
                                                                                                                           Message = clientFirstMessage
                                                                                                                       },
                                                                                                                       true ) );

            // Throws when the request fails, so Result below is read only for a completed request.
            WaitForSCRAMTask( task );

            return task.Result.Message;
        }

        /// <summary>
        /// Accepts the client's final <see cref="SCRAMAuth"/> message.
        /// </summary>
        /// <param name="clientFinalMessage">The <see cref="SCRAMAuth"/> message sent by the client.</param>
        /// <returns>The server's final response message.</returns>
        /// <seealso cref="ISCRAMServer.AcceptClientFinal(string)"/>
        public string AcceptClientFinal( string clientFinalMessage )
        {
            // Same blocking pattern as AcceptClientFirst, posting the client's final message to
            // the final endpoint.
            Task<SCRAMAuth> task = RequestManager.Send<SCRAMAuth, SCRAMAuth>( WebRequestParameters.Create<SCRAMAuth>( "auth/candidate/final",
                                                                                                                       HttpMethod.Post,
                                                                                                                       Settings,
                                                                                                                       new SCRAMAuth()
                                                                                                                       {
                                                                                                                           Message = clientFinalMessage
                                                                                                                       },
                                                                                                                       true ) );
            WaitForSCRAMTask( task );

            return task.Result.Message;
        }

        /// <summary>
        /// Blocks until the task finishes and reshapes its failure for synchronous callers.
        /// </summary>
        private static void WaitForSCRAMTask( Task<SCRAMAuth> task )
        {
            try
            {
                task.Wait();
            }
            catch( AggregateException exceptions )
            {
                // Flatten unwraps nested AggregateExceptions. An APIRequestFailedException is
                // rethrown on its own so callers can catch it by type. Returning false for any
                // other exception makes Handle throw a new AggregateException that holds those
                // exceptions.
                exceptions.Flatten().Handle( ex =>
                {
                    if( ex is APIRequestFailedException )
                        throw ex;

                    return false;
                } );
            }
        }
    }
}
