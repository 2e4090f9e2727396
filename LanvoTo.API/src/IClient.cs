/*
 * Declares the asynchronous surface of the job-search web client: metadata lookups, search, jobs,
 * applications, candidate sign-in, session, job basket, saved searches with email alerts, push
 * registrations and messages. Every method returns a Task except CandidateSignOut. The client
 * exposes its IClientSettings and extends INotifyPropertyChanged, so listeners can subscribe to
 * property changes such as the two sign-in flags.
 */
using LanvoTo.API.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface IClient : INotifyPropertyChanged
    {
        IClientSettings Settings { get; }
        bool CandidateIsSignedIn { get; }
        bool CandidateIsSigningIn { get; }

        //Data portal / metdadata services
        Task<WebServiceVersionInfo> GetCurrentVersion();
        Task<CountryCollection> GetCountries();
        Task<CurrencyCollection> GetCurrencies();
        Task<IndustryCollection> GetIndustries();
        Task<JobTypeCollection> GetJobTypes();
        Task<JobSearch> GetSearchDefaults();
        Task<ValueListsIndex> GetSearchValueLists();
        Task<SalaryFrequencyCollection> GetSalaryFrequencies();
        /// <summary>
        /// All three filters default to null, so a call with no arguments is allowed.
        /// </summary>
        Task<SalaryBandsCollection> GetSalaryBands(string country = null, string currency = null, string frequency = null);
        Task<GeoLocationMatch> GeoLocate(double latitude, double longitude, double? maxDistance = null);

        //Search
        Task<JobSearchResults> Search(JobSearch search);

        //Job
        Task<Job> GetJob(string id);
        /// <summary>
        /// Overload taking a Uri rather than an ID returns a WebInteropJob instead of a Job.
        /// </summary>
        Task<WebInteropJob> GetJob(Uri uri);
        Task<JobCollection> GetJobs(IEnumerable<string> jobIDs);

        //Application
        Task<JobApplicationForm> GetApplicationForm(IEnumerable<string> jobIDs);
        /// <summary>
        /// The Uri overload likewise returns a WebInteropJobApplicationForm rather than a
        /// JobApplicationForm.
        /// </summary>
        Task<WebInteropJobApplicationForm> GetApplicationForm(Uri uri);
        /// <summary>
        /// autoRegisterNewCandidate defaults to true unless the caller passes false.
        /// </summary>
        Task<JobApplicationResult> Apply(JobApplicationForm form, bool autoRegisterNewCandidate = true);
        Task<string> UploadResume(FileUpload file);
        Task<string> UploadCoverLetter(FileUpload file);

        //Candidate
        Task<bool> CandidateSignIn(string userName, string password);
        void CandidateSignOut();
        Task<Candidate> GetCurrentCandidateDetails();

        //Session        
        Task<string> GetSessionID(bool forceCreate = false);

        //Candidate Sessison
        Task<IDCollection> GetJobBasket();
        Task<int> GetJobBasketLimit();
        /// <summary>
        /// Takes the whole id list at once and returns an IDCollection; there is no member to add
        /// or remove a single id.
        /// </summary>
        Task<IDCollection> SetJobBasket(IEnumerable<string> ids);

        //Saved job searches
        Task<SavedJobSearchCollection> GetSavedJobSearches();
        Task<SavedJobSearch> GetSavedJobSearch(string id);
        /// <summary>
        /// Returns a string, the same type GetSavedJobSearch and DeleteSavedJobSearch take as an
        /// id.
        /// </summary>
        Task<string> CreateSavedJobSearch(SavedJobSearch search);
        Task ModifySavedJobSearch(SavedJobSearch search);
        Task DeleteSavedJobSearch(string id);

        //Saved job search email alerts
        Task<SavedJobSearchAlertConfigurationCollection> GetSavedSearchAlerts(IDCollection ids = null);
        Task SetSavedSearchAlerts(SavedJobSearchAlertConfigurationCollection alerts);
        Task DeleteSavedSearchAlerts(IDCollection ids);

        //Push notifications
        Task<string> SetPushNotifyRegistration(PushNotifyRegistration registration);
        /// <summary>
        /// registrationID is a string, the same type SetPushNotifyRegistration returns.
        /// </summary>
        Task DeletePushNotifyRegistration(string registrationID);

        //Candidate messages
        Task<MessageCollection> GetMessages(bool? includeRead = null);
        Task MarkMessagesRead(IDCollection messageIDs);
        Task DeleteMessages(IDCollection messageIDs);
    }
}
