using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Alerts
{
    /// <summary>
    /// The alert settings per source kind.
    /// </summary>
    public class SourceKindAlertConfig
    {
        public IList<SourceKindAlertConfigItem> Items { get; set; }
    }
}
