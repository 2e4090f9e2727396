using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    /// <summary>
    /// Caches each job as a lazily started fetch task, so concurrent requests for one ID share one
    /// fetch; the queue keeps insertion order for eviction.
    /// </summary>
    public class JobService : IJobService
    {
        #region Declarations

        private readonly IClient Client;

        private readonly int _cacheLimit;
        private readonly int _cacheLimitLower;
        public event JobsUnloadedEventHandler JobsUnloaded;
        public event JobsLoadedEventHandler JobsLoaded;

        private readonly ConcurrentQueue<string> _cacheIDOrder = new ConcurrentQueue<string>();
        private readonly ConcurrentDictionary<string, Lazy<Task<Job>>> _cache = new ConcurrentDictionary<string, Lazy<Task<Job>>>();

        private readonly Task<Job> DeletedJobTask = Task.FromResult(Job.DeletedJob);

        #endregion

        public JobService(IClient client, int cacheLimit = 500)
        {
            client.ThrowIfNull(nameof(client));
            cacheLimit.ThrowOutOfRangeIf(i => i < 20, nameof(cacheLimit), "cacheLimit must be at least 20, or there's no point in having a cache");

            Client = client;
            _cacheLimit = cacheLimit;
            // Eviction trims down to three quarters of the limit, e.g. 500 gives 375 (500 -
            // 500/4), leaving headroom so not every call evicts.
            _cacheLimitLower = cacheLimit - cacheLimit / 4;
        }

        #region IJobService Members

        public async Task<Job> GetJob(string jobID)
        {
            jobID.ThrowIfWhitespaceOrNull(nameof(jobID));

            // One ID in gives a one-element collection, so index 0 is the requested job.
            return (await GetJobs(new[] { jobID }))[0];
        }

        /// <summary>
        /// Retrieves a collection of Jobs corresponding to provided Job IDs. The jobs must be in the same order as the
        /// provided ID collection. If an ID is provided for a job that no longer exists (an old ID) then a placeholder
        /// deleted Job is returned.
        /// </summary>
        /// <param name="jobIDs">The collection of Job IDs</param>
        /// <returns></returns>
        public async Task<JobCollection> GetJobs(IEnumerable<string> jobIDs)
        {
            jobIDs.ThrowIfNullOrNone(nameof(jobIDs));
            jobIDs.ThrowIfAny(j => j.IsWhitespaceOrNull(), nameof(jobIDs), "One or more job IDs is/are null or entirely whitespace");

            var requestedIDsArray = jobIDs.ToArray();

            // Pre-allocate list for jobs we need to retrieve to largest possible size to avoid copying on grow
            var toGetJobIDPosns = new List<Tuple<string, int>>(requestedIDsArray.Length);
            var returnTasks = new Task<Job>[requestedIDsArray.Length];

            var newJobTasks = new List<Tuple<Task<Job>, string>>();

            // For each requested job, does it exist in the cache?
            Lazy<Task<Job>> cachedJob = null;
            int i = 0;
            foreach (var jobID in jobIDs)
            {
                // A cached entry is checked before the "#deleted#" marker, so that ID maps to the
                // placeholder only when not cached.
                if (_cache.TryGetValue(jobID, out cachedJob))
                {
                    returnTasks[i] = cachedJob.Value;
                }
                else if (jobID.Equals("#deleted#"))
                {
                    returnTasks[i] = DeletedJobTask;
                }
                else
                {
                    // List of jobs we need to retrieve
                    toGetJobIDPosns.Add(new Tuple<string, int>(jobID, i));
                }

                ++i;
            }

            if (toGetJobIDPosns.Count != 0)
            {
                // The batch is fetched once, in the order of toGetJobIDPosns, so subPos below is
                // each ID's index into its result.
                var clientGetJobsTask = Client.GetJobs(toGetJobIDPosns.Select(t => t.Item1));

                int subPos = 0;
                foreach (var jobIDToGet in toGetJobIDPosns)
                {
                    // The factory runs inside GetOrAdd and reads subPos before the increment. If
                    // another caller added the ID first, its entry is used and this batch's slot
                    // is ignored; a discarded Lazy never runs, so it never records itself in
                    // newJobTasks.
                    returnTasks[jobIDToGet.Item2] = _cache.GetOrAdd(jobIDToGet.Item1, s =>
                                                                          GetLazyJobInitialiser(clientGetJobsTask, subPos,
                                                                                                jobIDToGet.Item1, newJobTasks)
                                                         ).Value;
                    ++subPos;
                }
            }

            // Wait for all tasks in returnTasks to complete
            JobCollection retVal;
            try
            {
                retVal = new JobCollection(await Task.WhenAll(returnTasks));
            }
            catch
            {
                // A failed fetch is not kept, so a later request for its IDs asks the client again.
                foreach (var newJob in newJobTasks.Where(t => t.Item1.IsFaulted || t.Item1.IsCanceled))
                    _cache.TryRemove(newJob.Item2, out cachedJob);
                throw;
            }

            // Listeners hear of new jobs only after every requested task has completed.
            if (newJobTasks.Count != 0)
            {
                OnAddedToCache(newJobTasks);
            }

            return retVal;
        }
        #endregion

        #region Private members

        /// <summary>
        /// Called when new jobs are added to the cache. Removes (juuust) the required number of entries from the cache
        /// when necessary. Then enqueues the new Job references.
        /// </summary>
        /// <param name="newJobTasks"></param>
        private void OnAddedToCache(List<Tuple<Task<Job>, string>> newJobTasks)
        {
            if (newJobTasks.Count == 0)
            {
                return;
            }

            // Am I already over the maximum cache size?
            // If yes, we need to remove old items to make space for new ones
            if (_cacheIDOrder.Count > _cacheLimit)
            {
                // Remove more than the bare minmum we need to if the upper cache limit is hit to give up some headroom such
                // that .Count + newJobTasks.Count <= _cacheLimitLower
                var jobIDsToBeRemoved = new List<string>();
                string tmp;
                // Trimming starts only above the upper limit, then dequeues until the queue plus
                // the new jobs fit the lower one, e.g. limit 500, queue 501, 10 new: 136 dequeued,
                // leaving 365.
                while (_cacheIDOrder.Count + newJobTasks.Count > _cacheLimitLower && _cacheIDOrder.TryDequeue(out tmp))
                {
                    jobIDsToBeRemoved.Add(tmp);
                }

                if (jobIDsToBeRemoved.Count != 0)
                {
                    Lazy<Task<Job>> jobToRemove;
                    var removedNotAlreadyRemovedFromQueue = new List<string>();

                    // Work through the list of items to remove from the cache...
                    foreach (string jobIDToRemove in jobIDsToBeRemoved)
                    {
                        // Try to remove it from the cache
                        if (_cache.TryRemove(jobIDToRemove, out jobToRemove))
                        {
                            // Performed atomically, if we can we could rapidly add -> remove.
                            // We can't guarantee FIFO queue behaviour in that case, but it's ok
                            // since it just means (effectively) that cache->last-accessed timer
                            // is longer than it should be.

                            // If the key was successfully removed...
                            // Now we need to check whether it was us that did the job transition
                            // from the task -> gotten job whose ID will still be in the _cacheIDOrder
                            // queue at this point.
                            Task.WaitAll(new[] { jobToRemove.Value });

                            // Waiting first means a job is told it is unloading only after its
                            // fetch has finished.
                            if (jobToRemove.Value.IsCompleted && !jobToRemove.Value.IsFaulted)
                            {
                                jobToRemove.Value.Result.OnJobServiceUnloading();
                            }

                            // Now add it to the list of removed IDs that we'll inform listeners about
                            removedNotAlreadyRemovedFromQueue.Add(jobIDToRemove);
                        }
                    }

                    // Inform all listeners that jobs have been removed
                    if (JobsUnloaded != null)
                    {
                        // Only IDs this call actually removed from the dictionary are reported; an
                        // ID already gone is skipped.
                        JobsUnloaded(this, removedNotAlreadyRemovedFromQueue);
                    }
                }
            }

            // Enqueue the newly retrieved jobs into the queue
            foreach (var newJob in newJobTasks)
            {
                // New IDs are enqueued after trimming, so they are never among those evicted by
                // this call.
                _cacheIDOrder.Enqueue(newJob.Item2);
            }

            if (JobsLoaded != null)
            {
                JobsLoaded(this, newJobTasks.Select(t => t.Item2).ToArray());
            }
        }

        private Lazy<Task<Job>> GetLazyJobInitialiser(Task<JobCollection> jobsTask, int subPos, string jobID, List<Tuple<Task<Job>, string>> targetTasks)
        {
            return new Lazy<Task<Job>>(() =>
            {
                // Runs when the entry's Value is first read, recording the task in the list given
                // when the entry was created, so that GetJobs call reports it as loaded.
                var ret = WaitForAndExtract(jobsTask, subPos);

                targetTasks.Add(new Tuple<Task<Job>, string>(ret, jobID));
                return ret;
            });
        }

        private async Task<Job> WaitForAndExtract(Task<JobCollection> getJobsTask, int pos)
        {
            var job = (await getJobsTask)[pos];

            // A null slot in the batch result stands for a job that no longer exists, so the
            // shared deleted placeholder is returned.
            return (job != null) ? job : DeletedJobTask.Result;
        }
        #endregion
    }
}
