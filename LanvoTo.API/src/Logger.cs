/*
 * Writes log lines to the Android log under a tag equal to this class's namespace. Each line is
 * prefixed with a running sequence number and the seconds elapsed since the type was initialized.
 * The per-level methods all funnel into Log, which drops Verbose messages before anything is
 * written. LogException unpacks aggregate exceptions and writes one line per stack frame, and
 * LogStackTrace writes the current call stack with its own frames removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Util;
using System.Text.RegularExpressions;

namespace LanvoTo.API
{
	internal static class Logger 
	{
		private static readonly object _logCountLocker = new object ();
		private static DateTime _logStart = DateTime.UtcNow;
		private static int _logCount = 0;
		private static Lazy<string> _logTag = new Lazy<string>(() => typeof(Logger).Namespace);

		/// <summary>
		/// The lock keeps IDs unique and strictly increasing across threads, and the first message
		/// gets 1.
		/// </summary>
		private static int NextLogID()
		{
			lock (_logCountLocker)
				return _logCount = _logCount + 1;
		}

		private static string LogTag
		{
			get
			{
				return _logTag.Value;
			}
		}

		/// <summary>
		/// These patterns match the frames of LogStackTrace itself and of the
		/// Environment.StackTrace getter, so the printed trace starts at the caller.
		/// </summary>
		private static Regex RXLogStackTrace = new Regex (@"\s*at.*?LogStackTrace\(.*$");
		private static Regex RXGetStackTrace = new Regex (@"\s*at.*?System\.Environment\.get_StackTrace\(.*$");

		public static void LogVerbose (string format, params object[] formatArgs)
		{			
			Log (LogPriority.Verbose, format, formatArgs);
		}

		public static void LogDebug (string format, params object[] formatArgs)
		{			
			Log (LogPriority.Debug, format, formatArgs);
		}

		public static void LogInfo (string format, params object[] formatArgs)
		{			
			Log (LogPriority.Info, format, formatArgs);
		}
		
		public static void LogAssert (string format, params object[] formatArgs)
		{
			Log (LogPriority.Assert, format, formatArgs);
		}
		
		public static void LogWarning (string format, params object[] formatArgs)
		{		
			Log (LogPriority.Warn, format, formatArgs);
		}

		public static void LogError (string format, params object[] formatArgs)
		{		
			Log (LogPriority.Error, format, formatArgs);
		}

		public static void LogException(Exception ex)
		{
			var ae = ex as AggregateException;
			if (ae != null)
			{
				// Flatten unwraps nested aggregates so the recursive call logs each leaf
				// exception; returning true marks each one as handled, so Handle does not rethrow.
				ae.Flatten ().Handle (e =>
				{
					LogException (e);
					return true;
				});
				return;
			}

			LogError ("Exception type {0}, message: {1}", ex.GetType (), ex.Message);
			LogError ("Stack trace:");
			if (ex.StackTrace.IsNotWhitespaceOrNull ())
			{
				// Splitting on either CR or LF and dropping blank entries yields one trimmed frame
				// per line.
				foreach (var s in ex.StackTrace.Split ("\r\n".ToCharArray (), StringSplitOptions.RemoveEmptyEntries).Select (s => s.Trim ()).Where (s => s.IsNotWhitespaceOrNull ()))
					LogError ("\t{0}", s);
			}
		}

		public static void LogException(APIRequestFailedException ex)
		{
			if (ex == null)
				return;

			// The cast selects the general overload; without it, this call would resolve back to
			// this method and recurse.
			LogException ((Exception)ex);

			var ae = ex.InnerException as AggregateException;
			if (ae != null)
				LogException (ae);
		}

		public static void LogStackTrace (LogPriority priority = LogPriority.Verbose)
		{
			var stack = Environment.StackTrace.Split ("\r\n".ToCharArray ());
			foreach (var s in stack.Where (ss => !RXLogStackTrace.IsMatch (ss) && !RXGetStackTrace.IsMatch (ss)))
				Log (priority, s);
		}

		public static void Log (LogPriority priority, string format, params object[] formatArgs)
		{
			if (priority == LogPriority.Verbose)
				return;

			// The prefix, built from the next ID and the elapsed seconds, is prepended to the
			// caller's format, so formatArgs still fill the caller's placeholders.
			Android.Util.Log.WriteLine (priority, LogTag, "(#{0} +{1}s): ".FormatWith (NextLogID (), (DateTime.UtcNow-_logStart).TotalSeconds) + format, formatArgs);
		}
	}
}
