using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using AMG.Encryption;

namespace NORDEVEX {
    public interface ISecurePasswordGenerator {
        /// <summary>
        /// Generates a hashed password from the given parameters.
        /// </summary>
        /// <param name="clearPassword">Unhashed password</param>
        /// <param name="salt">Salt to use in password hashing</param>
        /// <param name="iterations">The number of iterations</param>
        /// <returns>Nonsensical hash of unhashed password</returns>
        byte[] GeneratePassword(string clearPassword, string salt, int iterations);
    }

    /// <summary>
    /// Derives a password hash with PBKDF2 (RFC 2898), using an HMAC named at construction.
    /// </summary>
    public class RFC2898PasswordGenerator : ISecurePasswordGenerator {
        /// <summary>
        /// Covers character codes 33–125 and 161–254, which leaves out the space, control
        /// characters and the range 127–160.
        /// </summary>
        private static readonly char[] SaltChars = Enumerable.Range(33, 93).Concat(Enumerable.Range(161, 94)).Select(i => (char)i).ToArray();

        public static readonly Encoding DefaultEncoding = Encoding.UTF8;

        private string _macAlgorithmName;

        /// <summary>
        /// Gets or sets the MAC algorithm name to be used (as a string)
        /// </summary>
        public string MacAlgorithmName
        {
            get { return _macAlgorithmName; }
            // The name is accepted only if HashAlgorithm.Create makes an HMAC for it; an unknown
            // name gives null and a plain hash is no HMAC. Any exception from creation is
            // replaced by an ArgumentException for "value".
            private set
            {
                value.ThrowIfWhitespaceOrNull("value");

                try
                {
                    if (!(HashAlgorithm.Create(value) is HMAC))
                        throw new CryptographicException();
                }
                catch (Exception)
                {
                    throw new ArgumentException("Failed to create a hash algorithm with the passed name", "value");
                }
                _macAlgorithmName = value;
            }
        }

        private readonly Encoding _encoding;

        /// <summary>
        /// Gets an encoding being used to encode the supplied password and salt.
        /// </summary>
        public Encoding Encoding { get { return _encoding; } }

        private int _minIterations;
        private int MinIterationCount
        {
            set { _minIterations = value; }
        }

        private int _maxIterations;
        private int MaxIterationCount
        {
            set { _maxIterations = value; }
        }

        private int _saltSize;
        private int SaltSize
        {
            set { _saltSize = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RFC2898PasswordGenerator"/> class.
        /// </summary>
        /// <param name="macAlgorithmName">Name of an algorithm to use in the MAC within the algorithm.</param>
        /// <param name="minIterations">Minimum number of iterations to perform in HMAC calculation - the greater the number, the longer it will take to compute the hash.</param>
        /// <param name="maxIterations">Maximum number of iterations to perform in HMAC calculation - the greater the number, the longer it will take to compute the hash.</param>
        /// <param name="saltSize">The size of the salt in bytes to randomly generate. Must be non-zero.</param>
        /// <param name="encoding">The encoding to use when encoding passwords and salts. If not supplied, UTF8 will be used.</param>
        public RFC2898PasswordGenerator(string macAlgorithmName = "HMACSHA256", int minIterations = 20000, int maxIterations = 50000, int saltSize = 64, Encoding encoding = null) {
            MacAlgorithmName = macAlgorithmName;
            // The setter for MacAlgorithmName has already run, so an invalid algorithm name is
            // reported before any problem with the numbers.
            minIterations.ThrowIf(i => i < 0, "minIterations", "Value cannot be less than zero");
            // Requires minIterations <= maxIterations. Equal values are allowed, for example both
            // 20000.
            maxIterations.ThrowIf(i => i < minIterations, "maxIterations", "Value must be greater than or equal to minIterations");
            // The message says "greater than or equal to zero", but the check also rejects zero,
            // so saltSize must be at least 1.
            saltSize.ThrowIf(i => i <= 0, "saltSize", "Value must be greater than or equal to zero");

            MinIterationCount = minIterations;
            MaxIterationCount = maxIterations;
            SaltSize = saltSize;

            // A null encoding means UTF-8.
            _encoding = encoding ?? DefaultEncoding;
        }

        public byte[] GeneratePassword(string clearPassword, string salt, int iterations) {
            // Password and salt must not be null, empty or whitespace only. The iteration count
            // must be at least 1.
            clearPassword.ThrowIfWhitespaceOrNull("clearPassword");
            salt.ThrowIfWhitespaceOrNull("salt");
            iterations.ThrowIf(i => i <= 0, "iterations", "Iterations must be a positive integer");

            // A new HMAC is created for each call and disposed afterwards, so calls share no HMAC
            // state.
            using (HMAC macer = HMAC.Create(MacAlgorithmName)) {

                // The output length equals the HMAC size in bytes, for example HashSize 256 bits
                // gives 32 bytes for HMACSHA256. The password and salt are both encoded with the
                // configured encoding, so changing the encoding changes every hash.
                return PKCS5.PBKDF2(Encoding.GetBytes(clearPassword), Encoding.GetBytes(salt), iterations, macer.HashSize / 8, macer);
            }
        }
    }
}
