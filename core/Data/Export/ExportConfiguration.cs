using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;
using Abp.Domain.Entities;
using Peltafen.Compliance.Data.Catalogues;

namespace Peltafen.Compliance.Data.Export
{
    /// <summary>
    /// An export template: the data model it reads and the output it writes.
    /// </summary>
    public class ExportConfiguration : Entity<long>
    {
        public string Name { get; set; }

        public int? ModelTypeId { get; set; }
        [ForeignKey(nameof(ModelTypeId))]
        public virtual ModelType ModelType { get; set; }

        /// <summary>
        /// The output configuration as a JSON array, e.g. [{"sheetName":"Run","columns":{"fieNo":"Documento"}}].
        /// </summary>
        public string OutputDataConfig { get; set; }

        /// <summary>
        /// The output configuration of the template; its first entry configures the exporter.
        /// </summary>
        public dynamic ToOutputDataConfig()
        {
            return JsonSerializer.Deserialize<object[]>(string.IsNullOrWhiteSpace(OutputDataConfig) ? "[{}]" : OutputDataConfig);
        }
    }
}
