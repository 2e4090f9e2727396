/*
 * Declares a cache lookup that takes an IClient-based fetch delegate and an optional id.
 */
using System;
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface IWebServiceObjectCache
    {
        Task<T> GetObject<T>(Func<IClient, Task<T>> getObject, string id = null) where T : class;
    }
}
