/*
 * Role entity that binds ABP's role base to this module's User.
 */
using Abp.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Authorization.Roles
{
    public class Role : AbpRole<User>
    {
    }
}
