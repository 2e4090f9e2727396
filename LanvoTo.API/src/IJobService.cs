/*
 * Declares fetching one or many jobs by id, plus JobsLoaded and JobsUnloaded events whose
 * delegates pass the sender and the affected job ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public delegate void JobsLoadedEventHandler(object sender, IEnumerable<string> ids);
    public delegate void JobsUnloadedEventHandler(object sender, IEnumerable<string> ids);

    public interface IJobService
    {
        Task<Job> GetJob(string jobID);
        Task<JobCollection> GetJobs(IEnumerable<string> jobIDs);

        event JobsLoadedEventHandler JobsLoaded;
        event JobsUnloadedEventHandler JobsUnloaded;
    }
}
