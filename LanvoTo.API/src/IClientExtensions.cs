/*
 * Adds a single-job overload that checks its arguments and forwards a one-element array to the
 * client's GetApplicationForm.
 */
using NORDEVEX;
using System;
using System.Threading.Tasks;

namespace LanvoTo.API {
	public static class IClientExtensions {
		public static Task<JobApplicationForm> GetApplicationForm ( this IClient client, string jobID ) {
			client.ThrowIfNull ( "client" );
			jobID.ThrowIfWhitespaceOrNull ( "jobID" );

			return client.GetApplicationForm ( new [] { jobID } );
		}
	}
}
