/*
 * Exposes the built-in DefaultRepositories as a transient repository provider captioned "Local
 * Dataset Import".
 */
using Abp.Dependency;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.LdiModule
{
    public class LdiRepositoryProvider : RepositoryProvider, ITransientDependency
    {
        public override string Caption => "Local Dataset Import";

        /// <summary>
        /// tenantId is not consulted: every tenant gets the same entry for a name, and
        /// GetRepositoriesAsync returns the same full list.
        /// </summary>
        public override async Task<Repository> GetRepositoryAsync(int? tenantId, string name)
        {
            return DefaultRepositories.Get(name);
        }

        public override async Task<IEnumerable<Repository>> GetRepositoriesAsync(int? tenantId)
        {
            return DefaultRepositories.GetAll();
        }
    }
}
