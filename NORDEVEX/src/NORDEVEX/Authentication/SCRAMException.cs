using System;

namespace NORDEVEX.Authentication
{
	/// <summary>
	/// Exception that represents a SCRAM authentication failure. May include a <see cref="SCRAMError"/> value.
	/// </summary>
	public class SCRAMException : Exception
	{
		/// <summary>
		/// Gets a <see cref="SCRAMError"/> that represents the reason that the SCRAM authentication failed. 
		/// If the authentication failure reason isn't known then <see cref="SCRAMError.Other_Error"/> will be set.
		/// </summary>
		public SCRAMError ErrorCode { private set; get; }

		/// <summary>
		/// Maps each SCRAMError to the text used as the exception message. A value outside the enum
		/// falls through to the default branch and is formatted into the text with its number,
		/// instead of throwing.
		/// </summary>
		private static string SCRAMErrorMessage(SCRAMError errorCode) { 
			switch (errorCode) {
				case SCRAMError.Channel_Binding_Not_Supported:
					return "Channel binding is not supported";
				case SCRAMError.Channel_Bindings_Dont_Match:
					return "Channel binding doesn't match";
				case SCRAMError.Extensions_Not_Supported:
					return "The extension is not supported";
				case SCRAMError.Invalid_Encoding:
					return "Invalid encoding";
				case SCRAMError.Invalid_Proof:
					return "Invalid proof";
				case SCRAMError.Invalid_UserName_Encoding:
					return "Invalid user name encoding";
				case SCRAMError.No_Resources:
					return "No resources on server";
				case SCRAMError.Other_Error:
					return "Other error";
				case SCRAMError.Server_Does_Not_Support_Channel_Binding:
					return "Server doesn't support channel binding";
				case SCRAMError.Unknown_User:
					return "Unknown user name";
				case SCRAMError.Unsupported_Channel_Binding_Type:
					return "Unsupported channel binding type";
				default:
					// Reached only for an undefined value cast to SCRAMError. A new enum member
					// without its own case here gets this generic text as its message.
					return "(Unknown SCRAMError: {0})".FormatWith(errorCode);
			}
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="SCRAMException"/> class with specified SCRAMError.
        /// </summary>
        /// <param name="errorCode"><see cref="SCRAMError"/> to use.</param>
        public SCRAMException(SCRAMError errorCode)
			: base(SCRAMErrorMessage(errorCode)) {
            // The error code is stored so the failure reason is known beyond the message text.
            this.ErrorCode = errorCode;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="SCRAMException"/> class with a specified error message.
        /// </summary>
        /// <param name="errorMessage">The message that describes the error.</param>
        public SCRAMException(string errorMessage) : base(errorMessage) {
            // A free-text message gives no specific reason, so the code falls back to Other_Error,
            // which the enum reserves for everything else.
            this.ErrorCode = SCRAMError.Other_Error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCRAMException"/> class with a specified inner exception.
        /// </summary>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public SCRAMException(Exception innerException) : base("An exception occured (see inner exception)", innerException) {
            // The message points to the inner exception, which carries the actual cause.
            this.ErrorCode = SCRAMError.Other_Error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCRAMException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public SCRAMException(string message, Exception innerException) : base(message, innerException) {
            this.ErrorCode = SCRAMError.Other_Error;
        }
    }
}
