/*
 * Holds a user name, an iteration count and stretched password bytes, rejecting a blank name, a
 * count of zero or less, or a null or empty array when constructed.
 */
using System;
using System.Linq;

namespace LanvoTo.API
{
    public class StoredPassword
    {
        public StoredPassword(string userName, int iterations, byte[] stretched)
        {
            userName.ThrowIfWhitespaceOrNull(nameof(userName));
            iterations.ThrowIf(i => i <= 0, nameof(iterations), "value must be greater than zero");
            stretched.ThrowIfNullOrNone(nameof(stretched));

            UserName = userName;
            Iterations = iterations;
            // The array reference is kept as passed, so later changes by the caller show here.
            Stretched = stretched;
        }

        public string UserName { get; private set; }

        public int Iterations { get; private set; }

        public byte[] Stretched { get; private set; }
    }
}
