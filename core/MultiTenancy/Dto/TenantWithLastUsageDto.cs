/*
 * Tenant listing row: identity, names, edition display name, two notification e-mails, an active
 * flag and a nullable last login time.
 */
using System;
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.MultiTenancy.Dto
{
    public class TenantWithLastUsageDto : EntityDto
    {
        public string TenancyName { get; set; }

        public string Name { get; set; }

        public string EditionDisplayName { get; set; }

        public string NotificationEmail { get; set; }

        public string NotificationSecondaryEmail { get; set; }

        public bool IsActive { get; set; }

        public DateTime? LastLoginTime { get; set; }
    }
}
