// The width and height of a banner in dp; the default is 0 by 0 for sizes that are not fixed (written from its callers).
namespace AdMediator
{
    public struct BannerSize
    {
        public int Width;
        public int Height;

        public BannerSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
