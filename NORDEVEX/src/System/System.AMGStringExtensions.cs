using System;

namespace System
{
    /// <summary>
    /// Extensions used on instances of strings.
    /// </summary>
    public static class AMGStringExtensions
    {
        /// <summary>
        /// Replaces the format items in a string with the string representations of the arguments, as <see cref="string.Format(string, object[])"/> does.
        /// </summary>
        /// <param name="format">Composite format string.</param>
        /// <param name="args">Objects to format.</param>
        /// <returns>The formatted string.</returns>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Determines whether a string is null, empty or made of white space only.
        /// </summary>
        /// <param name="value">String to check.</param>
        /// <returns><c>true</c> when the string is null, empty or white space only.</returns>
        public static bool IsWhitespaceOrNull(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Determines whether a string holds at least one character that is not white space.
        /// </summary>
        /// <param name="value">String to check.</param>
        /// <returns><c>true</c> when the string is neither null, empty nor white space only.</returns>
        public static bool IsNotWhitespaceOrNull(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Ensures that a string is not null, empty or white space only.
        /// </summary>
        /// <param name="value">String to check.</param>
        /// <param name="parameterName">Name of parameter being checked - will be used in thrown exception.</param>
        /// <exception cref="ArgumentNullException">Thrown when the string is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the string is empty or white space only.</exception>
        public static void ThrowIfWhitespaceOrNull(this string value, string parameterName)
        {
            value.ThrowIfNull(parameterName);
            value.ThrowIf(v => v.IsWhitespaceOrNull(), parameterName, "Value cannot be empty or white space only");
        }

        /// <summary>
        /// Decodes a string of hexadecimal digits, two a byte.
        /// </summary>
        /// <param name="value">Hexadecimal string, such as one made by ToHexString.</param>
        /// <returns>The bytes the string represents.</returns>
        /// <exception cref="FormatException">Thrown when the string is not a valid hexadecimal string.</exception>
        public static byte[] FromHexString(this string value)
        {
            value.ThrowIfNull("value");
            return Convert.FromHexString(value);
        }
    }
}
