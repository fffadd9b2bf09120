// Stand-in for iText 7's iText.IO.Image.ImageDataFactory: reads an image file's size with ImageSharp; MigraDoc draws it.
using System.IO;

namespace iText.IO.Image
{
    public static class ImageDataFactory
    {
        public static ImageData Create(string filename)
        {
            var info = SixLabors.ImageSharp.Image.Identify(filename)
                ?? throw new IOException($"Unknown image format: {filename}");
            return new ImageData(filename, info.Width, info.Height);
        }
    }
}
