/*
 * Workflow definition entity keyed by a string, with its version state and its activity and system
 * flags.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Workflows
{
    public class WorkflowDefinition : Entity<string>
    {
        public WorkflowWithVersionState State { get; set; }
        public bool IsActivityWorkflow { get; set; }
        public bool IsSystem { get; set; }
    }
}
