// Stand-in for Android's Android.Util.Log (Mono.Android): writes to standard error.
using System;

namespace Android.Util
{
	/// <summary>
	/// Priority of a log line; the values are Android's.
	/// </summary>
	public enum LogPriority
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
		Assert = 7
	}

	/// <summary>
	/// The system log.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// Writes a formatted line with a priority and a tag.
		/// </summary>
		public static void WriteLine(LogPriority priority, string tag, string format, params object[] args)
		{
			Console.Error.WriteLine("{0}/{1}: {2}", priority, tag, args == null || args.Length == 0 ? format : string.Format(format, args));
		}
	}
}
