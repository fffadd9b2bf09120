/*
 * Enumeration with two members, Comunicado and MarcaProvisional.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public enum ManejoEnNovedad
    {
        Comunicado,
        MarcaProvisional
    }
}
