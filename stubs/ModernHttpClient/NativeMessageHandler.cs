// Stand-in for ModernHttpClient's NativeMessageHandler: hands on to the framework's HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
	/// <summary>
	/// Message handler that sends requests through the platform's HTTP stack.
	/// </summary>
	public class NativeMessageHandler : HttpClientHandler
	{
	}
}
