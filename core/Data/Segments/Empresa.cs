using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// A company whose people are segmented.
    /// </summary>
    public class Empresa : Entity<int>
    {
    }
}
