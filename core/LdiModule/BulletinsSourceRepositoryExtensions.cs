using System.Threading.Tasks;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule
{
    public static class BulletinsSourceRepositoryExtensions
    {
        /// <summary>
        /// Deletes the bulletin sources read through the given host source.
        /// </summary>
        public static Task DeleteDependedAsync(this IRepository<BulletinsSource> repository, int hostSourceId)
        {
            return repository.DeleteAsync(x => x.HostSourceId == hostSourceId);
        }

        /// <summary>
        /// Deletes the bulletin APIs reached through the given host source.
        /// </summary>
        public static Task DeleteDependedAsync(this IRepository<BulletinApiSource> repository, int hostSourceId)
        {
            return repository.DeleteAsync(x => x.HostSourceId == hostSourceId);
        }
    }
}
