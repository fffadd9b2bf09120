using System.Collections.Generic;
using Abp.AutoMapper;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A host source as shown to callers. It also stands for the source of a stored match
    /// (EvaluationMatch.Source), which keeps only the source name: a string converts to and from
    /// this type through SourceName.
    /// </summary>
    [AutoMapFrom(typeof(HostSource))]
    public class HostSourceDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string SourceName { get; set; }
        public string FriendlyName { get; set; }
        public HostSourceDataPresetDto DataPreset { get; set; }
        public List<HostSourceDto> Children { get; set; }

        public static implicit operator string(HostSourceDto source) => source?.SourceName;

        public static implicit operator HostSourceDto(string sourceName) =>
            sourceName == null ? null : new HostSourceDto { SourceName = sourceName };

        public override string ToString() => SourceName;
    }
}
