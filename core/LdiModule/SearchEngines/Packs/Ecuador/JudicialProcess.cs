/*
 * Models one judicial process as the source returns it. The property names follow the source's
 * snake-case JSON keys. Every field except the three lists is kept as a raw string.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    /// <summary>
    /// One judicial process as the source answers it.
    /// </summary>
    public class JudicialProcess
    {
        public string process_number { get; set; }

        public string creation_date { get; set; }

        public string date_added { get; set; }

        public string process_number_also_known_as { get; set; }

        public string judicial_matter_reference { get; set; }

        public string judicial_matter_reference_also_known_as { get; set; }

        public string judicial_headquarter_or_agency_reference { get; set; }

        public string judicial_headquarter_also_known_as { get; set; }

        public string on_behalf_of { get; set; }

        public string status { get; set; }

        /// <summary>
        /// The lists start empty, so a process whose answer omits roles, records or sessions still
        /// enumerates as empty rather than null.
        /// </summary>
        public List<JudicialProcessRole> roles { get; set; } = new List<JudicialProcessRole>();

        public List<JudicialProcessRecord> records { get; set; } = new List<JudicialProcessRecord>();

        public List<JudicialProcessSession> sessions { get; set; } = new List<JudicialProcessSession>();
    }
}
