/*
 * Holds what a bulletins search looks for. It carries the search term and a resolved Region
 * object, where the request carries a RegionId.
 */
using System;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// What a bulletins search looks for.
    /// </summary>
    public class BulletinsSearchTerms
    {
        public string EvaluationType { get; set; }

        public DateTime? Birthdate { get; set; }

        public string[] Labels { get; set; }

        public string Term { get; set; }

        public HostBulletinsCountryRegion Region { get; set; }
    }
}
