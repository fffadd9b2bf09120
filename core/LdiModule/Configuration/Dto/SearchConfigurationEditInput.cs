/*
 * Edit input for a search configuration; unlike the output it has no IsDefault or Country, only
 * CountryId.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Configuration.Dto
{
    public class SearchConfigurationEditInput : EntityDto<long>
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        public string SourceMapping { get; set; }

        public int? CountryId { get; set; }
    }
}
