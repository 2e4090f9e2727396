using System;

namespace LanvoTo.API
{
	public class UserToken
	{
		/// <summary>
		/// Leaves every property unset. The public constructor rejects a blank name or token.
		/// </summary>
		internal UserToken()
		{
		}

		public UserToken (string userName, string token, DateTime issuedUtc)
		{
			userName.ThrowIfWhitespaceOrNull ("userName");
			token.ThrowIfWhitespaceOrNull ("token");

			UserName = userName;
			Token = token;
			IssuedUtc = issuedUtc;
		}

		public string UserName { get; private set; }
		public string Token { get; private set; }
		public DateTime IssuedUtc { get; private set; }
	}
}
