using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Telephony;
using LanvoTo.API;
using Xunit;

namespace Tests.LanvoToAPI
{
    public class ClientSettingsTests
    {
        /// <summary>
        /// Every object made here has the same token and hosts and a one-day user token max age,
        /// and its http and https addresses share one host.
        /// </summary>
        static ClientSettings NewSettings(bool alwaysSSL = false)
        {
            return new ClientSettings("token", alwaysSSL, TimeSpan.FromDays(1), new Uri("http://host.example/api/"), new Uri("https://host.example/api/"));
        }

        [Fact]
        public void Constructor_ChecksTokenAgeAndAuthority()
        {
            var http = new Uri("http://host.example/");
            var https = new Uri("https://host.example/");

            // A blank token, a max age of 5 seconds or 11 days, and an https address on another
            // host each throw; 10 seconds and 1 day are accepted.
            Assert.Throws<ArgumentException>(() => new ClientSettings(" ", false, TimeSpan.FromDays(1), http, https));
            Assert.Throws<ArgumentException>(() => new ClientSettings("token", false, TimeSpan.FromSeconds(5), http, https));
            Assert.Throws<ArgumentException>(() => new ClientSettings("token", false, TimeSpan.FromDays(11), http, https));
            Assert.Throws<ArgumentException>(() => new ClientSettings("token", false, TimeSpan.FromDays(1), http, new Uri("https://other.example/")));
            // A null user agent product falls back to LanvoTo-API-Client.
            Assert.Equal("LanvoTo-API-Client", new ClientSettings("token", false, TimeSpan.FromSeconds(10), http, https, null).UserAgentProduct);
        }

        [Fact]
        public void Clone_KeepsWhatIsNotOverridden()
        {
            // Only the token and AlwaysSSL are overridden, so the addresses, max age and request
            // timeout must carry over from the original or the defaults.
            var clone = NewSettings().Clone(apiToken: "other", alwaysSSL: true);

            Assert.Equal("other", clone.APIToken);
            Assert.True(clone.AlwaysSSL);
            Assert.Equal(new Uri("http://host.example/api/"), clone.BaseAddress);
            Assert.Equal(TimeSpan.FromDays(1), clone.UserTokenMaxAge);
            Assert.Equal(TimeSpan.FromSeconds(ClientSettings.DEFAULT_RequestTimeoutSeconds), clone.DefaultRequestTimeout);
        }

        [Fact]
        public void PersistedValues_RoundTripThroughThePreferences()
        {
            var settings = NewSettings();
            // DateTime equality compares ticks only, so these asserts check the values and not the
            // kinds.
            var issued = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var checkedAt = new DateTime(2026, 3, 4, 5, 6, 7);

            settings.SessionID = "session";
            settings.UserToken = new UserToken("user", "user-token", issued);
            settings.UserPassword = new StoredPassword("user", 4096, new byte[] { 1, 2, 255 });
            settings.LastVersionCheck = checkedAt;

            // A second object reads the values back through the process-wide preferences store,
            // not from the object that wrote them.
            var read = NewSettings();
            Assert.Equal("session", read.SessionID);
            Assert.Equal("user", read.UserToken.UserName);
            Assert.Equal("user-token", read.UserToken.Token);
            Assert.Equal(issued, read.UserToken.IssuedUtc);
            Assert.Equal("user", read.UserPassword.UserName);
            Assert.Equal(4096, read.UserPassword.Iterations);
            Assert.Equal(new byte[] { 1, 2, 255 }, read.UserPassword.Stretched);
            Assert.Equal(checkedAt, read.LastVersionCheck);
            // A stored value that fails to parse gives the caller's default.
            settings.SetLocal("Unparsable", "<Location");
            Assert.Equal("XYZ", read.GetLocal("Unparsable", new Location { Country = "XYZ" }).Country);
            // Null is written back to the key so the bad value does not stay in the shared store.
            settings.SetLocal<string>("Unparsable", null);

            // Setting each value to null must remove it, and the other object then reads null.
            settings.SessionID = null;
            settings.UserToken = null;
            settings.UserPassword = null;
            settings.LastVersionCheck = null;
            Assert.Null(read.SessionID);
            Assert.Null(read.UserToken);
            Assert.Null(read.UserPassword);
            Assert.Null(read.LastVersionCheck);
        }

        [Fact]
        public void DefaultLocation_FromNetworkSimOrCulture()
        {
            var telephony = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // With no data connection, the SIM country fr gives FRA.
                telephony.SimCountryIso = "fr";
                Assert.Equal("FRA", NewSettings().DefaultLocation.Country);

                // Once data is connected, the network country de wins over the SIM's fr.
                telephony.DataState = DataConnectionStatus.Connected;
                telephony.NetworkCountryIso = "de";
                Assert.Equal("DEU", NewSettings().DefaultLocation.Country);

                // A CDMA network's country is not trusted, so the SIM's is taken.
                telephony.NetworkType = NetworkType.Cdma;
                Assert.Equal("FRA", NewSettings().DefaultLocation.Country);

                // With data disconnected, the network country de is ignored even though it is
                // still set, and with no SIM country the culture's region CA gives CAN.
                telephony.SimCountryIso = string.Empty;
                telephony.NetworkType = NetworkType.Unknown;
                telephony.DataState = DataConnectionStatus.Disconnected;
                CultureInfo.CurrentCulture = new CultureInfo("fr-CA");
                Assert.Equal("CAN", NewSettings().DefaultLocation.Country);

                // A neutral culture names no region.
                CultureInfo.CurrentCulture = new CultureInfo("fr");
                // When neither telephony nor culture names a country, the default is GBR.
                Assert.Equal("GBR", NewSettings().DefaultLocation.Country);
            }
            finally
            {
                // Telephony and culture are process-wide, so they are put back even if an assert
                // fails.
                telephony.SimCountryIso = telephony.NetworkCountryIso = string.Empty;
                telephony.NetworkType = NetworkType.Unknown;
                telephony.DataState = DataConnectionStatus.Disconnected;
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void IsSignedIn_OnlyWithAFreshToken()
        {
            var settings = NewSettings();
            try
            {
                settings.UserToken = new UserToken("user", "user-token", DateTime.UtcNow);
                Assert.True(settings.IsSignedIn());

                // A token a day old already reaches the one-day max age from NewSettings and no
                // longer counts as signed in.
                settings.UserToken = new UserToken("user", "user-token", DateTime.UtcNow.AddDays(-1));
                Assert.False(settings.IsSignedIn());
            }
            finally
            {
                // The token is cleared in finally so no other test finds one in the shared store.
                settings.UserToken = null;
            }
            Assert.False(settings.IsSignedIn());
        }

        [Fact]
        public void GetAbsoluteUri_PlainOrSSL()
        {
            // A plain call uses the http base, a secure operation uses the https base, and
            // AlwaysSSL sends every call to https.
            Assert.Equal(new Uri("http://host.example/api/jobs"), NewSettings().GetAbsoluteUri("jobs"));
            Assert.Equal(new Uri("https://host.example/api/jobs"), NewSettings().GetAbsoluteUri("jobs", isSecureOperation: true));
            Assert.Equal(new Uri("https://host.example/api/jobs"), NewSettings(alwaysSSL: true).GetAbsoluteUri("jobs"));
        }
    }
}
