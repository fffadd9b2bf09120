/*
 * Wraps a single tax data record as the result of a lookup.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    public class InformacionFiscalOutput
    {
        public InformacionFiscalDto Data { get; set; }
    }
}
