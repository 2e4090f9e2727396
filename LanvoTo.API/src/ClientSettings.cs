using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

using NORDEVEX;

namespace LanvoTo.API
{
	/// <summary>
	/// Settings for a client of the job board service, with its session state kept in Android preferences.
	/// </summary>
	public class ClientSettings : IClientSettings, INotifyPropertyChanged
	{
		//------------------------------
		// STATIC (LIVE)
		//------------------------------

		/// <summary>
		/// Intent extra message for jsapi settings (<cref see="JSAPISettings">JSAPISettings</cref>.
		/// </summary>
		public const string ClientSettingMessageProperty = "JSAPISettings";

		/// <summary>
		/// Intent extra message for jsapi request parameters (<cref see="JSAPIRequestParameters">JSAPIRequestParameters</cref>.
		/// </summary>
		public const string RequestParametersMessageProperty = "JSAPIRequestParameters";

		/// <summary>
		/// Intent extra message for request id.
		/// </summary>
		public const string RequestIDMessageProperty = "JSRequestID";

		//------------------------------

		/// <summary>
		/// Time in seconds after which request will timeout if not otherwise set. Default value is 20 seconds.
		/// </summary>
		public const int DEFAULT_RequestTimeoutSeconds = 20;
		private const string DEFAULT_UserAgentProduct = "LanvoTo-API-Client";
		private const string DEFAULT_UserAgentVersion = "1.1.31101.1317-Android";

		/// <summary>
		/// Name of the distributed settings file.
		/// </summary>
		public const string ClientSettingsFile = "ClientSettings";

		private static readonly ResponseStatusCodeHandlers DefaultHandlers;

		/// <summary>
		/// Settings for the live service.
		/// </summary>
		public static readonly ClientSettings Live;

		/// <summary>
		/// Settings for the sandbox service.
		/// </summary>
		public static readonly ClientSettings Dev;

		/// <summary>
		/// Settings for a local development service.
		/// </summary>
		public static readonly ClientSettings DevLocal;
		
		//------------------------------
		// INSTANCE
		//------------------------------

		private string _userAgentProduct;
		private string _userAgentVersion;
		private TimeSpan? _defaultRequestTimeout;
		private PropertyChangedEventHandler _propertyChanged;


		/// <summary>
		/// Gets the maximum age of the <cref see="UserToken"/>.
		/// </summary>
		/// <value>The maximum age (<cref see="TimeSpan"/>) of the <cref see="UserToken"/>.
		/// </value>
		[IgnoreDataMember]
		public TimeSpan UserTokenMaxAge { get; private set; }

		/// <summary>
		/// Gets a value indicating whether to always use SSL.
		/// </summary>
		/// <value><c>true</c> to always use SSL; otherwise, <c>false</c>.</value>
		[IgnoreDataMember]
		public bool AlwaysSSL { get; private set; }

		/// <summary>
		/// Gets the base address of the JSAPI service.
		/// </summary>
		/// <value>The base address.</value>
		[IgnoreDataMember]
		public Uri BaseAddress { get; private set; }

		/// <summary>
		/// Gets the SSL base address.
		/// </summary>
		/// <value>The SSL base address.</value>
		[IgnoreDataMember]
		public Uri SSLBaseAddress { get; private set; }

		/// <summary>
		/// Gets the API token.
		/// </summary>
		/// <value>The API token.</value>
		[IgnoreDataMember]
		public string APIToken { get; private set; }

		/// <summary>
		/// Gets or sets the product name used in the User-Agent header of requests.
		/// </summary>
		/// <value>The user agent product.</value>
		[IgnoreDataMember]
		public string UserAgentProduct
		{
			get
			{
				return _userAgentProduct ?? DEFAULT_UserAgentProduct;
			}
			set
			{
				_userAgentProduct = value;
			}
		}

		/// <summary>
		/// Gets or sets the product version used in the User-Agent header of requests.
		/// </summary>
		/// <value>The user agent version.</value>
		[IgnoreDataMember]
		public string UserAgentVersion
		{
			get
			{
				return _userAgentVersion ?? DEFAULT_UserAgentVersion;
			}
			set
			{
				_userAgentVersion = value;
			}
		}

		/// <summary>
		/// Gets the default request timeout.
		/// </summary>
		/// <value>The default request timeout.</value>
		[IgnoreDataMember]
		public TimeSpan DefaultRequestTimeout
		{
			get
			{
				return _defaultRequestTimeout ?? TimeSpan.FromSeconds(DEFAULT_RequestTimeoutSeconds);
			}
			private set
			{
				_defaultRequestTimeout = value;
			}
		}

		/// <summary>
		/// Gets the default error handlers.
		/// </summary>
		/// <value>The default error handlers.</value>
		[IgnoreDataMember]
		public ResponseStatusCodeHandlers DefaultErrorHandlers
		{
			get { return DefaultHandlers; }
		}

		//------------------------------
		// ----- INITIALISATION
		//------------------------------

		internal ClientSettings()
		{
		}

		/// <summary>
		/// Initializes a new instance, and optionally specifies default user agent, product, and timeout settings. <see cref="ClientSettings"/> class.
		/// </summary>
		/// <param name="apiToken"> API Access Token.</param>
		/// <param name="alwaysSSL">If set to <c>true</c> HTTPS will always be used, including for the initial login.</param>
		/// <param name="userTokenMaxAge">Maximum age of the user token.</param>
		/// <param name="baseAddress">The base address.</param>
		/// <param name="sslBaseAddress">The secure (SSL) base address.</param>
		/// <param name="userAgentProduct">The product name for the User-Agent. </param>
		/// <param name="userAgentVersion">The product version for the User-Agent. </param>
		/// <param name="defaultRequestTimeout">The default timeout for requests. </param>
		public ClientSettings(
			string apiToken,
			bool alwaysSSL,
			TimeSpan userTokenMaxAge,
			Uri baseAddress,
			Uri sslBaseAddress,

			string userAgentProduct = DEFAULT_UserAgentProduct,
			string userAgentVersion = DEFAULT_UserAgentVersion,
			TimeSpan? defaultRequestTimeout = null
			)
		{
			apiToken.ThrowIfWhitespaceOrNull("apiToken");
			// The token age must lie between 10 seconds and 10 days inclusive: 5 seconds or 11
			// days throws, while 1 minute or 1 day passes.
			userTokenMaxAge.ThrowIf(a => a.TotalSeconds < 10 || a.TotalDays > 10, "userTokenMaxAge", "User token must be allowed to be at least 10 seconds old and no more than 10 days old");
			baseAddress.ThrowIfNull("baseAddress");
			sslBaseAddress.ThrowIfNull("sslBaseAddress");
			sslBaseAddress.ThrowIf(a => !a.Authority.Equals(baseAddress.Authority, StringComparison.OrdinalIgnoreCase), "sslBaseAddress", "Uri Authority (host name and optional port) for both baseAddress and sslBaseAddress must be the same");

			this.UserTokenMaxAge = userTokenMaxAge;
			this.AlwaysSSL = alwaysSSL;
			this.BaseAddress = baseAddress;
			this.SSLBaseAddress = sslBaseAddress;
			// The getters already fall back to the defaults, so an explicit null argument ends up
			// with the same result as leaving the argument out.
			this.UserAgentProduct = userAgentProduct ?? DEFAULT_UserAgentProduct;
			this.UserAgentVersion = userAgentVersion ?? DEFAULT_UserAgentVersion;

			this.APIToken = apiToken;

			_defaultRequestTimeout = defaultRequestTimeout;
		}

		static ClientSettings()
		{
			// These instances are built with the parameterless constructor, so the token age and
			// authority checks are not run on them. DeviceSpecificUAVersion is computed here on
			// first use and then shared by all three.
			Live = new ClientSettings
			{
				UserTokenMaxAge = TimeSpan.FromDays(1),
				AlwaysSSL = true,
				BaseAddress = new Uri("http://services.jobsite.example"),
				SSLBaseAddress = new Uri("https://services.jobsite.example"),
				UserAgentVersion = DeviceSpecificUAVersion,
				APIToken = @"<LIVE_API_TOKEN>"
			};
			Dev = new ClientSettings
			{
				UserTokenMaxAge = TimeSpan.FromMinutes(1),
				AlwaysSSL = false,
				BaseAddress = new Uri("http://sandbox.services.jobsite.example"),
				SSLBaseAddress = new Uri("https://sandbox.services.jobsite.example"),
				UserAgentVersion = DeviceSpecificUAVersion,
				APIToken = @"<DEV_API_TOKEN>"
			};
			DevLocal = new ClientSettings
			{
				UserTokenMaxAge = TimeSpan.FromMinutes(1),
				AlwaysSSL = false,
				BaseAddress = new Uri(@"http://devhost.jobsite.example/jobboard.webservices/"),
				SSLBaseAddress = new Uri(@"https://devhost.jobsite.example/jobboard.webservices/"),
				UserAgentVersion = DeviceSpecificUAVersion,
				APIToken = @"<DEVLOCAL_API_TOKEN>"
			};
			// Assigned after the three instances are built. DefaultErrorHandlers returns this same
			// shared object for every instance.
			DefaultHandlers = InitialiseDefaultHandlers();
		}

		//------------------------------
		// ----- METHODS
		//------------------------------

		private static ResponseStatusCodeHandlers InitialiseDefaultHandlers()
		{
			// The exception is thrown inside Task.Run, so the handler returns a faulted task
			// rather than throwing synchronously. Callers see the error when they await.
			var internalServerErrorHandler = HandleResponse.Codes(999).WithError((r, t) =>
			{
				return Task.Run(
					() => { throw new APIRequestException(r, "Status code returned from server ({0}) indicates an error has occurred.".FormatWith(r.StatusCode)); });
			});

			// Each entry maps a single status code to an exception type. Code 999 is passed to
			// ResponseStatusCodeHandlers separately from this list.
			var handlers = new[]
			{
				HandleResponse.Codes(400).WithError((r, t) =>
				{
					// The error body is read as validation errors first. If that read is not
					// successful, the exception carries null in place of the errors.
					return r.DeserializeAs<ObjectValidationErrors>().ContinueWith(tdr =>
					{
						throw new BadAPIRequestException(r, null, tdr.Result.Success ? tdr.Result.Result : null);
					});
				}),
			    
				HandleResponse.Codes(401).WithError((r, t) =>
				{
					return Task.Run(
						() => { throw new APIAuthenticationRequiredException(r); });
				}),

				HandleResponse.Codes(403).WithError((r, t) =>
				{
					return Task.Run(
						() => { throw new APIRequestForbiddenException(r); });
				}),

				HandleResponse.Codes(404).WithError((r, t) =>
				{
					return Task.Run(
						() => { throw new APINotFoundException(r); });
				}),
		
				HandleResponse.Codes(429).WithError((r, t) =>
				{
					// As with 400, the quota details are attached only when the body deserializes
					// successfully; otherwise null is passed.
					return r.DeserializeAs<QuotaExceeded>().ContinueWith(tdr =>
					{
						throw new APIQuotaExceededException(r, null, tdr.Result.Success ? tdr.Result.Result : null);
					});
				})
			};


			return new ResponseStatusCodeHandlers(internalServerErrorHandler, handlers);
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>The cloned <see cref="IClientSettings"/>.</returns>
		public IClientSettings Clone()
		{
			// The object initializer reaches the private setters directly, so the checks in the
			// public constructor are not applied to clones. DefaultRequestTimeout is read through
			// its getter, so an unset timeout is copied as an explicit 20 seconds.
			return new ClientSettings 
			{
				UserTokenMaxAge = UserTokenMaxAge,
				AlwaysSSL = AlwaysSSL,
				APIToken = APIToken,
				BaseAddress = BaseAddress,
				SSLBaseAddress = SSLBaseAddress,
				UserAgentProduct = UserAgentProduct,
				UserAgentVersion = UserAgentVersion,
				DefaultRequestTimeout = DefaultRequestTimeout
			};
		}

		/// <summary>
		/// Clones this instance, optionally overriding properties in the created clone.
		/// </summary>
		/// <returns></returns>
		public IClientSettings Clone(
				string apiToken = null,
				bool? alwaysSSL = null,
				TimeSpan? userTokenMaxAge = null,
				Uri baseAddress = null,
				Uri sslBaseAddress = null,
				string userAgentProduct = null,
				string userAgentVersion = null, TimeSpan? defaultRequestTimeout = null)
		{
			// Each argument left null keeps this instance's value. A null argument can never clear
			// a value, so, for example, UserAgentProduct cannot be reset to its default this way.
			var settings = new ClientSettings();
			settings.UserTokenMaxAge = userTokenMaxAge ?? UserTokenMaxAge;
			settings.AlwaysSSL = alwaysSSL ?? AlwaysSSL;
			settings.APIToken = apiToken ?? APIToken;
			settings.BaseAddress = baseAddress ?? BaseAddress;
			settings.SSLBaseAddress = sslBaseAddress ?? SSLBaseAddress;
			settings.UserAgentProduct = userAgentProduct ?? UserAgentProduct;
			settings.UserAgentVersion = userAgentVersion ?? UserAgentVersion;
			settings.DefaultRequestTimeout = defaultRequestTimeout ?? DefaultRequestTimeout;
			
			return settings;
		}

		/// <summary>
		/// Property change event handler.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

		/// <summary>
		/// Notifies the property has changed, writing to field storage and raises <see cref="PropertyChanged"/> 
		/// event if value of field has changed.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="storage">The field storage.</param>
		/// <param name="value">The value.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns></returns>
		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			// When the value is unchanged, nothing is written, no event is raised, and false is
			// returned.
			if (Object.Equals(storage, value))
				return false;

			storage = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		/// <summary>
		/// <c>Raises</c> the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
		    // The handler is copied to a local first, so an unsubscribe on another thread cannot
		    // null it between the check and the call.
		    var handler = _propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private static bool[] _validTokenChars;

		/// <summary>
		/// Valid token characters (defined by RFC2068)
		/// </summary>
		private static bool[] ValidTokenChars
		{
			get
			{
				if (_validTokenChars == null)
				{
					// The table covers ASCII 0–127. Control characters, space (0x20) and DEL
					// (0x7f) stay false because the loop runs only from 0x21 up to 0x7e.
					_validTokenChars = new bool[128];
					for (int i = 0x21; i < 0x7f; i++)
					{
						_validTokenChars[i] = true;
					}

					_validTokenChars[0x22] = false; // "
					_validTokenChars[0x28] = false; // (
					_validTokenChars[0x29] = false; // )
					_validTokenChars[0x2c] = false; // ,
					_validTokenChars[0x2f] = false; // /
					_validTokenChars[0x3a] = false; // :
					_validTokenChars[0x3b] = false; // ;
					_validTokenChars[0x3c] = false; // <
					_validTokenChars[0x3d] = false; // =
					_validTokenChars[0x3e] = false; // >
					_validTokenChars[0x3f] = false; // ?
					_validTokenChars[0x40] = false; // @
					_validTokenChars[0x5b] = false; // [
					_validTokenChars[0x5c] = false; // \
					_validTokenChars[0x5d] = false; // ]
					_validTokenChars[0x7b] = false; // {
					_validTokenChars[0x7d] = false; // }
				}


				return _validTokenChars;
			}
		}

		/// <summary>
		/// Determines whether token character is valid.
		/// </summary>
		/// <param name="character">The character.</param>
		/// <returns><c>true</c> if character is valid</returns>
		private static bool IsTokenChar(char character)
		{
			// The range test comes first so that characters above 127 never index past the
			// 128-entry table.
			return ((character <= 0x7f) && ValidTokenChars[character]);
		}

		private static string _deviceSpecificUAVersion;

		/// <summary>
		/// Gets the default device specific User Agent version (including OS version and device info).
		/// </summary>
		/// <value>The user agent version.</value>
		private static string DeviceSpecificUAVersion
		{
			get
			{
				if (_deviceSpecificUAVersion == null)
				{
					var sdk = $"-SDK#{((int)Android.OS.Build.VERSION.SdkInt)}";

					var mfr = (Android.OS.Build.Manufacturer ?? string.Empty).Trim();
					var model = (Android.OS.Build.Model ?? string.Empty).Trim();
					// The manufacturer is stripped from the front of the model to avoid repeating
					// it. For example, "Acme" with "Acme X1" gives "X1". An empty manufacturer
					// matches every model, and Substring(0) then leaves the model unchanged.
					var fpt = Android.OS.Build.Fingerprint.Trim();

					if (model.StartsWith(mfr, StringComparison.OrdinalIgnoreCase))
					{
						model = model.Substring(mfr.Length).Trim();
					}

					// Because sdk already begins with "-", the result appended to the default
					// version reads like "…-Android-SDK#23-mfr-model-fingerprint".
					var deviceInfo = string.Join("-", new[] {sdk, mfr, model, fpt});

					var betterUA = new System.Text.StringBuilder(DEFAULT_UserAgentVersion, DEFAULT_UserAgentVersion.Length + deviceInfo.Length);
					// Only the device part is filtered, and the default version prefix is copied
					// as is. Any character outside the token set, such as a space or "/", becomes
					// "-", so the value stays a single User-Agent product token.
					foreach (var c in deviceInfo) betterUA.Append(IsTokenChar(c) ? c : '-');

					deviceInfo = betterUA.ToString();
					// The cap of 220 characters applies to the whole string, prefix included, so a
					// long fingerprint is cut from the end.
					if (deviceInfo.Length > 220) deviceInfo = deviceInfo.Substring(0, 220);

					_deviceSpecificUAVersion = deviceInfo;
				}

				return _deviceSpecificUAVersion;
			}
		}

		/// <summary>
		/// Gets or sets the last date and time the client checked for a new version
		/// </summary>
		/// <value>The last version check.</value>
		[IgnoreDataMember]
		public DateTime? LastVersionCheck
		{
			get
			{
				// A missing key yields MinValue, which is reported as null.
				DateTimeOffset lastCheck = GetLocal<DateTimeOffset>("LastVersionCheck", DateTimeOffset.MinValue);
				return lastCheck == DateTimeOffset.MinValue ? null : new DateTime?(lastCheck.DateTime);
			}
			set
			{
				// default(DateTimeOffset) equals MinValue, so SetLocal removes the key, and a
				// later read returns null.
				if (value == null)
					SetLocal<DateTimeOffset>("LastVersionCheck", default(DateTimeOffset));
				else
				{
					var offset = new DateTimeOffset(value.Value);
					SetLocal<DateTimeOffset>("LastVersionCheck", offset);
				}
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the session GUID.
		/// </summary>
		/// <value>The session GUID.</value>
		[IgnoreDataMember]
		public string SessionID
		{
			get
			{
				return GetRoaming<string>("SessionID", null);
			}
			set
			{
				SetRoaming<string>("SessionID", value);

				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the user's password, adequately balancing convenience and security (hopefully!).
		/// </summary>
		/// <value>The user's password.</value>
		[IgnoreDataMember]
		public StoredPassword UserPassword
		{
			get
			{
				// The stored form converts implicitly to StoredPassword. A missing key gives null.
				return GetLocal<StoredPasswordForXml>("StoredPassword");
			}
			set
			{
				if (value == null)
				{
					Logger.LogVerbose("UserPassword being set to null - StackTrace:");
					Logger.LogStackTrace(Android.Util.LogPriority.Verbose);
					SetLocal<StoredPasswordForXml>("StoredPassword", null);
				}
				else
				{
					// Only the user name, iteration count and stretched hash are written, and the
					// hash is kept as hex.
					SetLocal<StoredPasswordForXml>("StoredPassword", new StoredPasswordForXml(value.UserName, value.Iterations, value.Stretched));
				}
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the default <cref see="UserToken"/>.
		/// </summary>
		/// <value>The user token.</value>
		[IgnoreDataMember]
		public UserToken UserToken
		{
			get
			{
				return GetLocal<UserToken>("UserToken");
			}
			set
			{
				SetLocal<UserToken>("UserToken", value);

				OnPropertyChanged();
			}
		}

		private Location _defaultLocation;

		/// <summary>
		/// Gets the default location.
		/// </summary>
		/// <value>The default location.</value>
		[IgnoreDataMember]
		public Location DefaultLocation
		{
			get
			{
				// The lookup order is: cached field, saved preference, network country, SIM
				// country, current culture's region, and finally "GBR". A derived value is cached
				// only on this instance and is not written to preferences.
				if (_defaultLocation == null)
				{
					_defaultLocation = GetLocal<Location>("Location", null);
					if (_defaultLocation == null)
					{
						var telephony = (Android.Telephony.TelephonyManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelephonyService);
						string country = null;
						if (telephony != null)
						{
							// The network country is used only while mobile data is connected and
							// the network is not CDMA. Otherwise the SIM country is tried next.
							if (telephony.DataState == Android.Telephony.DataConnectionStatus.Connected && telephony.NetworkType != Android.Telephony.NetworkType.Cdma && telephony.NetworkCountryIso.IsNotWhitespaceOrNull())
							{
								country = telephony.NetworkCountryIso;
							}
							if (country.IsWhitespaceOrNull() && telephony.SimCountryIso.IsNotWhitespaceOrNull())
							{
								country = telephony.SimCountryIso;
							}
						}

						if (country.IsNotWhitespaceOrNull())
						{
							country = CountryISOMap.GetISO3(country);
						}
						else
						{
							var cc = Thread.CurrentThread.CurrentCulture;
							// Neutral cultures such as "en" carry no region and are skipped. For
							// "en-GB" the last part, "GB", is passed to GetISO3.
							if (cc.Name.IsNotWhitespaceOrNull() && cc.IsNeutralCulture == false)
							{
								var parts = cc.Name.Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
								country = CountryISOMap.GetISO3(parts[parts.Length - 1]);
							}
						}
						if (country.IsWhitespaceOrNull()) country = "GBR";	// Default to GBR if cannot determine locale from environment

						_defaultLocation = new Location
						{
							Country = country,
						};
					}
				}
				return _defaultLocation;
			}
			set
			{
				// Preferences are written before the cache is updated. Setting null removes the
				// key, so later instances derive the country again.
				SetLocal("Location", value);
				_defaultLocation = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets a local value, or if not available, returns the default value passed, or if not 
		/// passed, default(T).
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"><paramref name="key"/> is empty</exception>
		public T GetLocal<T>(string key, T defaultValue = default(T))
		{
			key.ThrowIfWhitespaceOrNull("key");
			// All values share the private preferences file named by ClientSettingsFile.
			var prefs = Android.App.Application.Context.GetSharedPreferences(ClientSettingsFile, Android.Content.FileCreationMode.Private);
			// When preferences cannot be opened, the result is default(T) and not defaultValue.
			if (prefs == null) return default(T);	// Could not get client preferences
			object defval = defaultValue;
			var type = typeof(T);
			// The five primitive types map to the native preference getters. Any other type is
			// stored as a string and parsed with APITypes.FromString.
			if (type.Equals(typeof(string)))
			{
				return (T)(object)prefs.GetString(key, (string)defval);
			}
			if (type.Equals(typeof(int)))
			{
				return (T)(object)prefs.GetInt(key, (int)defval);
			}
			if (type.Equals(typeof(float)))
			{
				return (T)(object)prefs.GetFloat(key, (float)defval);
			}
			if (type.Equals(typeof(long)))
			{
				return (T)(object)prefs.GetLong(key, (long)defval);
			}
			if (type.Equals(typeof(bool)))
			{
				return (T)(object)prefs.GetBoolean(key, (bool)defval);
			}

			var sval = prefs.GetString(key, null);
			if (sval == null) return defaultValue;
			try
			{
				// A stored string that fails to parse is treated as missing and yields
				// defaultValue.
				return APITypes.FromString<T>(sval, throwOnError: true);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Sets the local value, or clears it if value is null or matches <cref see="default(T)"/>
		/// and remove is not set to false.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <param name="remove"></param>
		/// <exception cref="ArgumentNullException"><paramref name="key"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="key"/> is empty</exception>
		public void SetLocal<T>(string key, T value, bool remove = true)
		{
			key.ThrowIfWhitespaceOrNull("key");

			var prefs = Android.App.Application.Context.GetSharedPreferences(ClientSettingsFile, Android.Content.FileCreationMode.Private);
			if (prefs == null) return;	// Could not get client preferences
			var editor = prefs.Edit();

			// With remove left true, a value equal to default(T) deletes the key instead of
			// storing it. For example, 0 for int or false for bool is removed, so a later GetLocal
			// returns the caller's default rather than the stored value.
			var nullEquiv = remove && EqualityComparer<T>.Default.Equals(value, default(T)); 
			if (nullEquiv)
			{
				editor.Remove(key);
				// Commit writes synchronously before returning.
				editor.Commit();
				return;
			}

			var type = typeof(T);
			if (type.Equals(typeof(string)))
			{
				editor.PutString(key, (string)(object)value);
			}
			else if (type.Equals(typeof(int)))
			{
				editor.PutInt(key, (int)(object)value);
			}
			else if (type.Equals(typeof(float)))
			{
				editor.PutFloat(key, (float)(object)value);
			}
			else if (type.Equals(typeof(long)))
			{
				editor.PutLong(key, (long)(object)value);
			}
			else if (type.Equals(typeof(bool)))
			{
				editor.PutBoolean(key, (bool)(object)value);
			}
			else
			{
				// The value is written with the same APITypes string form that GetLocal reads
				// back.
				var sval = APITypes.ToString(value, true);
				editor.PutString(key, sval);
			}

			editor.Commit();
		}


		/// <summary>
		/// Gets a roaming value, or if not available, returns the default value passed, or if not 
		/// passed, default(T).
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public T GetRoaming<T>(string key, T defaultValue = default(T))
		{
			// Roaming values use the same local preferences file, so a roaming key and a local key
			// with the same name refer to one entry.
			return GetLocal<T>(key, defaultValue);
		}

		/// <summary>
		/// Sets the roaming value, or clears it if value is null or matches <cref see="default(T)"/>
		/// and remove is not set to false.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <param name="remove"></param>
		/// <exception cref="ArgumentNullException"><paramref name="key"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="key"/> is empty</exception>
		public void SetRoaming<T>(string key, T value, bool remove = true)
		{
			SetLocal<T>(key, value, remove);

		}

		/// <summary>
		/// Client username and password
		/// </summary>
		[DataContract(Name = "StoredCredentials", Namespace = GlobalConstants.WEB_NAMESPACE)]
		public class StoredPasswordForXml
		{
			/// <summary>
			/// The user's username
			/// </summary>
			[DataMember(EmitDefaultValue = false, Order = 1)]
			public string UserName { get; private set; }

			/// <summary>
			/// Number of iterations performed in stretching password
			/// </summary>
			[DataMember(EmitDefaultValue = false, Order = 2)]
			public int Iterations { get; private set; }

			/// <summary>
			/// Raw bytes of hashed password
			/// </summary>
			/// <remarks>Field not marked DataMember - see <see cref="Stretched64"/></remarks>
			private byte[] Stretched
			{
				// Only the hex form is held. Each read decodes a new byte array from it.
				get { return _stretched64 == null ? null : _stretched64.FromHexString(); }
				set
				{
					if (value == null)
					{
						_stretched64 = null;
						return;
					}

					_stretched64 = value.ToHexString();
				}
			}

			private string _stretched64;

			/// <summary>
			/// Hashed password encoded as hexadecimal string
			/// </summary>
			/// <value>The stretched64.</value>
			/// <exception cref="ArgumentException">Value is not a valid hexidecimal string.</exception>
			[DataMember(EmitDefaultValue = false, Order = 3, Name = "Stretched")]
			public string Stretched64
			{
				get { return _stretched64; }
				private set
				{
					if (value == null)
					{
						_stretched64 = null;
						return;
					}

					try
					{
						// The decoded result is discarded, because the decode is run only to
						// reject a string that is not valid hex before it is stored.
						value.FromHexString();
						_stretched64 = value;
					}
					catch (Exception ex)
					{
						throw new ArgumentException("String is not a valid hexadecimal string.", "value", ex);
					}
				}
			}

			/// <summary>
			/// For Deserialization
			/// </summary>
			internal StoredPasswordForXml() { }

			
			internal StoredPasswordForXml(string userName, int iterations, byte[] stretched)
			{
				userName.ThrowIfNull("userName");
				// The iteration count must be at least 1. Zero or a negative count throws.
				iterations.ThrowOutOfRangeIf(i => i <= 0, "iterations");
				stretched.ThrowIfNull("stretched");

				this.UserName = userName;
				this.Iterations = iterations;
				this.Stretched = stretched;
			}

			internal StoredPasswordForXml(StoredPassword storedPassword)
			{
				storedPassword.ThrowIfNull("storedPassword");

				this.UserName = storedPassword.UserName;
				this.Iterations = storedPassword.Iterations;
				this.Stretched = storedPassword.Stretched;
			}

			/// <summary>
			/// Performs an implicit conversion from <see cref="StoredPasswordForXml"/> to <see cref="StoredPassword"/>.
			/// </summary>
			/// <param name="instance">The instance.</param>
			/// <returns>The result of the conversion.</returns>
			public static implicit operator StoredPassword(StoredPasswordForXml instance)
			{
				// A null stored form converts to null rather than throwing.
				return instance == null ? null : new StoredPassword(instance.UserName, instance.Iterations, instance.Stretched);
			}
		}
	}
}
