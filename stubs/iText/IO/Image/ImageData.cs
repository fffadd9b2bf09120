// Stand-in for iText 7's iText.IO.Image.ImageData: an image file, with its size in pixels.
namespace iText.IO.Image
{
    public class ImageData
    {
        internal ImageData(string path, int width, int height)
        {
            Path = path;
            Width = width;
            Height = height;
        }

        internal string Path { get; }

        internal int Width { get; }

        internal int Height { get; }
    }
}
