namespace LanvoTo.API
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a specialized <see cref="IRemoteCollectionService{CurrencyCollection}"/> that describes a caching component
    /// for a collection of <see cref="Currency"/> objects.
    /// </summary>
    public class CurrencyService: RemoteCollectionService<string, Currency, CurrencyCollection>, ICurrencyService, IRemoteCollectionService<CurrencyCollection>
    {
        /// <summary>
        /// Initializes a new <see cref="CurrencyService"/> object that uses the specified <see cref="IClient"/>.
        /// </summary>
        /// <param name="client">The <see cref="IClient"/> to use when loading currencies.</param>
        /// <param name="cache">The <see cref="IWebServiceObjectCache"/> containing the list of currencies.</param>
        public CurrencyService( IClient client, IWebServiceObjectCache cache = null ):
            base( client, cache )
        {
        }

        /// <summary>
        /// Loads all <see cref="Currency"/> objects from the specified <see cref="IClient"/>.
        /// </summary>
        /// <param name="client">The <see cref="IClient"/> to use when loading currencies.</param>
        /// <returns>A list of <see cref="Currency"/> objects.</returns>
        protected override Task<CurrencyCollection> LoadAll( IClient client )
        {
            // Returns the client's task unchanged. No filtering happens here, so the result holds
            // every currency the service returns.
            return client.GetCurrencies();
        }

        /// <summary>
        /// Gets the ID of the currency.
        /// </summary>
        /// <param name="item">The <see cref="Currency"/> object.</param>
        /// <returns>The globally-unique ID of the <paramref name="item"/>.</returns>
        protected override string GetKeyFor( Currency item )
        {
            // The currency ID is the lookup key. This class derives from the three-argument base
            // directly, so the case-insensitive comparer of RemoteCollectionService<T,
            // TCollection> does not apply here.
            return item.ID;
        }

        /// <summary>
        /// Gets a list of currencies.
        /// </summary>
        /// <param name="ids">The optional list of IDs to load.  Pass an empty or null list to load all.</param>
        /// <returns>An <see cref="IReadOnlyList{Currency}"/> containing the list of requested currencies.</returns>
        public Task<IReadOnlyList<Currency>> GetCurrencies( IEnumerable<string> ids = null )
        {
            // Thin wrapper that exposes the base GetItems through ICurrencyService.
            return GetItems( ids );
        }

        /// <summary>
        /// Gets a single currency
        /// </summary>
        /// <param name="id">The ID of the currency to retrieve.</param>
        /// <returns>The requested currency, or null if the item doesn't exist.</returns>
        public Task<Currency> GetCurrency( string id )
        {
            // Thin wrapper that exposes the base GetItem through ICurrencyService.
            return GetItem( id );
        }
    }
}
