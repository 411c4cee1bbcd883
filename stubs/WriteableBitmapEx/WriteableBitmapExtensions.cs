// Stand-in for WriteableBitmapEx (not served): only the SetPixel extension that 016 TFFTHelper.DrawFFT calls,
// over WPF's WriteableBitmap (the first commit used the Silverlight build of the library).
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// Закрашивает точку (x, y) цветом color.
        /// </summary>
        public static void SetPixel(this WriteableBitmap bmp, int x, int y, Color color)
        {
            byte[] pixel;
            if (bmp.Format == PixelFormats.Pbgra32)
            {
                int a = color.A + 1;
                pixel = new[] { (byte)(color.B * a >> 8), (byte)(color.G * a >> 8), (byte)(color.R * a >> 8), color.A };
            }
            else
            {
                pixel = new[] { color.B, color.G, color.R, color.A };
            }
            bmp.WritePixels(new Int32Rect(x, y, 1, 1), pixel, 4, 0);
        }
    }
}
