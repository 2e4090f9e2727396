namespace LanvoTo.API
{
    using System;
    using System.Threading;
    using NORDEVEX;
    using NORDEVEX.Authentication;

    /// <summary>
    /// Provides a specialized client that supports the SCRAM authentication protocol.
    /// </summary>
    public class SCRAMCandidateClient: SCRAMClient
    {
        /// <summary>
        /// Handlers receive the user name, iteration count and salted password of a completed
        /// sign-in, so the stretched password can be stored and reused later.
        /// </summary>
        internal delegate void LoginSuccessfulHandler( object sender, StoredPassword password );

        private LoginSuccessfulHandler loginSuccessful;

        internal event LoginSuccessfulHandler LoginSuccessful
        {
            add
            {
                LoginSuccessfulHandler currentHandler, newHandler;

                // Lock-free add: delegates are immutable, so a combined copy is built and swapped
                // in only if no other thread replaced the field in between; otherwise the loop
                // retries with the newer value.
                do
                {
                    currentHandler = loginSuccessful;
                    newHandler = (LoginSuccessfulHandler)Delegate.Combine( currentHandler, value );
                } while( Interlocked.CompareExchange( ref loginSuccessful, newHandler, currentHandler ) != currentHandler );
            }

            remove
            {
                LoginSuccessfulHandler currentHandler, newHandler;

                // Same retry loop as add. Removing a handler that was never subscribed leaves the
                // list unchanged.
                do
                {
                    currentHandler = loginSuccessful;
                    newHandler = (LoginSuccessfulHandler)Delegate.Remove( currentHandler, value );
                } while( Interlocked.CompareExchange( ref loginSuccessful,
                                                      newHandler,
                                                      currentHandler ) != currentHandler );
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IClientSettings"/> used by the current <see cref="SCRAMCandidateClient"/>.
        /// </summary>
        public IClientSettings Settings
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new <see cref="SCRAMCandidateClient"/> object.
        /// </summary>
        /// <param name="settings">The <see cref="IClientSettings"/> used by the current <see cref="SCRAMCandidateClient"/>.</param>
        public SCRAMCandidateClient( IClientSettings settings ):
            base( new RFC2898PasswordGenerator( "HMACSHA256", 20000, 50000 ), "SCRAM-SHA-256", 2048 )
        {
            settings.ThrowIfNull( "clientSettings" );

            Settings = settings;
        }

        #region SCRAMClient members

        /// <summary>
        /// Generates the Salted Password for the authentication exchange.
        /// </summary>
        /// <param name="userName">The name of the user initiating authentication.</param>
        /// <param name="salt">The salt value from the server.</param>
        /// <param name="iterations">The number of iterations to use.</param>
        /// <returns>The salted password.</returns>
        protected override byte[] GenerateSaltedPassword( string userName, string clearPassword, string salt, int iterations )
        {
            // Read once so the checks and the returned value use the same stored password.
            StoredPassword userPassword = Settings.UserPassword;

            // Reuse skips the costly key stretching. It only happens when no password is entered,
            // the user name matches exactly (ordinal, case-sensitive) and the iteration count
            // equals the one requested.
            if( clearPassword == null && userPassword != null && userPassword.UserName.Equals( userName ) && userPassword.Iterations == iterations)
                return userPassword.Stretched;

            return base.GenerateSaltedPassword( userName, clearPassword, salt, iterations );
        }

        protected override void OnSuccessfulLogin( SCRAMCommon.SCRAMState state )
        {
            // Handlers run before the base handling. Each gets a new StoredPassword that a later
            // GenerateSaltedPassword call can match.
            if( loginSuccessful != null )
            {
                loginSuccessful( this, new StoredPassword( state.UserName, state.Iterations, state.SaltedPassword ) );
            }

            base.OnSuccessfulLogin( state );
        }

        #endregion
    }
}
