/*
 * Entry of a process's roles list, carrying only the date it was added.
 */
using System;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador
{
    public class JudicialProcessRole
    {
        public DateTime date_added { get; set; }
    }
}
