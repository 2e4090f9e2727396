/*
 * Declares currency lookups over a CurrencyCollection: a list filtered by optional ids, or one
 * currency by id.
 */
using LanvoTo.API.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface ICurrencyService : IRemoteCollectionService<CurrencyCollection>
    {
        Task<IReadOnlyList<Currency>> GetCurrencies(IEnumerable<string> ids = null);
        Task<Currency> GetCurrency(string id);
    }
}
