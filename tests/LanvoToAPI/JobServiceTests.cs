/*
 * Checks JobService's cache of jobs and JobSearchResultsReader's paging over search results. The
 * fake IClient answers GetJobs with one slot per requested ID, in the same order, holding the job
 * from Jobs or null. Call counts and the IDs each call received show which jobs were fetched,
 * which came from the cache, and which were fetched again after a failure or an eviction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LanvoTo.API;
using NSubstitute;
using Xunit;

namespace Tests.LanvoToAPI
{
    public class JobServiceTests
    {
        /// <summary>
        /// Thirty distinct jobs, J0 to J29; the Assert.Same checks rely on each ID mapping to one
        /// instance.
        /// </summary>
        readonly Dictionary<string, Job> Jobs = Enumerable.Range(0, 30).ToDictionary(i => "J" + i, i => new Job());
        readonly IClient Client = Substitute.For<IClient>();

        public JobServiceTests()
        {
            // An ID the service does not know gives a null slot.
            Client.GetJobs(Arg.Any<IEnumerable<string>>()).Returns(ci =>
                Task.FromResult(new JobCollection(ci.Arg<IEnumerable<string>>().Select(id => Jobs.GetValueOrDefault(id)))));
        }

        [Fact]
        public async Task GetJobs_KeepsTheOrderAndFetchesOnlyWhatIsNotCached()
        {
            var service = new JobService(Client);

            Assert.Same(Jobs["J1"], await service.GetJob("J1"));
            var jobs = await service.GetJobs(new[] { "J2", "J1", "J3" });

            Assert.Equal(new[] { Jobs["J2"], Jobs["J1"], Jobs["J3"] }, jobs);
            // GetJob already cached J1, so the second fetch asks only for J2 and J3, yet the
            // result keeps the order asked for.
            await Client.Received(1).GetJobs(Arg.Is<IEnumerable<string>>(ids => ids.SequenceEqual(new[] { "J2", "J3" })));
            await Client.Received(2).GetJobs(Arg.Any<IEnumerable<string>>());
        }

        [Fact]
        public async Task GetJobs_GivesDeletedJobForTheMarkerAndANullSlot()
        {
            var service = new JobService(Client);

            // The marker is never sent to the client, and the null slot for gone also becomes
            // DeletedJob.
            var jobs = await service.GetJobs(new[] { "#deleted#", "gone", "J0" });

            Assert.Equal(new[] { Job.DeletedJob, Job.DeletedJob, Jobs["J0"] }, jobs);
            await Client.Received(1).GetJobs(Arg.Is<IEnumerable<string>>(ids => ids.SequenceEqual(new[] { "gone", "J0" })));
            // A null list, an empty list and a blank ID are each rejected.
            await Assert.ThrowsAsync<ArgumentNullException>(() => service.GetJobs(null));
            await Assert.ThrowsAsync<ArgumentException>(() => service.GetJobs(new string[0]));
            await Assert.ThrowsAsync<ArgumentException>(() => service.GetJobs(new[] { "J0", " " }));
        }

        [Fact]
        public async Task AFailedFetch_IsAskedForAgain()
        {
            var service = new JobService(Client);
            var calls = 0;
            // This replaces the constructor's setup: the first call fails and later calls give the
            // jobs.
            Client.GetJobs(Arg.Any<IEnumerable<string>>()).Returns(ci => ++calls == 1
                ? Task.FromException<JobCollection>(new HttpRequestException())
                : Task.FromResult(new JobCollection(ci.Arg<IEnumerable<string>>().Select(id => Jobs[id]))));

            await Assert.ThrowsAsync<HttpRequestException>(() => service.GetJob("J1"));
            // The failure is not cached, so J1 is fetched again and this time succeeds.
            Assert.Same(Jobs["J1"], await service.GetJob("J1"));
        }

        [Fact]
        public async Task PassingTheLimit_EvictsTheOldest()
        {
            var service = new JobService(Client, cacheLimit: 20);
            var unloaded = new List<string>();
            var told = new List<Job>();
            service.JobsUnloaded += (s, ids) => unloaded.AddRange(ids);
            foreach (var job in Jobs.Values)
                job.JobServiceUnloading += (s, e) => told.Add((Job)s);

            await service.GetJobs(Enumerable.Range(0, 21).Select(i => "J" + i));
            // One batch of 21 jobs, over the limit of 20, unloads nothing yet; the trim comes with
            // the next fetch.
            Assert.Empty(unloaded);
            await service.GetJob("J21");

            // Over the limit of 20, the cache is trimmed to 15 with the new job: the 7 oldest go.
            var oldest = Enumerable.Range(0, 7).Select(i => "J" + i).ToArray();
            Assert.Equal(oldest, unloaded);
            // Each evicted job raises JobServiceUnloading, in the same order as the IDs in
            // JobsUnloaded.
            Assert.Equal(oldest.Select(id => Jobs[id]), told);
            Assert.Same(Jobs["J0"], await service.GetJob("J0"));
            // J0 was evicted, so asking for it again fetches it alone.
            await Client.Received(1).GetJobs(Arg.Is<IEnumerable<string>>(ids => ids.SequenceEqual(new[] { "J0" })));
        }

        [Fact]
        public async Task JobSearchResultsReader_ReadsAcrossPages()
        {
            var searchService = Substitute.For<IJobSearchService>();
            var pages = new[] { new[] { "J0", "J1", "J2" }, new[] { "J3", "J4" } };
            searchService.Search(Arg.Any<JobSearch>()).Returns(ci =>
            {
                var page = ci.Arg<JobSearch>().Page.Value;
                var ids = new IDCollection();
                ids.AddRange(pages[page - 1]);
                return Task.FromResult(new JobSearchResults { JobCount = 5, PageSize = 3, PageCount = 2, JobIDs = ids });
            });
            // Page 4 shows that the reader starts from page 1 with IDs only and leaves the
            // caller's search unchanged.
            var search = new JobSearch { Page = 4 };

            var reader = await JobSearchResultsReader.Create(search, searchService, new JobService(Client));

            await searchService.Received(1).Search(Arg.Is<JobSearch>(s => s.Page == 1 && s.JobIDsOnly));
            Assert.Equal(4, search.Page);
            Assert.Equal(5, reader.Count);
            // With a page size of 3, index 4 is the second entry of page 2, so that page is
            // searched.
            Assert.Equal("J4", await reader.GetIDAt(4));
            Assert.Same(Jobs["J1"], await reader.GetAt(1));
            Assert.Same(Jobs["J2"], await reader.GetAt(2));
            Assert.Same(Jobs["J3"], await reader.GetAt(3));
            // Indexes 1 and 2 are on page 1, whose jobs J0, J1 and J2 were fetched in one call.
            await Client.Received(1).GetJobs(Arg.Is<IEnumerable<string>>(ids => ids.SequenceEqual(pages[0])));
            // The count is 5, so valid indexes run from 0 to 4.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => reader.GetAt(5));
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => reader.GetIDAt(-1));
        }

        [Fact]
        public async Task JobSearchResultsReader_SearchesAFailedPageAgain()
        {
            var searchService = Substitute.For<IJobSearchService>();
            var failures = 1;
            searchService.Search(Arg.Any<JobSearch>()).Returns(ci =>
            {
                var page = ci.Arg<JobSearch>().Page ?? 1;
                // Only the first search for page 2 fails.
                if (page == 2 && failures-- > 0)
                    return Task.FromException<JobSearchResults>(new HttpRequestException());
                var ids = new IDCollection();
                ids.Add("J" + page);
                return Task.FromResult(new JobSearchResults { JobCount = 2, PageSize = 1, PageCount = 2, JobIDs = ids });
            });
            // Create searches page 1, which never fails here; a page size of 1 puts index 1 on
            // page 2.
            var reader = await JobSearchResultsReader.Create(new JobSearch(), searchService, new JobService(Client));

            await Assert.ThrowsAsync<HttpRequestException>(() => reader.GetIDAt(1));
            // The failed page is not kept, so asking for the same index searches page 2 again.
            Assert.Equal("J2", await reader.GetIDAt(1));
        }
    }
}
