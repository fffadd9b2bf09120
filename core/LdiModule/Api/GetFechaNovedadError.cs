/*
 * Error payload with a single Descripcion text.
 */
namespace Peltafen.Compliance.LdiModule.Api
{
    public class GetFechaNovedadError
    {
        public string Descripcion { get; set; }
    }
}
