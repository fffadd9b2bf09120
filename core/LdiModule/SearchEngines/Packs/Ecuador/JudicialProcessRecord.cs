/*
 * Entry of a process's records list, carrying only the date it was added.
 */
using System;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    public class JudicialProcessRecord
    {
        public DateTime date_added { get; set; }
    }
}
