using System;

namespace System
{
    /// <summary>
    /// Extensions used on arrays of bytes.
    /// </summary>
    public static class AMGByteArrayExtensions
    {
        /// <summary>
        /// Encodes bytes as a string of hexadecimal digits, two a byte.
        /// </summary>
        /// <param name="bytes">Bytes to encode.</param>
        /// <returns>The hexadecimal string, which FromHexString decodes.</returns>
        public static string ToHexString(this byte[] bytes)
        {
            bytes.ThrowIfNull("bytes");
            return Convert.ToHexString(bytes);
        }
    }
}
