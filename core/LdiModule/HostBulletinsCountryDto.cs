/*
 * Plain country output with id, code, name and description; it has no tenant or region.
 */
namespace Peltafen.Compliance.LdiModule
{
    public class HostBulletinsCountryDto
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
