using NORDEVEX;
using System;

namespace LanvoTo.API {
	public static class IClientSettingsExtensions {
		/// <summary>
		/// Determines whether the user is signed in.
		/// </summary>
		/// <param name="settings">The target <see cref="IClientSettings"/></param>
		public static bool IsSignedIn ( this IClientSettings settings ) {
			settings.ThrowIfNull ( "settings" );

			// Freshness already checks the token for null, so this null check repeats that guard.
			return settings.UserToken != null && UserTokenIsFresh ( settings );
		}

		/// <summary>
		/// Determines whether the user's currently issued user token is still valid.
		/// </summary>
		/// <param name="settings">The target <see cref="IClientSettings"/></param>
		public static bool UserTokenIsFresh ( this IClientSettings settings ) {
			settings.ThrowIfNull ( "settings" );

			// Age is measured in UTC from issue time; for example, a token issued 50 minutes ago
			// with a 60-minute max age is fresh, and one issued exactly 60 minutes ago is not.
			return settings.UserToken != null && DateTime.UtcNow - settings.UserToken.IssuedUtc < settings.UserTokenMaxAge;
		}

		/// <summary>
		/// Creates an absolute uri from the base URI.
		/// </summary>
		public static Uri GetAbsoluteUri ( this IClientSettings settings, string relative, bool isSecureOperation = false ) {
			settings.ThrowIfNull ( "settings" );
			relative.ThrowIfNull ( "relative" );

			// The SSL base address is used whenever the settings force SSL, whatever the caller
			// passes.
			return new Uri ( settings.AlwaysSSL || isSecureOperation ? settings.SSLBaseAddress : settings.BaseAddress, relative );
		}
	}
}
