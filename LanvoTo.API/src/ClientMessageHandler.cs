/*
 * Stamps each outgoing request with headers drawn from the client settings attached to that
 * request, then passes it to the native handler to send. It reads those settings with
 * GetClientSettings, so SetClientSettings must have run on the request before it reaches this
 * handler.
 */
using System.Net.Http;
using System.Threading.Tasks;
using ModernHttpClient;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Globalization;
using System.Net.Http.Headers;
using System.Linq;

namespace LanvoTo.API
{
	public class ClientMessageHandler : NativeMessageHandler
	{
		public ClientMessageHandler (bool enableCompression = false)
		{
		}

		protected override Task<HttpResponseMessage> SendAsync (HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
		{
			var settings = request.GetClientSettings ();

			// -- Apply the API token
			if (settings.APIToken != null) {
				AuthenticationHeaderValue authType = null;
				// With a user token present, the credential is the API token and the user token
				// joined by a colon under the "Token" scheme; otherwise the API token is sent
				// alone.
				if (settings.UserToken != null)
					authType = new AuthenticationHeaderValue ("Token", settings.APIToken + ":" + settings.UserToken.Token);
				else
					authType = new AuthenticationHeaderValue ("Token", settings.APIToken);
				request.Headers.Authorization = authType;
			}
			
			Logger.LogVerbose ("Request culture being set to {0}", CultureInfo.CurrentUICulture.Name);			
			var cultures = new [] { CultureInfo.CurrentUICulture.Name };
			double q = 1.0;

			// Each culture gets a quality 0.1 below the one before it, starting at 1.0, and
			// Take(10) keeps the lowest at 0.1; with only the current UI culture, it alone is sent
			// with quality 1.0.
			foreach (var c in cultures.Take (10)) {
				request.Headers.AcceptLanguage.Add (new StringWithQualityHeaderValue (c, q));
				q -= 0.1;
			}

			request.Headers.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/xml"));
			request.Headers.UserAgent.Add (new ProductInfoHeaderValue (settings.UserAgentProduct, settings.UserAgentVersion));

			return base.SendAsync (request, cancellationToken);
		}
	}
}
