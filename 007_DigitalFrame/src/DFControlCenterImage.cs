using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using DigitalFrame.GeneralFunction;

namespace DigitalFrame
{
    /// <summary>
    /// The picture helpers the other pieces call: bytes to Image and back, the JPEG re-encoding of
    /// every picture (bmp2jpg) and the EXIF date; and the semaphore the layout change releases.
    /// </summary>
    public partial class DFControlCenter
    {
        private readonly SemaphoreSlim ChangeLayoutWaitEvent = new SemaphoreSlim(0);

        /// <summary>
        /// An empty array gives a blank 800x480 bitmap. The stream stays open while the Image is in use.
        /// </summary>
        private Image Convert2Image(byte[] array)
        {
            if (array.Length == 0)
                return new Bitmap(800, 480);
            return Image.FromStream(new MemoryStream(array), false, false);
        }

        private byte[] image2array(Image org_im)
        {
            MemoryStream ms = new MemoryStream();
            org_im.Save(ms, ImageFormat.Jpeg);
            return ms.ToArray();
        }

        /// <summary>
        /// Re-encodes a picture as JPEG (m_imagecodec, quality 95), keeping its EXIF items.
        /// autorotate turns it by its EXIF orientation first. scale fits it to size, enlarging too,
        /// keeping its ratio when keepratio is set; without scale it is only shrunk to fit. fill
        /// covers exactly size and crops what overflows (the mode 4 slots).
        /// </summary>
        private byte[] bmp2jpg(byte[] bmp, System.Windows.Size size, bool autorotate, bool scale, bool keepratio, bool fill = false)
        {
            Image src = Convert2Image(bmp);
            if (autorotate)
                src = DFGeneralFunction.RotateImagebyEXIF(src);
            double rw = size.Width / src.Width, rh = size.Height / src.Height;
            int w = src.Width, h = src.Height;
            if (fill)
            {
                double r = Math.Max(rw, rh);
                w = (int)size.Width;
                h = (int)size.Height;
                rw = rh = r;
            }
            else if (scale && keepratio)
            {
                rw = rh = Math.Min(rw, rh);
                w = (int)(src.Width * rw);
                h = (int)(src.Height * rh);
            }
            else if (scale)
            {
                w = (int)size.Width;
                h = (int)size.Height;
            }
            else if (rw < 1 || rh < 1)
            {
                rw = rh = Math.Min(rw, rh);
                w = (int)(src.Width * rw);
                h = (int)(src.Height * rh);
            }
            else
            {
                rw = rh = 1;
            }
            Bitmap dst = new Bitmap(Math.Max(w, 1), Math.Max(h, 1));
            using (Graphics g = Graphics.FromImage(dst))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                double dw = (scale && !keepratio && !fill) ? w : src.Width * rw;
                double dh = (scale && !keepratio && !fill) ? h : src.Height * rh;
                g.DrawImage(src, (float)((w - dw) / 2), (float)((h - dh) / 2), (float)dw, (float)dh);
            }
            foreach (PropertyItem item in src.PropertyItems)
            {
                try { dst.SetPropertyItem(item); }
                catch (Exception) { }
            }
            MemoryStream ms = new MemoryStream();
            if (m_imagecodec != null)
                dst.Save(ms, m_imagecodec, m_imagequality);
            else
                dst.Save(ms, ImageFormat.Jpeg);
            return ms.ToArray();
        }

        /// <summary>
        /// The EXIF date taken (else the file date) as "M/d/yyyy h:mm tt", the form
        /// ChangeDateTimeFormat reorders; empty when the picture has none.
        /// </summary>
        private string GetEXIFDateTime(byte[] bmp)
        {
            try
            {
                Image img = Convert2Image(bmp);
                foreach (int id in new int[] { 0x9003, 0x0132 })
                {
                    if (Array.IndexOf(img.PropertyIdList, id) == -1)
                        continue;
                    string text = Encoding.ASCII.GetString(img.GetPropertyItem(id).Value).TrimEnd('\0');
                    DateTime dt;
                    if (DateTime.TryParseExact(text, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                        return dt.ToString("M/d/yyyy h:mm tt", CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
