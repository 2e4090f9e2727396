using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace NORDEVEX.Authentication {
	/// <summary>
	/// Client side of the SCRAM mechanism (RFC 5802), without channel binding.
	/// </summary>
	public class SCRAMClient {
		/// <summary>
		/// GS2 header of a client that does not support channel binding.
		/// </summary>
		private const string GS2Header = "n,,";

		private readonly ISecurePasswordGenerator _passwordGenerator;
		private readonly HashAlgorithmName _hashAlgorithm;
		private readonly int _minIterations;

		/// <summary>
		/// Initializes a new instance of the <see cref="SCRAMClient"/> class.
		/// </summary>
		/// <param name="passwordGenerator">Generator of the salted password.</param>
		/// <param name="mechanismName">Name of the mechanism, such as "SCRAM-SHA-256", which names the hash.</param>
		/// <param name="minIterations">The least iteration count the client accepts from the server.</param>
		public SCRAMClient(ISecurePasswordGenerator passwordGenerator, string mechanismName, int minIterations) {
			passwordGenerator.ThrowIfNull("passwordGenerator");
			minIterations.ThrowOutOfRangeIf(i => i <= 0, "minIterations", "Value must be greater than zero");

			_hashAlgorithm = SCRAMCommon.GetHashAlgorithmName(mechanismName);
			_passwordGenerator = passwordGenerator;
			_minIterations = minIterations;
		}

		/// <summary>
		/// Authenticates a user with the server.
		/// </summary>
		/// <param name="server">The server to authenticate with.</param>
		/// <param name="userName">Name of the user.</param>
		/// <param name="clearPassword">The user's password; a derived class may do without it.</param>
		/// <exception cref="SCRAMException">Thrown when the authentication fails.</exception>
		public void Authenticate(ISCRAMServer server, string userName, string clearPassword) {
			server.ThrowIfNull("server");
			userName.ThrowIfWhitespaceOrNull("userName");

			string clientNonce = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
			string clientFirstBare = "n={0},r={1}".FormatWith(SCRAMCommon.EscapeUserName(userName), clientNonce);

			string serverFirst = server.AcceptClientFirst(GS2Header + clientFirstBare);
			SCRAMMessageExtensions serverFirstAttributes = SCRAMCommon.ParseServerMessage(serverFirst);

			string nonce;
			string salt;
			int iterations;
			try {
				nonce = serverFirstAttributes["r"];
				salt = Encoding.UTF8.GetString(Convert.FromBase64String(serverFirstAttributes["s"]));
				iterations = int.Parse(serverFirstAttributes["i"], NumberStyles.None, CultureInfo.InvariantCulture);
			}
			catch (Exception ex) when (ex is KeyNotFoundException || ex is FormatException || ex is OverflowException) {
				throw new SCRAMException(SCRAMError.Invalid_Encoding);
			}

			if (!nonce.StartsWith(clientNonce, StringComparison.Ordinal))
				throw new SCRAMException("The server's nonce does not begin with the client's nonce");
			if (iterations < _minIterations)
				throw new SCRAMException("The server's iteration count ({0}) is less than the least accepted ({1})".FormatWith(iterations, _minIterations));

			byte[] saltedPassword;
			try {
				saltedPassword = GenerateSaltedPassword(userName, clearPassword, salt, iterations);
			}
			catch (ArgumentException ex) {
				throw new SCRAMException(ex);
			}

			string clientFinalWithoutProof = "c={0},r={1}".FormatWith(Convert.ToBase64String(Encoding.UTF8.GetBytes(GS2Header)), nonce);
			byte[] authMessage = Encoding.UTF8.GetBytes("{0},{1},{2}".FormatWith(clientFirstBare, serverFirst, clientFinalWithoutProof));

			byte[] clientKey = CryptographicOperations.HmacData(_hashAlgorithm, saltedPassword, Encoding.UTF8.GetBytes("Client Key"));
			byte[] storedKey = CryptographicOperations.HashData(_hashAlgorithm, clientKey);
			byte[] proof = CryptographicOperations.HmacData(_hashAlgorithm, storedKey, authMessage);
			for (int i = 0; i < proof.Length; i++)
				proof[i] ^= clientKey[i];

			string serverFinal = server.AcceptClientFinal("{0},p={1}".FormatWith(clientFinalWithoutProof, Convert.ToBase64String(proof)));
			SCRAMMessageExtensions serverFinalAttributes = SCRAMCommon.ParseServerMessage(serverFinal);

			byte[] serverKey = CryptographicOperations.HmacData(_hashAlgorithm, saltedPassword, Encoding.UTF8.GetBytes("Server Key"));
			string serverSignature = Convert.ToBase64String(CryptographicOperations.HmacData(_hashAlgorithm, serverKey, authMessage));
			string verifier;
			try {
				verifier = serverFinalAttributes["v"];
			}
			catch (KeyNotFoundException) {
				throw new SCRAMException(SCRAMError.Invalid_Encoding);
			}
			if (!verifier.Equals(serverSignature, StringComparison.Ordinal))
				throw new SCRAMException(SCRAMError.Invalid_Proof);

			OnSuccessfulLogin(new SCRAMCommon.SCRAMState {
				UserName = userName,
				Iterations = iterations,
				SaltedPassword = saltedPassword
			});
		}

		/// <summary>
		/// Generates the salted password with the password generator.
		/// </summary>
		/// <param name="userName">Name of the user.</param>
		/// <param name="clearPassword">The user's password.</param>
		/// <param name="salt">The salt the server sent.</param>
		/// <param name="iterations">The iteration count the server sent.</param>
		/// <returns>The salted password.</returns>
		protected virtual byte[] GenerateSaltedPassword(string userName, string clearPassword, string salt, int iterations) {
			return _passwordGenerator.GeneratePassword(clearPassword, salt, iterations);
		}

		/// <summary>
		/// Called once the server's signature is verified.
		/// </summary>
		/// <param name="state">Outcome of the exchange.</param>
		protected virtual void OnSuccessfulLogin(SCRAMCommon.SCRAMState state) {
		}
	}
}
