// Stand-in for iText 7's iText.Layout.Element.Image: an image, one pixel to one point unless scaled.
using iText.IO.Image;

namespace iText.Layout.Element
{
    public class Image : ElementPropertyContainer<Image>, ILeafElement
    {
        public Image(ImageData img)
        {
            Data = img;
            Width = img.Width;
            Height = img.Height;
        }

        internal ImageData Data { get; }

        internal float Width { get; private set; }

        internal float Height { get; private set; }

        /// <summary>
        /// Scales the image, keeping its proportions, to the largest size that fits in fitWidth x fitHeight.
        /// </summary>
        public Image ScaleToFit(float fitWidth, float fitHeight)
        {
            var scale = System.Math.Min(fitWidth / Data.Width, fitHeight / Data.Height);
            Width = Data.Width * scale;
            Height = Data.Height * scale;
            return this;
        }
    }
}
