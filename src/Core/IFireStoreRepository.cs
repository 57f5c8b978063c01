using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Reads the update documents of the store and installs a downloaded package.
    /// </summary>
    public interface IFireStoreRepository<T>
    {
        void Install(string apkName);
        Task<IEnumerable<T>> GetAllAsync();
    }
}
