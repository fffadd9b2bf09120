using AutoMapper;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The module's object maps, with the value resolvers that fill their members.
    /// </summary>
    public class LdiMapProfile : Profile
    {
        public LdiMapProfile()
        {
        }
    }
}
