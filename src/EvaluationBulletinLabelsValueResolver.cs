/*
 * AutoMapper value resolver that builds the label array of an EvaluationBulletinDto from the
 * bulletin's TermTexts, one JSON array per line, and then adds the bulletin's Motto.
 */
using AutoMapper;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Peltafen.Compliance.LdiModule.Evaluations;

namespace Peltafen.Compliance.LdiModule
{
    internal class EvaluationBulletinLabelsValueResolver : IValueResolver<EvaluationBulletin, EvaluationBulletinDto, string[]>
    {
        public string[] Resolve(EvaluationBulletin source, EvaluationBulletinDto destination, string[] destMember, ResolutionContext context)
        {
            var labels = new List<string>();

            // Trimming also removes a trailing '\r', and blank lines are dropped. A null TermTexts
            // yields no lines, so the result then holds only the Motto.
            var list = (source.TermTexts ?? string.Empty).Split('\n').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToList();

            foreach (var item in list)
            {
                var jsonParent = JsonConvert.DeserializeObject<dynamic>(item);

                // Lines whose first element has no isChildren are skipped. The label is the
                // textNoXML of the tree in the second element, so lines A (with isChildren) and B
                // (without) give [A's text, Motto].
                if (jsonParent[0].isChildren == null)
                    continue;

                labels.Add((string)jsonParent[1].tree.textNoXML);
            }

            // The Motto is always the last element, even when it is null.
            labels.Add(source.Motto);

            return labels.ToArray();
        }
    }
}
