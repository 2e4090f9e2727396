namespace NORDEVEX.Authentication
{
	/// <summary>
	/// Known error codes returned from SCRAM authentication mechanism.
	/// </summary>
	public enum SCRAMError {
		/// <summary>
		/// Invalid encoding.
		/// </summary>
		/// <remarks>
		/// Invalid encoding.
		/// </remarks>
		Invalid_Encoding,
		/// <summary>
		/// Extensions not supported.
		/// </summary>
		/// <remarks>
		/// Recipient does not support the extensions supplied.
		/// </remarks>
		Extensions_Not_Supported,
		/// <summary>
		/// Invalid proof.
		/// </summary>
		/// <remarks>
		/// Invalid proof. User is not who they say they are.
		/// </remarks>
		Invalid_Proof,
		/// <summary>
		///  Channel bindings supplied by were not valid.
		/// </summary>
		/// <remarks>
		/// Supplied channel binding data does not correspond to both sides of the authentication protocol.
		/// If the channel binding value is transmitted by the client, the receiving entity MUST verify that
		/// the data it passes matches the data the client passed. If the client's data does not match, the
		/// authentication exchange has been compromised and MUST be aborted.
		/// </remarks>
		Channel_Bindings_Dont_Match,
		/// <summary>
		/// No support for channel binding.
		/// </summary>
		/// <remarks>
		/// The receiving entity does not support channel binding.
		/// </remarks>
		Server_Does_Not_Support_Channel_Binding,
		/// <summary>
		/// Channel binding is not supported.
		/// </summary>
		/// <remarks>
		/// A SCRAM client authenticating with a SCRAM server that indicates that it does not support
		/// channel binding MUST NOT use server-name-plus mechanism variations.
		/// </remarks>
		Channel_Binding_Not_Supported,
		/// <summary>
		/// Unsupported channel binding type. 
		/// </summary>
		/// <remarks>
		/// The receiving entity anticipated a different channel binding type that was selected.
		/// </remarks>
		Unsupported_Channel_Binding_Type,
		/// <summary>
		/// Unknown user specified.
		/// </summary>
		/// <remarks>
		/// Unknown user.
		/// </remarks>
		Unknown_User,
		/// <summary>
		/// Username encoding is invalid.
		/// </summary>
		/// <remarks>
		/// Username encoding is invalid.
		/// </remarks>
		Invalid_UserName_Encoding,
		/// <summary>
		/// General resource problem.
		/// </summary>
		/// <remarks>
		/// Could be a password hashing operation happening on an overloaded server, or a memory/disk issue.
		/// </remarks>
		No_Resources,
		/// <summary>
		/// Other error
		/// </summary>
		/// <remarks>
		/// No other error indicated in the specification, so used for everything else.
		/// </remarks>
		Other_Error
	}
}
