// Stand-in for Android's Android.Telephony (Mono.Android): a device with no data connection or
// SIM until its values are set.
namespace Android.Telephony
{
	/// <summary>
	/// State of the mobile data connection.
	/// </summary>
	public enum DataConnectionStatus
	{
		Disconnected = 0,
		Connected = 2
	}

	/// <summary>
	/// Kind of mobile network.
	/// </summary>
	public enum NetworkType
	{
		Unknown = 0,
		Cdma = 4
	}

	/// <summary>
	/// The telephony service.
	/// </summary>
	public class TelephonyManager
	{
		public DataConnectionStatus DataState { get; set; }
		public NetworkType NetworkType { get; set; }
		public string NetworkCountryIso { get; set; } = string.Empty;
		public string SimCountryIso { get; set; } = string.Empty;
	}
}
