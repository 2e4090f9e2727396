/*
 * Carries the outcome of a deserialization attempt, so that a failure can be told apart from a
 * successful result whose value may itself be null or default.
 */
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public class DeserializationResult<TResult>
    {
        public static readonly DeserializationResult<TResult> Failed = new DeserializationResult<TResult>();

        /// <summary>
        /// A completed task wrapping Failed, so async code can return a failure without creating a
        /// new task each time.
        /// </summary>
        public static readonly Task<DeserializationResult<TResult>> FailedTask = Task.FromResult<DeserializationResult<TResult>>(Failed);

        public bool Success { get; private set; }
        public TResult Result { get; private set; }

        private DeserializationResult()
        {
        }

        public DeserializationResult(TResult result)
        {
            this.Success = true;
            this.Result = result;
        }
    }
}
