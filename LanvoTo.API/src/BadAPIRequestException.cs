/*
 * Reports a failed API request together with any validation errors given; ValidationErrors stays
 * null when none are passed.
 */
using System.Net.Http;

namespace LanvoTo.API
{
    public class BadAPIRequestException : APIRequestException
    {
        public ObjectValidationErrors ValidationErrors { get; private set; }

        public BadAPIRequestException(HttpResponseMessage responseMessage, string message = null, ObjectValidationErrors validationErrors = null)
            : base(responseMessage, message)
        {
            ValidationErrors = validationErrors;
        }
    }
}
