using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.Alerts;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigEditInput
    {
        public long? Id { get; set; }
        /// <summary>
        /// The configuration edited; a new one when not found.
        /// </summary>
        public long ConfigId { get; set; }
        public string Name { get; set; }
        public List<BatchControlSourceInput> Sources { get; set; } = new List<BatchControlSourceInput>();
        public bool IsConfigurationComplete { get; set; }
        public SourceKindAlertConfig SourceKindAlertConfiguration { get; set; }
    }
}
