using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NORDEVEX.Authentication {
	/// <summary>
	/// Extensions to a <see cref="SCRAMMessage"/>. Provides a dictionary like (read-only) view of key-value pairs of extensions.
	/// </summary>
	public class SCRAMMessageExtensions : IEnumerable<KeyValuePair<string, string>> {
		/// <summary>
		/// Holds at most one entry per single-letter name, because Parse rejects duplicates.
		/// </summary>
		private readonly Dictionary<string, string> _innerDictionary;

		/// <summary>
		/// Regular expression matcher for a complete extensions expression.
		/// </summary>
		private static readonly Regex Extension_Regex = new Regex(@"^[a-z]=[^,]+(,[a-z]=[^,]+)*$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Regular expression matcher for a valid single extension name.
		/// </summary>
		private static readonly Regex Extension_Name_Regex = new Regex(@"^[a-z]$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Parses a string representing a set of extensions and outputs an instance of <see cref="SCRAMMessageExtensions"/>.
		/// </summary>
		/// <param name="s">String to parse</param>
		/// <returns><see cref="SCRAMMessageExtensions"/> the extensions represented by the string</returns>
		public static SCRAMMessageExtensions Parse(string s) {
			// Null, empty and whitespace-only input is rejected before any parsing.
			s.ThrowIfWhitespaceOrNull("s");

			// The regular expression is anchored at the start, but the check is repeated here to
			// give a clearer error message for leading whitespace.
			if (s.TrimStart() != s)
				throw new System.ArgumentException("Leading whitespace is not allowed", "s");

			// Only comma-separated pairs of the form "letter=value" with non-empty values pass,
			// for example "a=1,b=xyz". After this check the loop below can rely on a letter at
			// each pair start and '=' right after it.
			if (!Extension_Regex.IsMatch(s))
				throw new System.ArgumentException("Input string is not in the correct format", "s");

			Dictionary<string, string> kvps = new Dictionary<string, string>();
			string name;
			string value;
			// The index is incremented before the bound test. Starting at -1 makes the first pass
			// read index 0, and after i = nextSeparator the next pass skips the comma.
			for (int i = -1; (i = i + 1) < s.Length;) {

				// The regular expression guarantees that the name is exactly one character, so it
				// is taken directly from the string.
				name = new string(s[i], 1);
				// Skip the next = char
				// Moves past the name letter and the '=' to the first character of the value. For
				// "a=1", i goes from 0 to 2.
				i += 2;
				// Find the next separator
				int nextSeparator = s.IndexOf(",", i);

				// Or use the rest of the string if reached the end
				if (nextSeparator == -1)
					nextSeparator = s.Length;

				// Example: with s = "a=1,b=22" and i = 2, the next separator is at 3, so the value
				// is "1". The following pass reads "b" at 4 and the value "22" up to the end at 8.
				value = s.Substring(i, nextSeparator - i);

				// Names are compared case-sensitively here, even though the regular expression
				// ignores case, so "a=1,A=2" gives two separate entries.
				if (!kvps.ContainsKey(name))
					kvps[name] = value;
				else
					throw new System.ArgumentException("Duplicate extension in string - all extension names must be unique", "s");

				i = nextSeparator;
			}

			// Ownership of the dictionary passes to the new instance, which exposes it only for
			// reading.
			return new SCRAMMessageExtensions(kvps);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SCRAMMessageExtensions"/> class.
		/// </summary>
		public SCRAMMessageExtensions() {
			_innerDictionary = new Dictionary<string, string>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SCRAMMessageExtensions"/> class.
		/// </summary>
		/// <param name="keyValues">Key value pairs to initialize the extensions with.</param>
		private SCRAMMessageExtensions(Dictionary<string, string> keyValues) {
			// The argument must not be null, so every instance has a dictionary and the readers
			// never need a null check.
			keyValues.ThrowIfNull("keyValues");
			_innerDictionary = keyValues;
		}

		/// <summary>
		/// Retrieves the value of the specified extension.
		/// </summary>
		/// <param name="extnName">Name of extension to retrieve.</param>
		/// <returns>Value of the extension</returns>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">Thrown when the extension cannot be found in the set of extensions.</exception>
		public string this[string extnName] {
			get {
				return Get(extnName);
			}
		}

		/// <summary>
		/// Retrieves the value of the specified extension.
		/// </summary>
		/// <param name="extnName">Name of extension to retrieve.</param>
		/// <returns>Value of the extension</returns>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">Thrown when the extension cannot be found in the set of extensions.</exception>
		public string Get(string extnName) {
			// Unlike a plain TryGetValue, a missing name throws KeyNotFoundException instead of
			// returning null.
			string ret = null;
			if (!_innerDictionary.TryGetValue(extnName, out ret))
				throw new System.Collections.Generic.KeyNotFoundException();
			return ret;
		}

		/// <summary>
		/// Gets the string representation of the extensions - useable for the sending of to the server.
		/// </summary>
		/// <returns>String representation of the extensions.</returns>
		public override string ToString() {
			// The pairs are emitted in the dictionary's enumeration order, which is not guaranteed
			// to match the order they were parsed in. An empty set gives an empty string.
			return string.Join(",", this._innerDictionary.Select(kvp => "{0}={1}".FormatWith(kvp.Key, kvp.Value)));
		}

        #region IEnumerable<KeyValuePair<string,string>> Members

        /// <summary>
        /// Gets an enumerator that enumerates over the extensions.
        /// </summary>
        /// <returns>An IEnumerator that enumerates over the extensions.</returns>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
			return _innerDictionary.GetEnumerator();
		}

		/// <summary>
		/// The non-generic form forwards to the generic enumerator, so both enumerate the same
		/// entries.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}
		#endregion
	}
}
