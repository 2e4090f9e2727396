using System.Runtime.Serialization;

namespace LanvoTo.API
{
    public static class GlobalConstants
    {
        /// <summary>
        /// XML namespace of the service's data contracts.
        /// </summary>
        public const string WEB_NAMESPACE = "http://schemas.mediavendor.example/jobboard/1.0/Beta";
    }

    /// <summary>
    /// Where the user is; Country is an ISO 3166 alpha-3 code.
    /// </summary>
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class Location
    {
        [DataMember]
        public string Country { get; set; }
    }

    /// <summary>
    /// One SCRAM message of a sign-in exchange, in either direction.
    /// </summary>
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class SCRAMAuth
    {
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    /// Body of a 400 response: why the service rejected the request's object.
    /// </summary>
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class ObjectValidationErrors
    {
    }

    /// <summary>
    /// Body of a 429 response: the quota that the caller has used up.
    /// </summary>
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class QuotaExceeded
    {
    }

    /// <summary>
    /// A list of values of <see cref="ValueListsIndex"/>.
    /// </summary>
    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class ValueList
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class WebServiceVersionInfo
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class GeoLocationMatch
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class Candidate
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class FileUpload
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class PushNotifyRegistration
    {
    }

    [DataContract(Namespace = GlobalConstants.WEB_NAMESPACE)]
    public class MessageCollection
    {
    }
}
