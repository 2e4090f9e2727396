// Part of the stand-in for the job board web service: the server side of SCRAM-SHA-256 (RFC 5802),
// without channel binding.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace JobBoardService
{
	/// <summary>
	/// Signs users in with SCRAM-SHA-256; each user has a random salt string and an iteration count.
	/// </summary>
	public class SCRAMAuthority
	{
		private const int Iterations = 4096;

		private static readonly Regex ClientFirstRegex = new Regex("^([ny],,)(n=([^,]*),r=([^,]+))$");
		private static readonly Regex ClientFinalRegex = new Regex("^(c=([^,]*),r=([^,]+)),p=([^,]+)$");

		private class User
		{
			public string Salt;
			public byte[] StoredKey;
			public byte[] ServerKey;
		}

		/// <summary>
		/// What the final step needs of the first, kept by the exchange's nonce.
		/// </summary>
		private class Exchange
		{
			public User User;
			public string GS2Header;
			public string ClientFirstBare;
			public string ServerFirst;
		}

		private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
		private readonly ConcurrentDictionary<string, Exchange> _exchanges = new ConcurrentDictionary<string, Exchange>();

		/// <param name="passwords">Each user's password, by user name.</param>
		public SCRAMAuthority(IDictionary<string, string> passwords)
		{
			foreach (var password in passwords)
			{
				var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
				var saltedPassword = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password.Value), Encoding.UTF8.GetBytes(salt), Iterations, HashAlgorithmName.SHA256, 32);
				_users[password.Key] = new User
				{
					Salt = salt,
					StoredKey = SHA256.HashData(HMACSHA256.HashData(saltedPassword, Encoding.UTF8.GetBytes("Client Key"))),
					ServerKey = HMACSHA256.HashData(saltedPassword, Encoding.UTF8.GetBytes("Server Key"))
				};
			}
		}

		/// <summary>
		/// Answers a client-first message with the server-first message, or an "e=" error.
		/// </summary>
		public string AcceptClientFirst(string clientFirst)
		{
			var match = ClientFirstRegex.Match(clientFirst);
			if (!match.Success)
				return "e=invalid-encoding";

			var userName = match.Groups[3].Value.Replace("=2C", ",").Replace("=3D", "=");
			if (!_users.TryGetValue(userName, out var user))
				return "e=unknown-user";

			var nonce = match.Groups[4].Value + Convert.ToBase64String(RandomNumberGenerator.GetBytes(18));
			var serverFirst = "r=" + nonce + ",s=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Salt)) + ",i=" + Iterations;
			_exchanges[nonce] = new Exchange { User = user, GS2Header = match.Groups[1].Value, ClientFirstBare = match.Groups[2].Value, ServerFirst = serverFirst };
			return serverFirst;
		}

		/// <summary>
		/// Checks the client's proof and answers with the server's signature, or an "e=" error.
		/// </summary>
		public string AcceptClientFinal(string clientFinal)
		{
			var match = ClientFinalRegex.Match(clientFinal);
			if (!match.Success)
				return "e=invalid-encoding";
			if (!_exchanges.TryRemove(match.Groups[3].Value, out var exchange))
				return "e=other-error";
			if (match.Groups[2].Value != Convert.ToBase64String(Encoding.UTF8.GetBytes(exchange.GS2Header)))
				return "e=channel-bindings-dont-match";

			byte[] proof;
			try
			{
				proof = Convert.FromBase64String(match.Groups[4].Value);
			}
			catch (FormatException)
			{
				return "e=invalid-encoding";
			}

			var authMessage = Encoding.UTF8.GetBytes(exchange.ClientFirstBare + "," + exchange.ServerFirst + "," + match.Groups[1].Value);
			// ClientKey = ClientProof XOR ClientSignature; its hash must be the stored key.
			var clientKey = HMACSHA256.HashData(exchange.User.StoredKey, authMessage);
			if (proof.Length != clientKey.Length)
				return "e=invalid-proof";
			for (int i = 0; i < clientKey.Length; i++)
				clientKey[i] ^= proof[i];
			if (!CryptographicOperations.FixedTimeEquals(SHA256.HashData(clientKey), exchange.User.StoredKey))
				return "e=invalid-proof";

			return "v=" + Convert.ToBase64String(HMACSHA256.HashData(exchange.User.ServerKey, authMessage));
		}
	}
}
