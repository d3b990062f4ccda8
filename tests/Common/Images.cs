/*
 * Builds test pictures in memory and checks the size of JPEG results. Tests write Make's bytes to
 * disk as input, then pass the pictures the code under test returns to JpegSize.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Common
{
    static class Images
    {
        public static byte[] Make(int width, int height, ImageFormat format, Color? background = null)
        {
            using (var bmp = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(background ?? Color.SteelBlue);
                // An orange block fills the top-left half-width by third-height (200 x 100 for 400
                // x 300), so the picture is not one flat colour.
                g.FillRectangle(Brushes.Orange, 0, 0, width / 2, height / 3);
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }

        /// <summary>Width and height of a JPEG, which it must be.</summary>
        public static Size JpegSize(byte[] data)
        {
            using (var img = Image.FromStream(new MemoryStream(data)))
            {
                // Fails the test unless the bytes decode as a JPEG, so every size check also
                // checks the format.
                Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
                return img.Size;
            }
        }
    }
}
