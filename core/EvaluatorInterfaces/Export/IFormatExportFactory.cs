/*
 * Looks up an export evaluator by its format name.
 */
namespace Peltafen.Compliance.EvaluatorInterfaces.Export
{
    public interface IFormatExportFactory
    {
        IExportEvaluator GetFormatByName(string formatName);
    }
}
