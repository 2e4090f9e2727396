// Stand-in for the job board web service, which can't be had here: an ASP.NET Core program on
// loopback that checks the API token and signs candidates in with SCRAM-SHA-256
// (auth/candidate/first and auth/candidate/final), reading and writing the service's XML itself.
// Usage: --token <api token> --user <name>:<password> [--user ...] --urls http://127.0.0.1:<port>
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace JobBoardService
{
	/// <summary>
	/// Builds and runs the stand-in service.
	/// </summary>
	public static class Service
	{
		/// <summary>
		/// XML namespace of the service's data contracts.
		/// </summary>
		private static readonly XNamespace WebNamespace = "http://schemas.mediavendor.example/jobboard/1.0/Beta";

		public static void Main(string[] args)
		{
			Build(args).Run();
		}

		/// <summary>
		/// Builds the service from its command line; --urls gives the address it listens on.
		/// </summary>
		/// <exception cref="ArgumentException">The command line gives no API token or no user.</exception>
		public static WebApplication Build(string[] args)
		{
			string apiToken = null;
			var users = new Dictionary<string, string>();
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--token")
					apiToken = args[++i];
				else if (args[i] == "--user")
				{
					var user = args[++i].Split(':', 2);
					if (user.Length == 2)
						users[user[0]] = user[1];
				}
			}
			if (string.IsNullOrWhiteSpace(apiToken) || users.Count == 0)
				throw new ArgumentException("Usage: --token <api token> --user <name>:<password> [--user ...] --urls http://127.0.0.1:<port>");

			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			var app = builder.Build();
			var authority = new SCRAMAuthority(users);

			app.Use(async (context, next) =>
			{
				context.Response.Headers.Pragma = "requestid=" + Guid.NewGuid().ToString("N");

				// "Token <api token>", or "Token <api token>:<user token>" for a signed-in candidate.
				string authorization = context.Request.Headers.Authorization;
				string expected = "Token " + apiToken;
				if (authorization != expected && (authorization == null || !authorization.StartsWith(expected + ":", StringComparison.Ordinal) || authorization.Length == expected.Length + 1))
				{
					context.Response.StatusCode = StatusCodes.Status401Unauthorized;
					return;
				}
				await next();
			});
			app.MapPost("auth/candidate/first", context => Exchange(context, authority.AcceptClientFirst));
			app.MapPost("auth/candidate/final", context => Exchange(context, authority.AcceptClientFinal));
			return app;
		}

		/// <summary>
		/// Reads the SCRAMAuth body, runs one step of the exchange on its message and answers with a
		/// SCRAMAuth; a body that is not a SCRAMAuth with a message gets 400.
		/// </summary>
		private static async Task Exchange(HttpContext context, Func<string, string> step)
		{
			string message = null;
			try
			{
				var body = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
				if (body.Root.Name == WebNamespace + "SCRAMAuth")
					message = (string)body.Root.Element(WebNamespace + "Message");
			}
			catch (XmlException)
			{
			}

			if (string.IsNullOrEmpty(message))
			{
				await WriteXml(context, StatusCodes.Status400BadRequest,
					new XElement(WebNamespace + "ObjectValidationErrors",
						new XElement(WebNamespace + "Error",
							new XElement(WebNamespace + "Member", "Message"),
							new XElement(WebNamespace + "Text", "A SCRAMAuth with a Message is required"))));
				return;
			}

			await WriteXml(context, StatusCodes.Status200OK, new XElement(WebNamespace + "SCRAMAuth", new XElement(WebNamespace + "Message", step(message))));
		}

		private static Task WriteXml(HttpContext context, int statusCode, XElement body)
		{
			context.Response.StatusCode = statusCode;
			context.Response.ContentType = "application/xml; charset=utf-8";
			return context.Response.WriteAsync(body.ToString(SaveOptions.DisableFormatting));
		}
	}
}
