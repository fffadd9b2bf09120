using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// Offers the data repositories of a module to the tenants.
    /// </summary>
    public abstract class RepositoryProvider
    {
        public abstract string Caption { get; }

        public abstract Task<Repository> GetRepositoryAsync(int? tenantId, string name);

        public abstract Task<IEnumerable<Repository>> GetRepositoriesAsync(int? tenantId);
    }
}
