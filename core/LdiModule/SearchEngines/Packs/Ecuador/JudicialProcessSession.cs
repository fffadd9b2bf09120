/*
 * Entry of a process's sessions list, carrying only the date it was added.
 */
using System;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    public class JudicialProcessSession
    {
        public DateTime date_added { get; set; }
    }
}
