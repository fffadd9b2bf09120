// Stand-in for iText 7's iText.Kernel.Colors.Color: an RGB colour, handed to PdfSharpCore and MigraDoc.
using PdfSharpCore.Drawing;

namespace iText.Kernel.Colors
{
    public abstract class Color
    {
        private readonly byte r;
        private readonly byte g;
        private readonly byte b;

        protected Color(int r, int g, int b)
        {
            this.r = (byte)r;
            this.g = (byte)g;
            this.b = (byte)b;
        }

        internal XColor ToXColor() => XColor.FromArgb(r, g, b);

        internal MigraDocCore.DocumentObjectModel.Color ToMigraDoc() => new MigraDocCore.DocumentObjectModel.Color(r, g, b);
    }
}
