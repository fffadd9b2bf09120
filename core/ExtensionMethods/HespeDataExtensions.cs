using System;
using System.Collections.Generic;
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
            throw new NotImplementedException("Batch controls");
        }

        /// <summary>
        /// The person record of an evaluated row; country ids are given as Alpha3 codes.
        /// </summary>
        public static T GetHespeData<T>(this IDictionary<string, object> row, Dictionary<int, string> countryAlpha3)
            where T : PersonControlRecord, new()
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
