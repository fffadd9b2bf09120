// Stand-in for Abp.ZeroCore's AbpUserManager<TRole, TUser> (package Abp.ZeroCore, not served here).
using System.Linq;
using Abp.Authorization.Roles;
using Abp.Domain.Repositories;
using Abp.Domain.Services;

namespace Abp.Authorization.Users
{
    /// <summary>
    /// The application's users. The repository is property-injected.
    /// </summary>
    public abstract class AbpUserManager<TRole, TUser> : DomainService
        where TRole : AbpRole<TUser>
        where TUser : AbpUser<TUser>
    {
        public IRepository<TUser, long> UserRepository { get; set; }

        public virtual IQueryable<TUser> Users => UserRepository.GetAll();
    }
}
