/*
 * Single payload for editing a batch control configuration: the search configurations, field set,
 * editable config, available source kinds and workflow definitions.
 */
using System.Collections.Generic;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.Workflows;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigEditDto
    {
        public SearchConfiguration[] SearchConfigList { get; set; }
        public DynamicListDto FieldSet { get; set; }
        public BatchControlConfigEditInput Config { get; set; }
        public List<HostSourceKindDto> SourceKinds { get; set; }
        public List<WorkflowDefinitionDto> Workflows { get; set; }
    }
}
