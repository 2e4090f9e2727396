/*
 * Declares sending a request and reading a typed result, with an overload that carries class-typed
 * content.
 */
using System.Threading.Tasks;

namespace LanvoTo.API.Web
{
    public interface IWebRequestManager
    {
        Task<TResult> Send<TResult>(WebRequestParameters parameters);
        Task<TResult> Send<TContent, TResult>(WebRequestParameters<TContent> parameters) where TContent : class;
    }
}
