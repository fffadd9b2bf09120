using System.Collections.Generic;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// An API key; the request pipeline puts the caller's one in HttpContext.Items["APIKey"].
    /// </summary>
    public class ApiKeyUsage : Entity<long>, IMayHaveTenant
    {
        public ApiKeyUsage()
        {
            LdiTransactions = new List<LdiTransaction>();
        }

        public int? TenantId { get; set; }

        public long UserId { get; set; }

        public string Key { get; set; }

        public ICollection<LdiTransaction> LdiTransactions { get; set; }
    }
}
