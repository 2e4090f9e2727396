/*
 * Declares industry lookups over an IndustryCollection: a list filtered by optional ids, or one
 * industry by id.
 */
using LanvoTo.API.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface IIndustryService : IRemoteCollectionService<IndustryCollection>
    {
        Task<IReadOnlyList<Industry>> GetIndustries(IEnumerable<string> ids = null);
        Task<Industry> GetIndustry(string id);
    }
}
