/*
 * Transfer shape for a region, tied to its country by CountryId, with a name and code.
 */
namespace Peltafen.Compliance.Ldi.Dto
{
    public class HostBulletinsCountryRegionDto
    {
        public int Id { get; set; }

        public int CountryId { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }
    }
}
