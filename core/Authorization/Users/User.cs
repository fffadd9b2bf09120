/*
 * User entity; ABP's user base supplies all of its members.
 */
using Abp.Authorization.Users;

namespace Peltafen.Compliance.Authorization.Users
{
    public class User : AbpUser<User>
    {
    }
}
