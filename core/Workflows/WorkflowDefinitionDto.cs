/*
 * Transfer object for a workflow definition, carrying only its string id.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.Workflows
{
    public class WorkflowDefinitionDto : EntityDto<string>
    {
    }
}
