using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.Evaluators.PersonEvaluator;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A source of data searched by the module: a host source, or a client source of a tenant
    /// (Kind = <see cref="HostSourceKind.Client"/>).
    /// </summary>
    public class HostSource : Entity<int>
    {
        public int? TenantId { get; set; }

        public string Name { get; set; }

        public string SourceName { get; set; }

        public string FriendlyName { get; set; }

        public string Label { get; set; }

        public int Order { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Same flag as <see cref="Enabled"/>.
        /// </summary>
        [NotMapped]
        public bool IsEnabled
        {
            get => Enabled;
            set => Enabled = value;
        }

        /// <summary>
        /// Same flag as <see cref="Enabled"/>.
        /// </summary>
        [NotMapped]
        public bool IsActive
        {
            get => Enabled;
            set => Enabled = value;
        }

        public string AccessKey { get; set; }

        public int KindId { get; set; }

        public HostSourceKind Kind { get; set; }

        public int? ParentId { get; set; }

        public ICollection<HostSource> Children { get; set; }

        public ICollection<HostSourceAddress> Addresses { get; set; }

        public ICollection<HostSourceFileSignature> FileSignature { get; set; }

        public ICollection<HostSourceFile> Files { get; set; }

        public ICollection<HostSourceHeader> Headers { get; set; }

        public ICollection<HostSourceSend> Sends { get; set; }

        public HostSourceAuth Auth { get; set; }

        public HostSourceDownload Download { get; set; }

        // Batch evaluation: how the source is searched in a run; not stored.
        [NotMapped]
        public SourceType Type { get; set; }

        /// <summary>
        /// The host the source's settings are kept under.
        /// </summary>
        [NotMapped]
        public string HostType { get; set; }

        [NotMapped]
        public Task<ElasticSeachSettings> Setting { get; set; }

        [NotMapped]
        public object Evaluator { get; set; }

        [NotMapped]
        public DateTime? StartFrom { get; set; }

        [NotMapped]
        public IQueryParamExtention QueryExtention { get; set; }

        [NotMapped]
        public List1Evaluator List1Evaluator { get; set; }

        /// <summary>
        /// The settings once loaded; null when they were not looked up.
        /// </summary>
        public ElasticSeachSettings GetSetting()
        {
            return Setting?.Result;
        }

        /// <summary>
        /// The loaded children of this source and, in turn, their loaded children.
        /// </summary>
        public IEnumerable<HostSource> EnumerateChildren()
        {
            return (Children ?? Enumerable.Empty<HostSource>()).SelectMany(c => new[] { c }.Concat(c.EnumerateChildren()));
        }

        public void SetupAuth(HostSourceAuth auth)
        {
            Auth = auth == null ? null : new HostSourceAuth { Url = auth.Url, UserName = auth.UserName, Password = auth.Password };
        }

        public void SetupDownload(HostSourceDownload download)
        {
            Download = download == null ? null : new HostSourceDownload { Url = download.Url, Format = download.Format };
        }

        /// <summary>
        /// Copies the data of another source, but not its id, tenant or related rows.
        /// </summary>
        public void CopyFrom(HostSource source)
        {
            Name = source.Name;
            SourceName = source.SourceName;
            FriendlyName = source.FriendlyName;
            Label = source.Label;
            Order = source.Order;
            Enabled = source.Enabled;
            AccessKey = source.AccessKey;
            KindId = source.KindId;
        }
    }
}
