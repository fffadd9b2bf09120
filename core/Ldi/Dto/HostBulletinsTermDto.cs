/*
 * Transfer shape for a term: id, name and description.
 */
namespace Peltafen.Compliance.Ldi.Dto
{
    public class HostBulletinsTermDto
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }
    }
}
