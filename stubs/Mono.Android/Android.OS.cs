// Stand-in for Android's Android.OS.Build (Mono.Android): the values of a plain device.
namespace Android.OS
{
	/// <summary>
	/// Information about the device, as Android reports it.
	/// </summary>
	public static class Build
	{
		/// <summary>
		/// Gets the maker of the device.
		/// </summary>
		public static string Manufacturer { get; } = "Generic";

		/// <summary>
		/// Gets the model of the device.
		/// </summary>
		public static string Model { get; } = "Generic Phone";

		/// <summary>
		/// Gets the string that identifies the build of the system.
		/// </summary>
		public static string Fingerprint { get; } = "generic/phone/phone:9/PQ3A.190801.002/1:user/release-keys";

		/// <summary>
		/// Version of the system.
		/// </summary>
		public static class VERSION
		{
			/// <summary>
			/// Gets the API level of the system.
			/// </summary>
			public static int SdkInt { get; } = 28;
		}
	}
}
