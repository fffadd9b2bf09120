using System.Collections.Generic;
using System.Linq;
using Abp.Collections.Extensions;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.ExtensionMethods
{
    /// <summary>
    /// Conversions of the rows a batch evaluation reads and writes.
    /// </summary>
    public static class HespeDataExtensions
    {
        /// <summary>
        /// The prefilter of each candidate row, used to evaluate that row.
        /// </summary>
        public static IEnumerable<PreFilter> ToListItemDictionaryParams(this IEnumerable<IDictionary<string, object>> items)
        {
            return items.Select(item => new PreFilter(item));
        }

        /// <summary>
        /// The person record of an evaluated row; country ids are given as Alpha3 codes.
        /// </summary>
        public static T GetHespeData<T>(this IDictionary<string, object> row, Dictionary<int, string> countryAlpha3)
            where T : PersonControlRecord, new()
        {
            string text(string key) => row.GetOrDefault(key).GetRawString();
            var record = new T
            {
                ControlRecordId = long.Parse(text("RecordId")),
                EntityId = long.TryParse(text("id"), out var id) ? id : 0,
                HasAlert = text("HasAlert") == bool.TrueString
            };
            if (record is HespeData hespe)
            {
                hespe.FieNo = text("fieNo");
                hespe.FieNit = text("fieNit");
                hespe.Nombre = text("nombre");
                hespe.Fuente = text("source");
                hespe.Pais = int.TryParse(text("paisId"), out var paisId) ? countryAlpha3.GetOrDefault(paisId) : null;
            }
            return record;
        }
    }
}
