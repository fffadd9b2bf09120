/*
 * Maps an export format name to a new exporter. Only "XlsxPackage" is known, and the comparison is
 * case-sensitive, so any other name, including null, throws ConfigurationException.
 */
using Abp.Dependency;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.EvaluatorInterfaces.Export;

namespace Peltafen.Compliance.Evaluators.Export
{
    public class FormatExportFactory : IFormatExportFactory, ITransientDependency
    {
        public IExportEvaluator GetFormatByName(string formatName)
        {
            return formatName == "XlsxPackage"
                ? new XlsxPackageExportEvaluator()
                : throw new ConfigurationException($"Export format \"{formatName}\" is not known.");
        }
    }
}
