// Stand-in for Abp.Zero.Common's AbpUser<TUser> (package Abp.ZeroCore, not served here).
namespace Abp.Authorization.Users
{
    /// <summary>
    /// Base of the application's user entity.
    /// </summary>
    public abstract class AbpUser<TUser> : AbpUserBase
        where TUser : AbpUser<TUser>
    {
    }
}
