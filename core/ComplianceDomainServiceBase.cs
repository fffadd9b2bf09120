/*
 * Base for domain services that points ABP's localization helpers at the module's source.
 */
using Abp.Domain.Services;

namespace Peltafen.Compliance
{
    public abstract class ComplianceDomainServiceBase : DomainService
    {
        protected ComplianceDomainServiceBase()
        {
            LocalizationSourceName = ComplianceModuleConst.LocalizationSourceName;
        }
    }
}
