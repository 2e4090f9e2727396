/*
 * Declares storage for two record kinds: checked web-service version records and keyed
 * object-cache entries. Instances are created through New<TData>, and both kinds are read or
 * written asynchronously.
 */
using System.Threading.Tasks;

namespace LanvoTo.API.Data
{
    public interface IAPIRepository
    {
        TData New<TData>() where TData : class;

        Task<ICheckedWebServiceVersion> GetLatestCheckedWebServiceVersion();
        Task<ICheckedWebServiceVersion> Insert(ICheckedWebServiceVersion version);

        Task<IObjectCache> GetObjectCache(string key);
        Task Update(IObjectCache obj);
        Task<IObjectCache> Insert(IObjectCache obj);
    }

    public interface ICheckedWebServiceVersion
    {
        int ID { get; set; }
        long DateTicks { get; set; }
        string CodeVersion { get; set; }
        string CodeTimestamp { get; set; }
        string ConfigTimestamp { get; set; }
    }

    public interface IObjectCache
    {
        int ID { get; set; }
        string Key { get; set; }
        /// <summary>
        /// Integer of the same type as ICheckedWebServiceVersion.ID, letting an entry point at one
        /// version record.
        /// </summary>
        int CheckedWebServiceVersionID { get; set; }
        string Data { get; set; }
    }
}
