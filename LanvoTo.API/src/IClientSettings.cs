/*
 * Declares client configuration: read-only connection values (token, addresses, SSL flag, timeout,
 * token max age, error handlers), settable user-agent parts, persisted session state, and typed
 * local and roaming key-value storage. Clone has a no-argument form and a form with nullable
 * overrides.
 */
using LanvoTo.API.Web;
using System;
using System.ComponentModel;

namespace LanvoTo.API
{
    public interface IClientSettings : INotifyPropertyChanged
    {
        TimeSpan UserTokenMaxAge { get; }

        bool AlwaysSSL { get; }
        string APIToken { get; }
        TimeSpan DefaultRequestTimeout { get; }
        Uri BaseAddress { get; }
        Uri SSLBaseAddress { get; }
        string UserAgentProduct { get; set; }
        string UserAgentVersion { get; set; }
        ResponseStatusCodeHandlers DefaultErrorHandlers { get; }

        IClientSettings Clone();
        /// <summary>
        /// Every parameter defaults to null; DefaultErrorHandlers and the persisted session members
        /// have no override here.
        /// </summary>
        IClientSettings Clone
        (
            string apiToken = null,
            bool? alwaysSSL = null,
            TimeSpan? userTokenMaxAge = null,
            Uri baseAddress = null,
            Uri sslBaseAddress = null,
            string userAgentProduct = null,
            string userAgentVersion = null,
            TimeSpan? defaultRequestTimeout = null
        );

        //Session and Client Settings Persistence
        DateTime? LastVersionCheck { get; set; }
        string SessionID { get; set; }
        StoredPassword UserPassword { get; set; }
        UserToken UserToken { get; set; }
        Location DefaultLocation { get; set; }

        /// <summary>
        /// When the caller omits defaultValue it is default(T), such as null or zero.
        /// </summary>
        T GetLocal<T>(string key, T defaultValue = default(T));
        /// <summary>
        /// The remove flag defaults to true in both SetLocal and SetRoaming.
        /// </summary>
        void SetLocal<T>(string key, T value, bool remove = true);

        T GetRoaming<T>(string key, T defaultValue = default(T));
        void SetRoaming<T>(string key, T value, bool remove = true);
    }
}
