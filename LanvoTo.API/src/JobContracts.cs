using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoTo.API
{
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class Job
    {
        /// <summary>
        /// Placeholder for a job that no longer exists.
        /// </summary>
        public static readonly Job DeletedJob = new Job();

        /// <summary>
        /// Raised when the job service drops this job from its cache, so that those holding it can let it go.
        /// </summary>
        public event EventHandler JobServiceUnloading;

        internal void OnJobServiceUnloading()
        {
            var handler = JobServiceUnloading;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class JobCollection : List<Job>
    {
        public JobCollection()
        {
        }

        public JobCollection(IEnumerable<Job> jobs)
            : base(jobs)
        {
        }
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class IDCollection : List<string>
    {
    }

    /// <summary>
    /// Criteria of a job search, and which page of its results to return.
    /// </summary>
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class JobSearch
    {
        /// <summary>
        /// 1-based page number; null for the first page.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? Page { get; set; }

        /// <summary>
        /// Whether the results carry job IDs only.
        /// </summary>
        [DataMember]
        public bool JobIDsOnly { get; set; }

        public JobSearch Clone()
        {
            return this.CloneAPIObject();
        }
    }

    /// <summary>
    /// One page of the results of a job search.
    /// </summary>
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class JobSearchResults
    {
        /// <summary>
        /// Number of jobs on all pages.
        /// </summary>
        [DataMember]
        public int JobCount { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int PageCount { get; set; }

        /// <summary>
        /// IDs of the jobs on this page.
        /// </summary>
        [DataMember]
        public IDCollection JobIDs { get; set; }
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class WebInteropJob
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class JobApplicationForm
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class WebInteropJobApplicationForm
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class JobApplicationResult
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SavedJobSearch
    {
    }

    [CollectionDataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SavedJobSearchCollection : List<SavedJobSearch>
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SavedJobSearchAlertConfigurationCollection
    {
    }
}
