/*
 * Gathers the lists the advanced search screen offers for choice: countries, host sources, search
 * configurations and bulletin terms, each sent to the client as a list.
 */
using System.Collections.Generic;
using Peltafen.Compliance.Ldi.Dto;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// Options offered by the advanced search screen.
    /// </summary>
    public class AdvancedSearchViewModel
    {
        public List<HostBulletinsCountryDto> Countries { get; set; }

        public List<HostSource> HostSources { get; set; }

        public List<SearchConfigurationOption> SearchConfigurations { get; set; }

        public List<HostBulletinsTermDto> Terms { get; set; }
    }
}
