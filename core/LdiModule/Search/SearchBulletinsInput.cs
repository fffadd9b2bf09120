/*
 * Holds the request of a bulletins search.
 */
using System;

namespace Peltafen.Compliance.LdiModule.Search
{
    public class SearchBulletinsInput
    {
        public string EvaluationType { get; set; }

        public DateTime? Birthdate { get; set; }

        public string[] Labels { get; set; }

        public string SearchCriteria { get; set; }

        /// <summary>
        /// This is an int, so a request without a region reads as 0.
        /// </summary>
        public int RegionId { get; set; }
    }
}
