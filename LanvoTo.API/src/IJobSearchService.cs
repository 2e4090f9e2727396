/*
 * Declares running a job search and building a default JobSearch to start from.
 */
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface IJobSearchService
    {
        Task<JobSearchResults> Search(JobSearch search);
        Task<JobSearch> CreateDefaultSearch();
    }
}
