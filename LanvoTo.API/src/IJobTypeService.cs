/*
 * Declares job-type lookups over a JobTypeCollection: a list filtered by optional ids, or one type
 * by id.
 */
using LanvoTo.API.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface IJobTypeService : IRemoteCollectionService<JobTypeCollection>
    {        
        Task<IReadOnlyList<JobType>> GetJobTypes(IEnumerable<string> ids = null);
        Task<JobType> GetJobType(string id);
    }
}
