using System;
using System.Security.Cryptography;

namespace AMG.Encryption
{
    /// <summary>
    /// Key derivation functions of PKCS #5 (RFC 2898).
    /// </summary>
    public static class PKCS5
    {
        /// <summary>
        /// Derives a key with PBKDF2, using the hash of the given HMAC as its pseudo-random function.
        /// </summary>
        /// <param name="password">Password bytes.</param>
        /// <param name="salt">Salt bytes.</param>
        /// <param name="iterations">Number of iterations - must be positive.</param>
        /// <param name="length">Length of the derived key in bytes - must be positive.</param>
        /// <param name="mac">HMAC whose hash algorithm is used; its key is not used.</param>
        /// <returns>The derived key.</returns>
        /// <exception cref="CryptographicException">Thrown when the HMAC's hash algorithm is not supported for PBKDF2.</exception>
        public static byte[] PBKDF2(byte[] password, byte[] salt, int iterations, int length, HMAC mac)
        {
            password.ThrowIfNull("password");
            salt.ThrowIfNull("salt");
            mac.ThrowIfNull("mac");
            iterations.ThrowOutOfRangeIf(i => i <= 0, "iterations");
            length.ThrowOutOfRangeIf(l => l <= 0, "length");

            return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, new HashAlgorithmName(mac.HashName), length);
        }
    }
}
