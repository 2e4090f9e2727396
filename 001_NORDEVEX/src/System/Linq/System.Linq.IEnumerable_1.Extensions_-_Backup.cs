using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Linq {

    //
    // Summary:
    //     Provides a set of static (Shared in Visual Basic) methods for querying objects
    //     that implement System.Collections.Generic.IEnumerable<T>.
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
        #endregion
    }
}
