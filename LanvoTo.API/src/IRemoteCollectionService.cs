/*
 * Generic base whose single method hands back the service's full underlying collection.
 */
using System.Threading.Tasks;

namespace LanvoTo.API
{
    public interface IRemoteCollectionService<TCollection>
    {
        Task<TCollection> GetUnderlyingCollection();
    }
}
