/*
 * Holds a judicial process as it is kept with the usage row of the search that found it.
 */
using System;
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.DomainAggregates
{
    /// <summary>
    /// A judicial process as kept with the usage row of the search that found it.
    /// </summary>
    public class judicial_processes
    {
        public string process_number { get; set; }

        /// <summary>
        /// creation_date is kept as the text received, while date_added is a typed DateTime.
        /// </summary>
        public string creation_date { get; set; }

        public DateTime date_added { get; set; }

        public string process_number_also_known_as { get; set; }

        public string judicial_matter_reference { get; set; }

        public string judicial_matter_reference_also_known_as { get; set; }

        public string judicial_headquarter_or_agency_reference { get; set; }

        public string judicial_headquarter_also_known_as { get; set; }

        public string on_behalf_of { get; set; }

        public string status { get; set; }

        /// <summary>
        /// The roles, records and sessions collections start empty, so adding to them needs no null
        /// check. They stay empty when none are received.
        /// </summary>
        public ICollection<JudicialProcessRole> roles { get; set; } = new List<JudicialProcessRole>();

        public ICollection<JudicialProcessRecord> records { get; set; } = new List<JudicialProcessRecord>();

        public ICollection<JudicialProcessSession> sessions { get; set; } = new List<JudicialProcessSession>();
    }
}
