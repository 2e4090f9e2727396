namespace LanvoTo.API
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides a base for services that load and cache collections of objects.
    /// </summary>
    /// <typeparam name="T">The type of item stored in the collection.</typeparam>
    /// <typeparam name="TCollection">The collection type used to store items.</typeparam>
    public abstract class RemoteCollectionService<T, TCollection>: RemoteCollectionService<string, T, TCollection>
        where TCollection: List<T>
    {
        /// <summary>
        /// Initialises a new <see cref="RemoteCollectionService{T, TCollection}"/> object.
        /// </summary>
        /// <param name="client">The client to use when communicating with the remote API.</param>
        /// <exception cref="ArgumentNullException">The supplied <see cref="IClient"/> is a null reference</exception>
        public RemoteCollectionService( IClient client, IWebServiceObjectCache cache = null ):
            base( client, cache )
        {
        }

        /// <summary>
        /// Gets a string-based comparer used to look up <see cref="string"/> keys.
        /// </summary>
        protected override IEqualityComparer<string> GetKeyComparer()
        {
            // Keys compare ordinally and ignore case, so "usd" and "USD" find the same item on any
            // device culture.
            return StringComparer.OrdinalIgnoreCase;
        }
    }
}
