using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace LanvoTo.API
{
	/// <summary>
	/// A class representing a collection of jobs which exist as the results of a job search.
	/// Although this is publicly accessible, details of the search are not exposed directly. Only the values required to
	/// represent/present the search are returned.
	/// </summary>
	public class JobSearchResultsReader
	{
		Lazy<Task<JobSearchResults>>[] PageTasks;
		bool[] JobDataLoaded;
		readonly IJobSearchService SearchService;
		readonly JobSearch Search;
		readonly object InitialiseLocker = new object();

		JobSearchResults _firstPage;
		JobSearchResults FirstPage
		{
			get { return _firstPage; }
			set { _firstPage = value; }
		}

		ConcurrentDictionary<string, int> JobIDPageMap = new ConcurrentDictionary<string, int>();


        IJobService JobService;

		public static Task<JobSearchResultsReader> Create(JobSearch search, IJobSearchService searchService, IJobService jobService)
		{
			search.ThrowIfNull("search");
			searchService.ThrowIfNull("searchService");
            jobService.ThrowIfNull("jobService");

			return CreateInternal(search, searchService, jobService);
		}

		static async Task<JobSearchResultsReader> CreateInternal(JobSearch search, IJobSearchService searchService, IJobService jobService)
		{
			search = search.Clone();
			// The reader always starts from page 1, because FirstPage supplies the PageSize and
			// PageCount used for every later position.
			if ((search.Page ?? 1) != 1) { search.Page = 1; }
			// Only IDs are fetched per page. Full details come from the job service on demand.
			search.JobIDsOnly = true;

			var firstPage = await searchService.Search(search);

			return new JobSearchResultsReader(search, searchService, jobService, firstPage);
		}

		JobSearchResultsReader(JobSearch search, IJobSearchService searchService, IJobService jobService, JobSearchResults firstPage)
		{
			this.SearchService = searchService;
			this.Search = search;
			this.JobService = jobService;

			// The handler keeps the loaded flags in step with jobs the job service has dropped.
			jobService.JobsUnloaded += jobService_JobsUnloaded;
			Initialise(firstPage);
		}
        void jobService_JobsUnloaded(object sender, IEnumerable<string> e)
        {
			int page;
	        foreach(var jobId in e)
			{
				if(JobIDPageMap.TryGetValue(jobId, out page))
				{
					if (JobDataLoaded[page])
					{
						// whilst this isn't guaranteed to ever be threadsafe, since the one time the loaded value is 
						// explicitly set to false is here, I expect there will never be a problem, 
						// so don't see the need for a concurrent collection.
						JobDataLoaded[page] = false;
					}
				}
			}
        }

		void Initialise(JobSearchResults firstPage)
		{
			// When there are no pages, JobDataLoaded is left unset. Count is then zero, so GetAt
			// rejects every position before it reaches that array.
			if (firstPage.PageCount == 0)
			{
				PageTasks = new Lazy<Task<JobSearchResults>>[1];
			}
			else
			{
				PageTasks = new Lazy<Task<JobSearchResults>>[firstPage.PageCount];
				JobDataLoaded = new bool[firstPage.PageCount];
				for (var i = 1; i <= firstPage.PageCount; i++)
				{
					PageTasks[i - 1] = GetLazyPageTask(i);
				}
			}
			FirstPage = firstPage;
		}

		/// <summary>
		/// Lazy makes sure each page is searched at most once while its search succeeds, and later
		/// callers share the same task; a failed search is replaced, so the next read searches again.
		/// The page number i is 1-based, while the map stores the 0-based index.
		/// </summary>
		Lazy<Task<JobSearchResults>> GetLazyPageTask(int i)
		{
			return new Lazy<Task<JobSearchResults>>(
				async () =>
				{
					var search = Search.Clone();
					search.Page = i;
					JobSearchResults page;
					try
					{
						page = await SearchService.Search(search);
					}
					catch
					{
						PageTasks[i - 1] = GetLazyPageTask(i);
						throw;
					}
					if (page.JobIDs != null && page.JobIDs.Count > 0)
					{
						foreach (var id in page.JobIDs)
						{
                            // concurrent collection, so okay to add without doing a lock etc.
                            JobIDPageMap.TryAdd(id, i - 1);
						}
					}
					return page;
				});
		}

        public async Task<Job> GetAt(int pos)
		{
			pos.ThrowOutOfRangeIf(IsPositionOutOfRange, "pos");
			// Splits a flat position into page index and offset within the page. With PageSize 20,
			// pos 45 gives remainder 5 and index 2.
			int remainder = pos % FirstPage.PageSize;
			int index = (pos - remainder) / FirstPage.PageSize;

			var page = await PageTasks[index].Value;

			// JobDataLoaded only records whether this page's full details have been requested as a
			// batch. Unloading any job on the page clears the flag, so the next access reloads the
			// whole page.
			if (!JobDataLoaded[index])
			{
				// on first access to a page, load full job data for the whole page.
                var jobs = await JobService.GetJobs(page.JobIDs);
                // Assumes GetJobs returns jobs in the same order as the IDs it was given, so the
                // offset within the page picks the right job.
                var job = jobs[remainder];
                JobDataLoaded[index] = true;
                return job;
			}
			return await JobService.GetJob(page.JobIDs[remainder]);
		}

		public async Task<string> GetIDAt(int pos)
		{
			pos.ThrowOutOfRangeIf(IsIDPositionOutOfRange, "pos");
			int remainder = pos % FirstPage.PageSize;
			int index = (pos - remainder) / FirstPage.PageSize;

			var page = await PageTasks[index].Value;
			return page.JobIDs[remainder];
		}

		bool IsPositionOutOfRange(int i) { return i < 0 || i >= Count; }
		bool IsIDPositionOutOfRange(int i) { return i < 0 || i >= Count; }
		public int Count { get { return _firstPage.JobCount; } }

	}
}
