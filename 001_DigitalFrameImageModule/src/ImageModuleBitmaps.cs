using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        /// <summary>
        /// A bitmap of the given size filled with one colour, the canvas the text helpers draw on.
        /// </summary>
        private static System.Drawing.Bitmap CreateEmptyBitmap(System.Drawing.Size size, System.Drawing.Color bgColor)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(bgColor);
            }
            return bitmap;
        }

        /// <summary>
        /// Fits the image, aspect kept, in the middle of a bitmap of exactly size whose padding is
        /// bgColor. For example, 400x200 in 78x78 becomes 78x39 placed at y = 19.
        /// </summary>
        public static System.Drawing.Bitmap CreateScaledBitmap(System.Drawing.Bitmap image, System.Drawing.Size size, System.Drawing.Color bgColor)
        {
            System.Drawing.Bitmap bitmap = CreateEmptyBitmap(size, bgColor);
            int towidth = size.Width;
            int toheight = size.Height;
            if (image.Height * size.Width / image.Width > size.Height)
            {
                towidth = image.Width * size.Height / image.Height;
            }
            else
            {
                toheight = image.Height * size.Width / image.Width;
            }
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.DrawImage(image, (size.Width - towidth) / 2, (size.Height - toheight) / 2, towidth, toheight);
            }
            return bitmap;
        }

        /// <summary>
        /// Renders the picture, aspect kept and centred, into a bitmap of exactly size painted with
        /// bg. The result is a BitmapSource, since _LoadImage keeps it as the picture when a load
        /// fails. An empty size (a container not laid out yet) keeps the picture's own size. No
        /// picture yet (the first load of slots 2 and 3) gives no image.
        /// </summary>
        private static BitmapSource ScaleBitmap(BitmapSource bitmap, System.Windows.Size size, System.Windows.Media.Brush bg)
        {
            if (bitmap == null)
            {
                return null;
            }
            if (size.Width <= 0 || size.Height <= 0)
            {
                size = new System.Windows.Size(bitmap.Width, bitmap.Height);
            }
            double scale = Math.Min(size.Width / bitmap.Width, size.Height / bitmap.Height);
            double w = bitmap.Width * scale;
            double h = bitmap.Height * scale;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(bg, null, new System.Windows.Rect(size));
                dc.DrawImage(bitmap, new System.Windows.Rect((size.Width - w) / 2, (size.Height - h) / 2, w, h));
            }
            RenderTargetBitmap result = new RenderTargetBitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height), 96, 96, PixelFormats.Pbgra32);
            result.Render(visual);
            return result;
        }

        /// <summary>
        /// Text in one box of the given size, wrapped by DrawString and cut with an ellipsis.
        /// </summary>
        private static System.Drawing.Bitmap Text2Bitmap(string text, System.Drawing.Size size, System.Drawing.Font font, System.Drawing.Color textColor, System.Drawing.Color bgColor, System.Drawing.StringAlignment alignment)
        {
            System.Drawing.Bitmap bitmap = CreateEmptyBitmap(size, bgColor);
            if (string.IsNullOrEmpty(text))
            {
                return bitmap;
            }
            using (Graphics g = Graphics.FromImage(bitmap))
            using (StringFormat stringFormat = new StringFormat())
            using (SolidBrush brush = new SolidBrush(textColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                stringFormat.Alignment = alignment;
                g.DrawString(text, font, brush, new RectangleF(0, 0, size.Width, size.Height), stringFormat);
            }
            return bitmap;
        }

        /// <summary>
        /// Wraps the text to size.Width (at "\n", else after the last space that fits, else inside
        /// the word) and stacks every line in a bitmap as tall as all of them. lineRects gets one
        /// rectangle per line, top to bottom, all of the same size, which the text effects page
        /// through. Empty text gives one blank line.
        /// </summary>
        private System.Drawing.Bitmap Text2Bitmap(string text, System.Drawing.Size size, System.Drawing.Font font, System.Drawing.Color textColor, System.Drawing.Color bgColor, System.Drawing.StringAlignment alignment, out List<RectangleF> lineRects)
        {
            List<string> lines = new List<string>();
            using (System.Drawing.Bitmap test = CreateEmptyBitmap(new System.Drawing.Size(1, 1), bgColor))
            using (Graphics g = Graphics.FromImage(test))
            {
                foreach (string paragraph in (text ?? string.Empty).Replace("\r", "").Split('\n'))
                {
                    string rest = paragraph;
                    while (g.MeasureString(rest, font).Width > size.Width && rest.Length > 1)
                    {
                        int fit = 1;
                        while (fit < rest.Length && g.MeasureString(rest.Substring(0, fit + 1), font).Width <= size.Width)
                        {
                            fit++;
                        }
                        int space = rest.LastIndexOf(' ', fit - 1, fit);
                        if (space > 0)
                        {
                            fit = space + 1;
                        }
                        lines.Add(rest.Substring(0, fit));
                        rest = rest.Substring(fit);
                    }
                    lines.Add(rest);
                }
            }

            float lineHeight = font.GetHeight() + 3;
            lineRects = new List<RectangleF>();
            System.Drawing.Bitmap bitmap = CreateEmptyBitmap(new System.Drawing.Size(size.Width, (int)Math.Ceiling(lineHeight * lines.Count)), bgColor);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (StringFormat stringFormat = new StringFormat())
            using (SolidBrush brush = new SolidBrush(textColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                stringFormat.Alignment = alignment;
                for (int i = 0; i < lines.Count; i++)
                {
                    RectangleF rect = new RectangleF(0, i * lineHeight, size.Width, lineHeight);
                    lineRects.Add(rect);
                    g.DrawString(lines[i], font, brush, rect, stringFormat);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// For MARQUEE: the whole text on one line (line breaks become spaces), in a bitmap at least
        /// size.Width wide and as wide as the text. lineRects holds that single line, so the
        /// marquee slides the full text out by its own width.
        /// </summary>
        private System.Drawing.Bitmap Text2CascadedBitmap(string text, System.Drawing.Size size, System.Drawing.Font font, System.Drawing.Color textColor, System.Drawing.Color bgColor, System.Drawing.StringAlignment alignment, out List<RectangleF> lineRects)
        {
            string line = (text ?? string.Empty).Replace("\r", "").Replace('\n', ' ');
            int width = size.Width;
            using (System.Drawing.Bitmap test = CreateEmptyBitmap(new System.Drawing.Size(1, 1), bgColor))
            using (Graphics g = Graphics.FromImage(test))
            {
                width = Math.Max(width, (int)Math.Ceiling(g.MeasureString(line, font).Width));
            }
            RectangleF rect = new RectangleF(0, 0, width, font.GetHeight() + 3);
            lineRects = new List<RectangleF> { rect };
            System.Drawing.Bitmap bitmap = CreateEmptyBitmap(new System.Drawing.Size(width, (int)Math.Ceiling(rect.Height)), bgColor);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap))
            using (SolidBrush brush = new SolidBrush(textColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                stringFormat.Alignment = alignment;
                g.DrawString(line, font, brush, rect, stringFormat);
            }
            return bitmap;
        }

        /// <summary>
        /// Returns a copy of the text bitmap, same size, with a soft halo of the glow colour around
        /// the strokes: the text's shape is tinted and stamped at every offset up to GlowRadius,
        /// each stamp faint, then the text is drawn on top. The halo is the same on all sides,
        /// so the bitmap looks alike at either layout angle, turned or not.
        /// </summary>
        private System.Drawing.Bitmap ApplyOuterGlowEffect(System.Drawing.Bitmap source, System.Windows.Media.Color glowColor, string angle)
        {
            if (source == null)
            {
                return null;
            }
            const int GlowRadius = 2;
            System.Drawing.Bitmap result = CreateEmptyBitmap(source.Size, System.Drawing.Color.Transparent);
            // Keeps each pixel's alpha (scaled down) and replaces its colour with the glow colour.
            ColorMatrix tint = new ColorMatrix(new float[][] {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, glowColor.A / 255f * 0.25f, 0 },
                new float[] { glowColor.R / 255f, glowColor.G / 255f, glowColor.B / 255f, 0, 1 } });
            using (ImageAttributes attributes = new ImageAttributes())
            using (Graphics g = Graphics.FromImage(result))
            {
                attributes.SetColorMatrix(tint);
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, source.Width, source.Height);
                for (int dx = -GlowRadius; dx <= GlowRadius; dx++)
                {
                    for (int dy = -GlowRadius; dy <= GlowRadius; dy++)
                    {
                        if (dx == 0 && dy == 0) continue;
                        g.DrawImage(source, new System.Drawing.Rectangle(dx, dy, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
                    }
                }
                g.DrawImage(source, bounds, 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
            }
            return result;
        }
    }

    /// <summary>
    /// Window style values used by the windows that host the image module.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Extended style of a tool window: not shown in the taskbar nor in the ALT-TAB list.
        /// </summary>
        public const int WS_EX_TOOLWINDOW = 0x80;
    }
}
