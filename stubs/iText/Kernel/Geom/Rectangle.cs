// Stand-in for iText 7's iText.Kernel.Geom.Rectangle: a rectangle in PDF points, origin at the bottom left.
namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        private readonly float x;
        private readonly float y;
        private readonly float width;
        private readonly float height;

        public Rectangle(float width, float height) : this(0, 0, width, height)
        {
        }

        public Rectangle(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float GetX() => x;

        public float GetY() => y;

        public float GetLeft() => x;

        public float GetTop() => y + height;

        public float GetWidth() => width;

        public float GetHeight() => height;
    }
}
