using System;
using LanvoTo.API;
using NORDEVEX.Authentication;

namespace Example
{
	/// <summary>
	/// Signs a candidate in to the job board service, then tries a wrong password.
	/// Usage: Example &lt;service url&gt; &lt;api token&gt; &lt;user name&gt; &lt;password&gt;
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 4)
			{
				Console.Error.WriteLine("Usage: Example <service url> <api token> <user name> <password>");
				return 2;
			}

			var service = new Uri(args[0]);
			var settings = new ClientSettings(args[1], false, TimeSpan.FromDays(1), service, service);
			var server = new SCRAMServer(settings, new HttpRequestMessageManager());
			var client = new SCRAMCandidateClient(settings);

			try
			{
				client.Authenticate(server, args[2], args[3]);
				Console.WriteLine("Signed in as {0}", args[2]);
			}
			catch (SCRAMException ex)
			{
				Console.WriteLine("Sign-in refused: {0}", ex.Message);
				return 1;
			}

			try
			{
				client.Authenticate(server, args[2], args[3] + "-wrong");
				Console.WriteLine("Signed in with a wrong password");
				return 1;
			}
			catch (SCRAMException ex)
			{
				Console.WriteLine("Wrong password refused: {0}", ex.Message);
			}
			return 0;
		}
	}
}
