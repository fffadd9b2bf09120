/*
 * Country entity with an int Id and its Alpha3code text.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data
{
    public class Country : Entity<int>
    {
        public string Alpha3code { get; set; }
    }
}
