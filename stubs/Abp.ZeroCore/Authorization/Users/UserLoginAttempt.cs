// Stand-in for Abp.Zero.Common's UserLoginAttempt entity (package Abp.ZeroCore, not served here).
using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Authorization.Users
{
    /// <summary>
    /// One sign-in attempt of a user of the host (TenantId null) or of a tenant.
    /// </summary>
    public class UserLoginAttempt : Entity<long>, IHasCreationTime, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long? UserId { get; set; }

        public virtual string UserNameOrEmailAddress { get; set; }

        public virtual DateTime CreationTime { get; set; }
    }
}
