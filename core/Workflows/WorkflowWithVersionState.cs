/*
 * Workflow version state; its only value, Active, is zero.
 */
namespace Peltafen.Compliance.Workflows
{
    public enum WorkflowWithVersionState
    {
        Active
    }
}
