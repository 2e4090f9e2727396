using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    /// <summary>
    /// Handles responses whose status is one of a set of codes.
    /// </summary>
    public abstract class ResponseStatusCodeHandlerBase
    {
        protected ResponseStatusCodeHandlerBase(params int[] statusCodes)
        {
            statusCodes.ThrowIfNull("statusCodes");
            StatusCodes = statusCodes;
        }

        /// <summary>
        /// The status codes this handler handles.
        /// </summary>
        public IReadOnlyList<int> StatusCodes { get; private set; }

        /// <summary>
        /// Runs the handler on the response, giving the request's result.
        /// </summary>
        internal abstract Task<TResult> Execute<TResult>(HttpResponseMessage response);
    }

    /// <summary>
    /// Turns a response into a result; built by <see cref="HandleResponse.With{T}"/>.
    /// </summary>
    public class ResponseStatusCodeHandler<T> : ResponseStatusCodeHandlerBase
    {
        readonly Func<HttpResponseMessage, ResponseStatusCodeHandlerBase, Task<T>> Handler;

        public ResponseStatusCodeHandler(Func<HttpResponseMessage, ResponseStatusCodeHandlerBase, Task<T>> handler, params int[] statusCodes)
            : base(statusCodes)
        {
            handler.ThrowIfNull("handler");
            Handler = handler;
        }

        /// <summary>
        /// The function's result is the request's result, so T must be the requested result type.
        /// </summary>
        internal override async Task<TResult> Execute<TResult>(HttpResponseMessage response)
        {
            return (TResult)(object)await Handler(response, this);
        }
    }

    /// <summary>
    /// Turns a response into an error: its task faults with the exception that the request throws.
    /// Built by <see cref="HandleResponse.WithError"/>.
    /// </summary>
    public class ResponseStatusCodeErrorHandler : ResponseStatusCodeHandlerBase
    {
        readonly Func<HttpResponseMessage, ResponseStatusCodeHandlerBase, Task> Handler;

        public ResponseStatusCodeErrorHandler(Func<HttpResponseMessage, ResponseStatusCodeHandlerBase, Task> handler, params int[] statusCodes)
            : base(statusCodes)
        {
            handler.ThrowIfNull("handler");
            Handler = handler;
        }

        internal override async Task<TResult> Execute<TResult>(HttpResponseMessage response)
        {
            await Handler(response, this);

            // A handler whose task did not fault leaves the error to EnsureSuccessStatusCode, as
            // when no handler matches.
            response.EnsureSuccessStatusCode();
            return default(TResult);
        }
    }

    /// <summary>
    /// The handlers of a request's error statuses, with a default handler for every other error status.
    /// </summary>
    public class ResponseStatusCodeHandlers
    {
        readonly ResponseStatusCodeErrorHandler DefaultHandler;
        readonly ResponseStatusCodeHandlerBase[] Handlers;

        public ResponseStatusCodeHandlers(ResponseStatusCodeErrorHandler defaultHandler, params ResponseStatusCodeHandlerBase[] handlers)
        {
            DefaultHandler = defaultHandler;
            Handlers = handlers ?? new ResponseStatusCodeHandlerBase[0];
        }

        /// <summary>
        /// Runs the first handler whose codes hold the response's status, else the default handler.
        /// </summary>
        /// <returns><c>false</c> when there is neither, and task is then null.</returns>
        public bool GetErrorHandlerAndExecute<TResult>(HttpResponseMessage response, out Task<TResult> task)
        {
            response.ThrowIfNull("response");

            var statusCode = (int)response.StatusCode;
            var handler = Handlers.FirstOrDefault(h => h.StatusCodes.Contains(statusCode)) ?? DefaultHandler;

            task = handler == null ? null : handler.Execute<TResult>(response);
            return handler != null;
        }
    }
}
