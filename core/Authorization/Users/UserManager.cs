/*
 * User manager bound to this module's Role and User types.
 */
using Abp.Authorization.Users;
using Peltafen.Compliance.Authorization.Roles;

namespace Peltafen.Compliance.Authorization.Users
{
    public class UserManager : AbpUserManager<Role, User>
    {
    }
}
