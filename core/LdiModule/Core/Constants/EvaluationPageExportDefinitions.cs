using iText.Kernel.Geom;

namespace Peltafen.Compliance.LdiModule.Core.Constants
{
    /// <summary>
    /// Page of the exported evaluation documents: A4 landscape, with the right-hand column
    /// starting at the middle.
    /// </summary>
    public static class EvaluationPageExportDefinitions
    {
        public static Rectangle Size => new Rectangle(842, 595);

        public const float RightPosition = 421;
    }
}
