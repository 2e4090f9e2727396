using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Linq;
using LanvoTo.API;

namespace System.Net.Http
{
	public static class HttpResponseMessageExtensions
	{
		public const string UnknownRequestID = "Unknown";

		public static async Task<DeserializationResult<T>> DeserializeAs<T>(this HttpResponseMessage msg, DataContractSerializer dcs = null)
		{
			msg.ThrowIfNull ("msg");
			dcs = dcs ?? new DataContractSerializer (typeof(T));
			if (msg.Content == null)
				return DeserializationResult<T>.Failed;

			try {
				using (var stream = await msg.Content.ReadAsStreamAsync ()) {					
					return new DeserializationResult<T> ((T)dcs.ReadObject (stream));
				}				
			}
			catch (Exception) {
				return DeserializationResult<T>.Failed;
			}			
		}

		public static string GetRequestID(this HttpResponseMessage msg)
		{
			msg.ThrowIfNull ("msg");
			object o;
			if (msg.RequestMessage.Properties.TryGetValue (ClientSettings.RequestIDMessageProperty, out o))
				return (string)o;

			IEnumerable<string> pragmaValues;
			if (msg.Headers.TryGetValues ("Pragma", out pragmaValues) && pragmaValues != null) {
				foreach (string value in pragmaValues) {
					var s = value.Split (",;".ToCharArray (), StringSplitOptions.RemoveEmptyEntries).Select (v => v.Trim ()).ToArray ();
					// For example, "no-cache, requestid=abc" splits into "no-cache" and
					// "requestid=abc"; only the latter forms a two-part pair whose name starts
					// with "requestid" (ignoring case), giving "abc". A value holding a second '='
					// splits into three parts and is skipped.
					var found = s.Select (v => v.Split ('=')).Where (v => v.Length == 2).FirstOrDefault (v => v[0].StartsWith ("requestid", StringComparison.OrdinalIgnoreCase));
					if (found != null) {
						msg.RequestMessage.Properties [ClientSettings.RequestIDMessageProperty] = found[1];
						return found[1];
					}
				}
			}

			// -- We can't find it
			msg.RequestMessage.Properties [ClientSettings.RequestIDMessageProperty] = UnknownRequestID;
			return UnknownRequestID;
		}
	}
}
