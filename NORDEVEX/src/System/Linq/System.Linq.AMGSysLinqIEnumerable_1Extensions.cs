using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Linq {

    /// <summary>
    /// Provides a set of static methods for querying objects that implement
    /// <see cref="IEnumerable{T}"/>.
    /// </summary>
    public static class AMGSysLinqIEnumerable_1Extensions {
        #region Fields
        private static readonly Random _randomiser = new Random();
        #endregion

        #region Methods
        /// <summary>
        /// Returns false both for a null sequence and for an empty one, so callers need only one
        /// check. Any() may start enumerating the sequence, which matters for sequences that can be
        /// read only once.
        /// </summary>
        public static bool NotNullAndAny<T>(this IEnumerable<T> enumerable)
        {
            return enumerable != null && enumerable.Any();
        }

        /// <summary>
        /// Ensures that a sequence is neither null nor empty.
        /// </summary>
        /// <param name="enumerable">Sequence to check.</param>
        /// <param name="parameterName">Name of parameter being checked - will be used in thrown exception.</param>
        /// <exception cref="ArgumentNullException">Thrown when the sequence is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the sequence has no elements.</exception>
        public static void ThrowIfNullOrNone<T>(this IEnumerable<T> enumerable, string parameterName)
        {
            enumerable.ThrowIfNull(parameterName);
            enumerable.ThrowIf(e => !e.Any(), parameterName, "Sequence must contain at least one element");
        }

        /// <summary>
        /// Ensures that no element of a sequence matches a predicate.
        /// </summary>
        /// <param name="enumerable">Sequence to check.</param>
        /// <param name="predicate">Condition that no element may meet.</param>
        /// <param name="parameterName">Name of parameter being checked - will be used in thrown exception.</param>
        /// <param name="message">Message to include in thrown exception.</param>
        /// <exception cref="ArgumentException">Thrown when an element matches the predicate.</exception>
        public static void ThrowIfAny<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate, string parameterName, string message = null)
        {
            enumerable.ThrowIfNull(parameterName);
            predicate.ThrowIfNull("predicate");
            enumerable.ThrowIf(e => e.Any(predicate), parameterName, message);
        }
        #endregion
    }
}
