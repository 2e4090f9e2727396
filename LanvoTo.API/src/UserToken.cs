/*
 * Holds a user's name, session token and issue time as a data contract; the public constructor
 * rejects blank names or tokens, and ClientMessageHandler appends Token after the API token.
 */
using System;
using System.Runtime.Serialization;

namespace LanvoTo.API
{
	[DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
	public class UserToken
	{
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

		[DataMember]
		public string UserName { get; private set; }
		[DataMember]
		public string Token { get; private set; }
		[DataMember]
		public DateTime IssuedUtc { get; private set; }
	}
}
