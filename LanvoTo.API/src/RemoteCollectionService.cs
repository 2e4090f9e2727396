namespace LanvoTo.API
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a base for services that load a collection of objects once and look its items up by key.
    /// </summary>
    /// <typeparam name="TKey">The type of the key of an item.</typeparam>
    /// <typeparam name="T">The type of item stored in the collection.</typeparam>
    /// <typeparam name="TCollection">The collection type used to store items.</typeparam>
    public abstract class RemoteCollectionService<TKey, T, TCollection>: IRemoteCollectionService<TCollection>
        where TCollection: List<T>
    {
        private Lazy<Task<TCollection>> _collection;
        private Lazy<Task<Dictionary<TKey, T>>> _index;

        /// <summary>
        /// Initialises a new <see cref="RemoteCollectionService{TKey, T, TCollection}"/> object.
        /// </summary>
        /// <param name="client">The client to use when communicating with the remote API.</param>
        /// <param name="cache">The cache to load the collection through; when null, it is loaded from the client.</param>
        /// <exception cref="ArgumentNullException">The supplied <see cref="IClient"/> is a null reference</exception>
        public RemoteCollectionService( IClient client, IWebServiceObjectCache cache = null )
        {
            client.ThrowIfNull( "client" );

            PrepareLoad( client, cache );
        }

        /// <summary>
        /// Sets up the collection and its index to be built on first use, so the collection is loaded once and only
        /// when needed.
        /// </summary>
        private void PrepareLoad( IClient client, IWebServiceObjectCache cache )
        {
            _collection = new Lazy<Task<TCollection>>( () => Load( client, cache ) );
            _index = new Lazy<Task<Dictionary<TKey, T>>>( BuildIndex );
        }

        private async Task<TCollection> Load( IClient client, IWebServiceObjectCache cache )
        {
            try
            {
                return await ( cache != null ? cache.GetObject<TCollection>( LoadAll ) : LoadAll( client ) );
            }
            catch
            {
                // A failed load is not kept, so the next call loads the collection again.
                PrepareLoad( client, cache );
                throw;
            }
        }

        /// <summary>
        /// Loads the whole collection from the specified <see cref="IClient"/>.
        /// </summary>
        protected abstract Task<TCollection> LoadAll( IClient client );

        /// <summary>
        /// Gets the key of an item.
        /// </summary>
        protected abstract TKey GetKeyFor( T item );

        /// <summary>
        /// Gets the comparer used to look up keys: the default comparer of <typeparamref name="TKey"/>.
        /// </summary>
        protected virtual IEqualityComparer<TKey> GetKeyComparer()
        {
            return EqualityComparer<TKey>.Default;
        }

        /// <summary>
        /// Gets the whole collection, loaded once; after a failed load the next call loads it again.
        /// </summary>
        public Task<TCollection> GetUnderlyingCollection()
        {
            return _collection.Value;
        }

        /// <summary>
        /// Gets the items with the specified keys, in the order asked; keys with no item are left out.
        /// </summary>
        /// <param name="ids">The keys to look up. Pass an empty or null list to get all items, in the collection's order.</param>
        protected async Task<IReadOnlyList<T>> GetItems( IEnumerable<TKey> ids )
        {
            if( !ids.NotNullAndAny() )
                return await GetUnderlyingCollection();

            var index = await _index.Value;
            var items = new List<T>();
            foreach( var id in ids )
            {
                T item;
                if( index.TryGetValue( id, out item ) )
                    items.Add( item );
            }
            return items;
        }

        /// <summary>
        /// Gets the item with the specified key, or the default of <typeparamref name="T"/> (null) when there is none.
        /// </summary>
        protected async Task<T> GetItem( TKey id )
        {
            T item;
            return ( await _index.Value ).TryGetValue( id, out item ) ? item : default( T );
        }

        private async Task<Dictionary<TKey, T>> BuildIndex()
        {
            var index = new Dictionary<TKey, T>( GetKeyComparer() );
            foreach( var item in await GetUnderlyingCollection() )
                index[GetKeyFor( item )] = item;
            return index;
        }
    }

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
