using System;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// One history row of a group of hits.
    /// </summary>
    public class MoreInformationHistoryDto
    {
        public string GrupoId { get; set; }

        public string SourceId { get; set; }

        public string Name { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime? FechaNovedad { get; set; }
    }
}
