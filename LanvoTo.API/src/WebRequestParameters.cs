/*
 * Describes one API call: relative path, HTTP method, client settings, SSL and compression flags,
 * error handlers and timeout. The generic subclass adds a body of type TContent and refuses GET
 * and HEAD. The base class exposes the body untyped through ObjectContent, which is null when
 * there is no body. Defaults come from the settings: error handlers are taken at construction, and
 * the timeout is read each time it is requested.
 */
using System;
using System.Net.Http;

namespace LanvoTo.API
{
	public class WebRequestParameters
	{
		public WebRequestParameters(string relativeUri, HttpMethod method, IClientSettings settings, bool secureRequest = false, bool enableCompression = false, ResponseStatusCodeHandlers errorHandlers = null, TimeSpan? requestTimeout = default(TimeSpan?))
		{                                                                    
			method.ThrowIfNull ("method");
			settings.ThrowIfNull ("settings");
			relativeUri.ThrowIfWhitespaceOrNull ("relativeUri");
			Method = method;
			Settings = settings;
			RelativeUri = relativeUri;			
			UseSSL = secureRequest;
			EnableCompression = enableCompression;
			// The default is taken now, so replacing settings.DefaultErrorHandlers later does not
			// affect this instance.
			ErrorHandlers = errorHandlers ?? settings.DefaultErrorHandlers;
			_requestTimeout = requestTimeout;
		}

		private TimeSpan? _requestTimeout;
		private Uri _absoluteUri;

		/// <summary>
		/// This factory lets the compiler infer TContent from the content argument instead of
		/// naming it on the generic constructor.
		/// </summary>
		public static WebRequestParameters<TContent> Create<TContent>(
			string relativeUri, 
			HttpMethod method, 
			IClientSettings settings, 
			TContent content,
			bool secureRequest = false,
			bool enableCompression = false,
			ResponseStatusCodeHandlers errorHandlers = null,
			TimeSpan? requestTimeout = default (TimeSpan?))
			where TContent : class
		{
			return new WebRequestParameters<TContent> (relativeUri, method, settings, content, secureRequest, enableCompression, errorHandlers, requestTimeout);
		}

		public virtual object ObjectContent
		{
			get
			{
				return null;
			}

			protected set
			{
			}
		}

		public HttpMethod Method { get; private set; }
		public IClientSettings Settings { get; private set; }
		public string RelativeUri { get; private set; }
		public bool UseSSL { get; private set; }
		public bool EnableCompression { get; private set; }
		/// <summary>
		/// A null timeout falls back to the settings default on every read, so it follows later
		/// changes to the settings.
		/// </summary>
		public TimeSpan RequestTimeout { get { return _requestTimeout ?? Settings.DefaultRequestTimeout; } }
		public ResponseStatusCodeHandlers ErrorHandlers { get; private set; }
		public Uri AbsoluteUri
		{
			get
			{
				// The URI is built on first access and then cached, so later changes in what the
				// settings would return are not reflected here.
				if (_absoluteUri == null)
					_absoluteUri = Settings.GetAbsoluteUri (RelativeUri, UseSSL);
				return _absoluteUri;
			}
		}
	}

	public class WebRequestParameters<TContent> : WebRequestParameters
		where TContent : class 
	{
		public WebRequestParameters(string relativeUri, HttpMethod method, IClientSettings settings, TContent content,
			bool secureRequest = false,
			bool enableCompression = false,
			ResponseStatusCodeHandlers errorHandlers = null,
			TimeSpan? requestTimeout = default (TimeSpan?))
			: base (relativeUri, method, settings, secureRequest, enableCompression, errorHandlers, requestTimeout)
		{
			// The base constructor runs first, so a null method, null settings or a blank URI fail
			// before this GET/HEAD check.
			method.ThrowIf (m => m == HttpMethod.Head || m == HttpMethod.Get, "method", "You cannot, or at least should not, send an entity body with either GET or HEAD requests, therefore this is not supported");
			content.ThrowIfNull ("content");
			Content = content;
		}

		public override object ObjectContent
		{
			get
			{
				return Content;
			}

			protected set
			{
				// Setting a value that is not a TContent throws InvalidCastException.
				Content = (TContent)value;
			}
		}

		public TContent Content { get; private set; }
	}
}	
