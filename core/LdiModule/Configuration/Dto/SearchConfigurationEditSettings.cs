using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Configuration.Dto
{
    /// <summary>
    /// What the search preset editor shows: the preset, the bulletin countries and the client
    /// sources of the tenant.
    /// </summary>
    public class SearchConfigurationEditSettings
    {
        public SearchConfigurationEditInput Input { get; set; }

        public List<HostBulletinsCountryDto> BulletinsCountries { get; set; }

        public List<HostSourceDto> ClientSources { get; set; }
    }
}
