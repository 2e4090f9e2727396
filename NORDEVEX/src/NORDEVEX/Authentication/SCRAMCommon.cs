using System;
using System.Linq;
using System.Security.Cryptography;

namespace NORDEVEX.Authentication {
	/// <summary>
	/// Parts of the SCRAM mechanism (RFC 5802) that do not depend on the side of the exchange.
	/// </summary>
	public static class SCRAMCommon {
		/// <summary>
		/// Prefix of every SCRAM mechanism name, such as "SCRAM-SHA-256".
		/// </summary>
		private const string MechanismPrefix = "SCRAM-";

		/// <summary>
		/// Outcome of a successful authentication exchange.
		/// </summary>
		public class SCRAMState {
			/// <summary>
			/// Gets the name of the user that authenticated.
			/// </summary>
			public string UserName { get; internal set; }

			/// <summary>
			/// Gets the iteration count the server asked for.
			/// </summary>
			public int Iterations { get; internal set; }

			/// <summary>
			/// Gets the salted password, which a later exchange with the same salt and iteration count may reuse.
			/// </summary>
			public byte[] SaltedPassword { get; internal set; }
		}

		/// <summary>
		/// Gets the hash algorithm that a mechanism name names, for example SHA256 for "SCRAM-SHA-256".
		/// </summary>
		/// <param name="mechanismName">Name of the SCRAM mechanism.</param>
		/// <returns>The hash algorithm used for both H() and HMAC().</returns>
		/// <exception cref="ArgumentException">Thrown when the name is not a SCRAM mechanism name.</exception>
		public static HashAlgorithmName GetHashAlgorithmName(string mechanismName) {
			mechanismName.ThrowIfWhitespaceOrNull("mechanismName");
			mechanismName.ThrowIf(m => !m.StartsWith(MechanismPrefix, StringComparison.OrdinalIgnoreCase) || m.Length == MechanismPrefix.Length, "mechanismName", "Not a SCRAM mechanism name");

			// "SCRAM-SHA-256" gives "SHA256", the framework's name for SHA-256.
			return new HashAlgorithmName(mechanismName.Substring(MechanismPrefix.Length).Replace("-", string.Empty).ToUpperInvariant());
		}

		/// <summary>
		/// Escapes a user name for the "n=" attribute: ',' becomes "=2C" and '=' becomes "=3D".
		/// </summary>
		/// <param name="userName">User name to escape.</param>
		/// <returns>The escaped user name.</returns>
		public static string EscapeUserName(string userName) {
			userName.ThrowIfNull("userName");
			// '=' goes first, so the '=' of "=2C" is not escaped again.
			return userName.Replace("=", "=3D").Replace(",", "=2C");
		}

		/// <summary>
		/// Parses a message from the server, turning an "e=" attribute into a <see cref="SCRAMException"/>.
		/// </summary>
		/// <param name="message">Message received from the server.</param>
		/// <returns>The message's attributes.</returns>
		/// <exception cref="SCRAMException">Thrown when the message is not well formed or reports an error.</exception>
		public static SCRAMMessageExtensions ParseServerMessage(string message) {
			SCRAMMessageExtensions attributes;
			try {
				attributes = SCRAMMessageExtensions.Parse(message);
			}
			catch (ArgumentException) {
				throw new SCRAMException(SCRAMError.Invalid_Encoding);
			}

			string error = attributes.FirstOrDefault(kvp => kvp.Key == "e").Value;
			if (error != null)
				throw new SCRAMException(ToSCRAMError(error));

			return attributes;
		}

		/// <summary>
		/// Maps a server-error value of RFC 5802, such as "invalid-proof", to its <see cref="SCRAMError"/>.
		/// </summary>
		/// <param name="serverError">Value of the "e=" attribute.</param>
		/// <returns>The matching error, or <see cref="SCRAMError.Other_Error"/> for any other value.</returns>
		public static SCRAMError ToSCRAMError(string serverError) {
			serverError.ThrowIfNull("serverError");
			string name = serverError.Replace('-', '_');
			foreach (SCRAMError error in Enum.GetValues<SCRAMError>()) {
				if (error.ToString().Equals(name, StringComparison.OrdinalIgnoreCase))
					return error;
			}
			return SCRAMError.Other_Error;
		}
	}
}
