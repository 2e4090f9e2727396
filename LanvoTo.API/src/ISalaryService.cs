/*
 * Declares salary lookups over a SalaryBandsCollection: bands filtered by optional country,
 * currency and frequency strings, and salary frequencies listed by optional ids or fetched one by
 * id.
 */
using LanvoTo.API.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface ISalaryService : IRemoteCollectionService<SalaryBandsCollection>
    {
        Task<IReadOnlyList<SalaryBands>> GetSalaryBands(string country = null, string currency = null, string frequency = null);
        Task<IReadOnlyList<SalaryFrequency>> GetSalaryFrequencies(IEnumerable<string> ids = null);
        Task<SalaryFrequency> GetSalaryFrequency(string id);
    }
}
