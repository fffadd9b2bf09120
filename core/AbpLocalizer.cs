/*
 * Reads texts from the module's localization source by key and formats them when arguments are
 * given. The source is resolved through the IoC resolver on every call rather than held in a
 * field.
 */
using Abp.Dependency;
using Abp.Localization;
using Abp.Localization.Sources;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Localizes texts of the module's localization source outside of ABP's base classes.
    /// </summary>
    public class AbpLocalizer
    {
        private readonly IIocResolver iocResolver;

        public AbpLocalizer(IIocResolver iocResolver)
        {
            this.iocResolver = iocResolver;
        }

        public string Localize(string key)
        {
            return Source.GetString(key);
        }

        public string Localize(string key, params object[] args)
        {
            var text = Source.GetString(key);
            // With null or no arguments the text comes back unformatted, so its braces stay as
            // written; "{0} found" with args 3 gives "3 found".
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        private ILocalizationSource Source =>
            iocResolver.Resolve<ILocalizationManager>().GetSource(ComplianceModuleConst.LocalizationSourceName);
    }
}
