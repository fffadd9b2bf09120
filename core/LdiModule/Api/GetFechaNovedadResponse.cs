namespace Peltafen.Compliance.LdiModule.Api
{
    /// <summary>
    /// The date of the last change ("novedad") of the searched data.
    /// </summary>
    public class GetFechaNovedadResponse
    {
        /// <summary>
        /// HTTP-like status of the answer; 200 when it carries a result.
        /// </summary>
        public int Estado { get; set; }

        public GetFechaNovedadError Error { get; set; }

        public GetFechaNovedadResultado Resultado { get; set; }
    }
}
