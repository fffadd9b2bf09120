/*
 * Groups the edit input with the search type, a string-to-string column map, the file format name
 * and a key file statement.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The export configuration of a batch control.
    /// </summary>
    public class BatchControlExportConfiguration
    {
        public BatchControlExportConfigurationEditInput Input { get; set; }
        public BatchControlExportSearchType SearchType { get; set; }
        public Dictionary<string, string> Columns { get; set; }
        public string FormatFile { get; set; }
        public string KeyFileStatement { get; set; }
    }
}
