/*
 * Declares country lookups over a CountryCollection: a list filtered by optional ids, or one
 * country by id.
 */
using LanvoTo.API.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface ICountryService : IRemoteCollectionService<CountryCollection>
    {        
        Task<IReadOnlyList<Country>> GetCountries(IEnumerable<string> ids = null);
        Task<Country> GetCountry(string id);
    }
}
