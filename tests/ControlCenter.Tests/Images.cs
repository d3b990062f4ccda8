using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ControlCenter.Tests
{
    static class Images
    {
        public static byte[] Make(int width, int height, ImageFormat format)
        {
            using (var bmp = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.SteelBlue);
                g.FillRectangle(Brushes.Orange, 0, 0, width / 2, height / 3);
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }
    }
}
