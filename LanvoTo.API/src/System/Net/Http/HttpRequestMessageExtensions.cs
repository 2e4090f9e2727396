/*
 * Stores and retrieves per-request client settings and request parameters in the message's
 * Properties bag, each under its own key from ClientSettings. Getters return null when the bag is
 * missing or the key is absent. Setters do nothing without a bag, and passing null removes an
 * existing entry.
 */
using System.Net.Http;
using LanvoTo.API;

namespace System.Net.Http
{
	public static class HttpRequestMessageExtensions
	{		
		public static WebRequestParameters GetRequestParameters(this HttpRequestMessage message)
		{
			message.ThrowIfNull ("message");
			object value;
			// A stored value of another type makes this cast throw.
			return message.Properties == null || !message.Properties.TryGetValue (ClientSettings.RequestParametersMessageProperty, out value) ? null : (WebRequestParameters)value; 
		}
		
		public static void SetRequestParameters(this HttpRequestMessage message, WebRequestParameters parameters)
		{
			message.ThrowIfNull ("message");
			if (message.Properties == null)
				return;

			if (parameters == null && message.Properties.ContainsKey (ClientSettings.RequestParametersMessageProperty)) {
				message.Properties.Remove (ClientSettings.RequestParametersMessageProperty);
				return;
			}

			message.Properties [ClientSettings.RequestParametersMessageProperty] = parameters;
		}		

		public static IClientSettings GetClientSettings(this HttpRequestMessage message)
		{
			message.ThrowIfNull ("message");
			object value;
			// ClientMessageHandler reads settings through this method, so a request that never had
			// SetClientSettings called on it yields null here.
			return message.Properties == null || !message.Properties.TryGetValue (ClientSettings.ClientSettingMessageProperty, out value) ? null : (IClientSettings)value; 
		}
		
		public static void SetClientSettings(this HttpRequestMessage message, IClientSettings settings)
		{
			message.ThrowIfNull ("message");
			if (message.Properties == null)
				return;

			if (settings == null && message.Properties.ContainsKey (ClientSettings.ClientSettingMessageProperty)) {
				message.Properties.Remove (ClientSettings.ClientSettingMessageProperty);
				return;
			}

			message.Properties [ClientSettings.ClientSettingMessageProperty] = settings;
		}		
	}
}
