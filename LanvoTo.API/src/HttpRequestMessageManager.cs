/*
 * Sends HTTP requests described by WebRequestParameters and turns each response into a typed
 * result. Every call gets a new HttpClient from the factory and builds an HttpRequestMessage, with
 * an XML DataContract body for the content overload. It logs the request and the response, then
 * disposes the client. HandleResponse returns NoContent, deserializes a success body, or passes a
 * failed status to the caller's error handlers. Send failures are wrapped in
 * APIRequestFailedException, logged and rethrown, and the content overload retries once when the
 * inner cause is a TaskCanceledException.
 */
using NORDEVEX;
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using LanvoTo.API.Web;

namespace LanvoTo.API {
	public class HttpRequestMessageManager : IWebRequestManager {
		readonly IHttpRequestLog _log;
		readonly IHttpClientFactory _clientFactory;

		/// <summary>
		/// A null log becomes the shared no-op StubLogger and a null factory becomes
		/// DefaultHttpClientFactory.Default, so both fields are set even when no arguments are
		/// given.
		/// </summary>
		public HttpRequestMessageManager ( IHttpRequestLog log = null, IHttpClientFactory clientFactory = null ) {
			_log = log ?? StubLogger.Default;
			_clientFactory = clientFactory ?? DefaultHttpClientFactory.Default;
		}

		async Task<TResult> HandleResponse<TResult> ( WebRequestParameters parameters, HttpResponseMessage response ) {
			if ( response.IsSuccessStatusCode ) {
				// NoContent results skip deserialization entirely; the cast goes through object
				// because the compiler cannot convert NoContent straight to the generic TResult.
				if ( typeof ( TResult ).Equals ( typeof ( NoContent ) ) ) {
					return (TResult)(object)NoContent.Value;
				}

				DeserializationResult<TResult> result = await response.DeserializeAs<TResult> ();

				if ( result.Success ) {
					return result.Result;
				}
				else {
					throw new InvalidOperationException ( "Unable to deserialize the response received as the requested type ({0})".FormatWith ( typeof ( TResult ).FullName ) );
				}
			}
			else {
				Task<TResult> task;
				// A matching error handler supplies the result task, so a handled error status can
				// still produce a value instead of an exception.
				if ( parameters.ErrorHandlers.GetErrorHandlerAndExecute ( response, out task ) ) {
					return await task;
				}
				else {
					// The status is not a success here, so EnsureSuccessStatusCode throws
					// HttpRequestException and the default return is not reached.
					response.EnsureSuccessStatusCode();
					return default ( TResult );
				}
			}
		}

		public async Task<TResult> Send<TResult> ( WebRequestParameters parameters ) {
			parameters.ThrowIfNull ( "parameters" );

			try {
				return await Send_Impl<TResult> ( parameters );
			}
			catch ( APIRequestFailedException ex ) {
				// Only APIRequestFailedException is logged; exceptions raised inside
				// HandleResponse, such as a failed deserialization, pass through unlogged, and
				// this overload makes no retry.
				_log.LogException ( ex );
				throw;
			}
		}

		public async Task<TResult> Send<TContent, TResult> ( WebRequestParameters<TContent> parameters ) where TContent : class {
			parameters.ThrowIfNull ( "parameters" );

			APIRequestFailedException attempt1Exception = null;

			try {
				return await SendWithContent_Impl<TContent, TResult> ( parameters );
			}
			catch ( APIRequestFailedException ex ) {
				attempt1Exception = ex;
				_log.LogException ( ex );
			}

			// attempt1Exception is always set here, because the first try either returned or was
			// caught. Only one retry is made; for any other inner cause the first exception is
			// thrown again.
			if ( attempt1Exception.InnerException is TaskCanceledException ) {
				// Probably a timeout. Try again
				try {
					return await SendWithContent_Impl<TContent, TResult> ( parameters );
				}
				catch ( APIRequestFailedException ex ) {
					_log.LogException ( ex );
					throw;
				}
			}

			throw attempt1Exception;
		}

		async Task<TResult> SendWithContent_Impl<TContent, TResult> ( WebRequestParameters<TContent> parameters ) where TContent : class {
			HttpResponseMessage response = null;
			DataContractSerializer xml = null;
			HttpClient client = _clientFactory.CreateClient ( parameters );

			try {
				using ( var content = new MemoryStream () ) {
					xml = new DataContractSerializer ( typeof ( TContent ) );
					xml.WriteObject ( content, parameters.Content );
					await content.FlushAsync();

					// Rewinds the stream after writing; otherwise StreamContent would start
					// reading at the end and send an empty body.
					content.Seek ( 0, SeekOrigin.Begin );

					var streamContent = new StreamContent ( content );
					streamContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue ( "application/xml" );

					var request = new HttpRequestMessage ( parameters.Method, parameters.AbsoluteUri );
					request.Content = streamContent;
					request.SetClientSettings ( parameters.Settings );
					request.SetRequestParameters ( parameters );
					_log.LogRequest ( request );

					// With ResponseContentRead the body has been sent and the response read before
					// the using block disposes the MemoryStream. Any failure here is wrapped with
					// a null response and the request.
					try {
						response = await client.SendAsync ( request, HttpCompletionOption.ResponseContentRead );
						_log.LogResponse ( response );
					}
					catch ( Exception ex ) {
						// The request message was already sent by the HttpClient instance.
						throw new APIRequestFailedException ( null, request, ex );
					}
				}

				return await HandleResponse<TResult> ( parameters, response );
			}
			finally {
				// Each call owns its client and disposes it even when sending or HandleResponse
				// throws.
				client.Dispose();
			}
		}

		async Task<TResult> Send_Impl<TResult> ( WebRequestParameters parameters ) {
			HttpResponseMessage response = null;
			HttpClient client = _clientFactory.CreateClient ( parameters );

			try {
				var request = new HttpRequestMessage ( parameters.Method, parameters.AbsoluteUri );

				request.SetClientSettings ( parameters.Settings );
				request.SetRequestParameters ( parameters );
				_log.LogRequest ( request );

				try {
					response = await client.SendAsync ( request, HttpCompletionOption.ResponseContentRead );
					_log.LogResponse ( response );
				}
				catch ( Exception ex ) {
					// The request message was already sent by the HttpClient instance.
					throw new APIRequestFailedException ( null, request, ex );
				}

				return await HandleResponse<TResult> ( parameters, response );
			}
			finally {
				client.Dispose();
			}
		}

		#region StubLogger Class

		class StubLogger : IHttpRequestLog {
			public void LogRequest ( HttpRequestMessage request ) {
			}

			public void LogResponse ( HttpResponseMessage response ) {
			}

			public void LogException ( APIRequestFailedException exception ) {
			}

			public static readonly StubLogger Default = new StubLogger();
		}

		#endregion
	}
}
