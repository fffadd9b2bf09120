using System.Collections.Generic;
using Abp.Domain.Entities;
using Newtonsoft.Json;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Kind (group) of host sources.
    /// </summary>
    public class HostSourceKind : Entity<int>
    {
        /// <summary>
        /// The kind of the sources that tenants register themselves.
        /// </summary>
        public static HostSourceKind Client { get; } = new HostSourceKind { Id = 1, Name = "Client" };

        private static readonly Dictionary<int, HostSourceKind> snapshot = new Dictionary<int, HostSourceKind>
        {
            { Client.Id, Client }
        };

        /// <summary>
        /// The kinds known to the program, by id.
        /// </summary>
        public static IReadOnlyDictionary<int, HostSourceKind> Snapshot => snapshot;

        /// <summary>
        /// Makes a kind read from the source manifest known to the program.
        /// </summary>
        internal static void Register(HostSourceKind kind)
        {
            lock (snapshot)
                snapshot[kind.Id] = kind;
        }

        public string Name { get; set; }

        public int GroupId { get; set; }

        [JsonIgnore]
        public ICollection<HostSource> HostSources { get; set; }

        public void CopyFrom(HostSourceKind kind)
        {
            Id = kind.Id;
            Name = kind.Name;
            GroupId = kind.GroupId;
        }

        public string ConvertToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
