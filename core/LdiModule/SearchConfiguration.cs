using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A search preset of a tenant, or a persistent configuration value stored under a key.
    /// </summary>
    public class SearchConfiguration : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        /// <summary>
        /// Key of a persistent configuration; null for a search preset.
        /// </summary>
        public string Key { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public bool Enabled { get; set; }

        public bool IsPersistent { get; set; }

        public bool IsPrivate { get; set; }

        /// <summary>
        /// JSON: the source names mapped to the URLs or source names they stand for.
        /// </summary>
        public string SourceMapping { get; set; }

        /// <summary>
        /// JSON value of a persistent configuration.
        /// </summary>
        public string Value { get; set; }

        public int? CountryId { get; set; }

        public HostBulletinsCountry Country { get; set; }

        public void SetAsDefault()
        {
            IsDefault = true;
        }

        /// <summary>
        /// Builds a persistent configuration stored under a key.
        /// </summary>
        public class Builder
        {
            private readonly SearchConfiguration configuration;

            public Builder(string key)
            {
                configuration = new SearchConfiguration { Key = key, Name = key, Enabled = true };
            }

            public Builder Persistent()
            {
                configuration.IsPersistent = true;
                return this;
            }

            public Builder Private()
            {
                configuration.IsPrivate = true;
                return this;
            }

            public Builder Value(string value)
            {
                configuration.Value = value;
                return this;
            }

            public SearchConfiguration Build()
            {
                return configuration;
            }
        }
    }
}
