/*
 * Holds an evaluation made in the browser, with its search settings, its client context and every
 * match and bulletin it found.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// An evaluation made in the browser, sent to be stored or printed.
    /// </summary>
    public class OnLineEvaluationInput
    {
        public long Id { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// The arrays and lists here may be null when the client leaves them out.
        /// </summary>
        public string[] RelatedItems { get; set; }

        public int MinimumRate { get; set; }

        public string DeviceId { get; set; }

        public string TimeZone { get; set; }

        public string IpAddress { get; set; }

        /// <summary>
        /// The duration is a whole number of milliseconds.
        /// </summary>
        public long DurationInMilliseconds { get; set; }

        public string SearchCriteria { get; set; }

        public int ExactMatching { get; set; }

        public string[] LabelNames { get; set; }

        /// <summary>
        /// These nullable fields read as null when no value was given, unlike the int fields, which
        /// default to 0.
        /// </summary>
        public int? CacheExpirationYears { get; set; }

        public int? HostId { get; set; }

        public long? SearchConfigurationId { get; set; }

        public List<OnLineEvaluationInputMatch> AllMatches { get; set; }

        public List<OnLineEvaluationInputBulletin> AllBulletins { get; set; }
    }
}
