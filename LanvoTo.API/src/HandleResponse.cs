/*
 * Fluent builder that binds a set of HTTP status codes to a response handler. Codes captures the
 * codes, With produces a handler that yields a typed result, and WithError produces one that runs
 * asynchronous work only.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace LanvoTo.API
{
    public class HandleResponse
    {
        readonly int[] StatusCodes;

        /// <summary>
        /// Private, so instances come only from Codes.
        /// </summary>
        HandleResponse(params int[] statusCodes)
        {
            this.StatusCodes = statusCodes;
        }

        public static HandleResponse Codes(params int[] statusCodes)
        {
            return new HandleResponse(statusCodes);
        }

        public ResponseStatusCodeHandler<T> With<T>(Func<HttpResponseMessage, ResponseStatusCodeHandlerBase, Task<T>> handler)
        {
            return new ResponseStatusCodeHandler<T>(handler, this.StatusCodes);
        }

        public ResponseStatusCodeErrorHandler WithError(Func<HttpResponseMessage, ResponseStatusCodeHandlerBase, Task> handler)
        {
            return new ResponseStatusCodeErrorHandler(handler, this.StatusCodes);
        }
    }
}
