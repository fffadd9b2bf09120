/*
 * Holds a taxpayer's tax registry data, with the further registry fields in ExtraData.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// Tax registry data of a taxpayer.
    /// </summary>
    public class InformacionFiscalDto
    {
        public string Id { get; set; }

        public string Titulo { get; set; }

        public string Identificación { get; set; }

        public string RazonSocial { get; set; }

        public object Location { get; set; }

        public bool Internal { get; set; }

        public string IdFuente { get; set; }

        /// <summary>
        /// This is a float, so scores with decimals keep their fraction.
        /// </summary>
        public float Score { get; set; }

        /// <summary>
        /// This can only be set through SetExtraData; the converter calls it after mapping the
        /// other fields.
        /// </summary>
        public InformacionFiscalExtraDataDto ExtraData { get; private set; }

        public void SetExtraData(InformacionFiscalExtraDataDto extraData)
        {
            ExtraData = extraData;
        }
    }
}
