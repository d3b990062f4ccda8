/*
 * Renders caption text, shooting-information text and a single centred line into GDI+ bitmaps of a
 * given size, captures WPF Image and Grid visuals as bitmaps, and crops or scales GDI+ images.
 * Text2Bitmap and Exif2Bitmap share one pattern. A throwaway bitmap is used only to measure
 * strings, and the resulting list of lines is then drawn row by row onto a second bitmap filled
 * with the background colour. Both snapshot methods render through a VisualBrush into a 96-DPI
 * RenderTargetBitmap, so one device-independent unit becomes one pixel. They then hand the frozen
 * result to BitmapSource2Bitmap, which round-trips it through an in-memory PNG. The scaling
 * helpers work on a clone of the input, so the caller keeps ownership of the image it passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Shapes;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        /// <summary>
        /// Word-wraps the text to size.Width and draws at most LineNum rows: at most LineNum - 1
        /// wrapped rows plus one row holding whatever text is left. With IsTop the rows stack from
        /// y = 0. Otherwise they are pushed down so the last row lands in slot LineNum - 1. Only
        /// angle strings "0" and "90" cap the row count. Any other value, null included, leaves the
        /// height-derived count unchanged.
        /// </summary>
        private static System.Drawing.Bitmap Text2Bitmap(string text, System.Drawing.Size size, System.Drawing.Font font, System.Drawing.Color textColor, System.Drawing.Color bgColor, System.Drawing.StringAlignment alignment, Boolean IsTop, string angle)
        {
            System.Drawing.Bitmap bitmapResult = CreateEmptyBitmap(size, bgColor);                    //图片大小

            // This bitmap only gives the measuring Graphics a surface. Its pixels never reach the
            // result.
            System.Drawing.Bitmap bitmapTest = CreateEmptyBitmap(size, bgColor);                    //测试文本大小的图片
            // Empty or null text returns the blank background bitmap without any measuring or
            // drawing.
            if (text == null || text == "" || text.Length == 0)
            {
                return bitmapResult;
            }
            List<string> lstLines = new List<string>();                                          //返回的字符串
            // This is a first estimate from integer division. With a 20 px line height and a
            // height of 200 it starts at 10, before the spacing check below lowers it.
            int LineNum = size.Height / (int)font.GetHeight();
            int LineMargin = 5;
            // This pass uses the row spacing of the drawing below (font height + 3 + margin) and
            // keeps only rows whose text ends inside the height. At 20 px, row j = 7 starts at 196
            // and ends at 216 > 200, so LineNum drops to 7. When it is lowered, the loop bound
            // shrinks and the loop ends.
            for (int j = 0; j < LineNum; j++)
            {
                if (size.Height < j * (LineMargin + font.GetHeight() + 3) + font.GetHeight())
                {
                    LineNum = j;
                }
            }
            // These caps apply after the height check, so the final count is the smaller of the
            // fitted rows and 9 (angle "0") or 4 (angle "90").
            if (angle == "0" && LineNum > 9)
            {
                LineNum = 9;
            }
            if (angle == "90" && LineNum > 4)
            {
                LineNum = 4;
            }
            using (Graphics g = Graphics.FromImage(bitmapTest))                                        //获取字符串的数组lstLines
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                int sumLen = 0;
                // Starts at 1 so that this loop emits at most LineNum - 1 rows. The final Add
                // after the loop always supplies one more row with the remainder. If the remaining
                // text fits on one line and has no newline, the inner loop ends without a break
                // and nothing is added here. sumLen then stays put, and the remainder is picked up
                // after the loop.
                for (int i = 1; i < LineNum; i++)
                {
                    // Grows the candidate line one character at a time from sumLen. curr is the
                    // line so far and curr2 is that line plus the next character, so the code can
                    // stop exactly at the first character that overflows or is a newline.
                    for (int j = 0; j < text.Length - sumLen; j++)    //按给定宽度求出字数
                    {
                        string curr = text.Substring(sumLen, j);
                        string curr2 = text.Substring(sumLen, j + 1);
                        // A newline ends the row at curr. sumLen skips past the newline as well,
                        // so it never appears in a later row.
                        if (curr2.Substring(curr.Length) == "\n")
                        {
                            sumLen += (curr.Length + 1);
                            lstLines.Add(curr);
                            break;
                        }
                        else
                        {
                            if (g.MeasureString(curr, font).Width <= size.Width)//如果小于宽度
                            {
                                // The row is full when curr fits but curr2 does not. For example,
                                // if "hello wor" fits and "hello worl" does not, the row is built
                                // from "hello wor".
                                if (g.MeasureString(curr2, font).Width > size.Width)//加一个大于宽度,说明已经够一行了 
                                {
                                    int spaceIndex = 0;
                                    // Scans backwards from the last character down to index 1,
                                    // looking for a space. A match sets spaceIndex to just past
                                    // the space, so the space stays on this row. In the example,
                                    // the space at index 5 gives spaceIndex 6 and the row "hello
                                    // ". The next row then starts at "world".
                                    for (int ii = curr.Length - 1; ii > 0; ii--)//从行末尾向前找空格断行
                                    {
                                        string cha = curr.Substring(ii, 1);
                                        spaceIndex = ii;
                                        if (cha == " ")
                                        {
                                            spaceIndex += 1;
                                            break;
                                        }

                                    }
                                    // When no space is found, the scan ends with spaceIndex at 1.
                                    // That value means the whole of curr is kept, giving a hard
                                    // break in the middle of a word at the width limit.
                                    if (spaceIndex != 1)
                                    {
                                        curr = curr.Substring(0, spaceIndex);
                                    }
                                    sumLen += curr.Length;
                                    lstLines.Add(curr);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Everything not consumed by the loop goes into the last row with newlines
                // stripped. A long remainder is drawn in a one-row rectangle, so the ellipsis
                // trimming cuts off whatever does not fit.
                lstLines.Add(text.Substring(sumLen, text.Length - sumLen).Replace("\n", ""));
                g.Dispose();
            }

            using (Graphics g = Graphics.FromImage(bitmapResult))    //生成字符串图片
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                for (int i = 0; i < lstLines.Count; i++)
                {
                    using (StringFormat stringFormat = new StringFormat())
                    {
                        stringFormat.Trimming = StringTrimming.EllipsisCharacter;        //超出部分显示"."表明未完
                        stringFormat.Alignment = alignment;
                        if (IsTop)
                        {
                            // Row i is placed at y = round((lineHeight + 3) * i) + 5 * i, in a
                            // rectangle that is one row tall. With a 20 px line height, row 2
                            // starts at 46 + 10 = 56.
                            g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight() + 3) * i) + i * LineMargin, size.Width, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                        }
                        else
                        {
                            // Bottom alignment shifts each row by LineNum - Count slots. With
                            // LineNum 7 and three rows, the rows use slots 4, 5 and 6, at y = 112,
                            // 138 and 164 for a 20 px line height.
                            g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight() + 3) * (i + LineNum - lstLines.Count)) + (i + LineNum - lstLines.Count) * LineMargin, size.Width, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                        }
                    }

                }
            }
            return bitmapResult;
        }

        /// <summary>
        /// Lays out newline-separated "Label: value" lines. The first line is kept as it is. Lines
        /// too wide for the space are shortened by swapping a known long label for a short one.
        /// Camera lines are split (landscape) or kept whole (portrait). For angle "90" the lines
        /// are also cut to half the width with "...". Landscape draws one line per row in nine
        /// slots. Portrait draws a two-column grid.
        /// </summary>
        private static System.Drawing.Bitmap Exif2Bitmap(string text, System.Drawing.Size size, System.Drawing.Font font, System.Drawing.Color textColor, System.Drawing.Color bgColor, System.Drawing.StringAlignment alignment, Boolean IsTop, string angle)
        {
            System.Drawing.Bitmap bitmapResult = CreateEmptyBitmap(size, bgColor);                    //图片大小

            System.Drawing.Bitmap bitmapTest = CreateEmptyBitmap(size, bgColor);                    //测试文本大小的图片
            if (text == null || text == "" || text.Length == 0)
            {
                return bitmapResult;
            }
            List<string> lstLines = new List<string>();
            string fetch;                                          //返回的字符串
            // Only angle "0" or null takes the full-width landscape path and only "90" takes the
            // portrait path. Any other angle leaves lstLines empty, and the method returns the
            // blank background bitmap.
            if (angle == "0" || angle == null)
            {
                using (Graphics g = Graphics.FromImage(bitmapTest))                                        //获取字符串的数组lstLines
                {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    // The lazy pattern matches each run of characters up to and including a
                    // newline. Text after the last newline is never matched, so every line,
                    // including the last one, must end with "\n" to be shown.
                    Regex r = new Regex(@"(.*?)\n");    //正则匹配拍摄信息
                    MatchCollection mc = r.Matches(text);
                    for (int i = 0; i < mc.Count; i++)
                    {

                        Match m = mc[i];
                        fetch = m.Groups[0].Value.Replace("\n", "");    //正则匹配拍摄信息，去\n
                        fetch = fetch.TrimEnd(' ');   //去尾部空格
                        // The first line is never measured or shortened. Long text in it is left
                        // to the ellipsis trimming at draw time.
                        if (i == 0)
                        {
                            lstLines.Add(fetch);
                        }
                        else if (g.MeasureString(fetch, font).Width >= size.Width)      //如果有长度超过行的操作 
                        {
                            // The length check comes before Substring, so lines shorter than the
                            // label cannot make Substring throw. The same guard precedes every
                            // label test below.
                            if (fetch.Length >= 7 && fetch.Substring(0, 7) == "Camera:")    //机型比较长，超过行，单独处理
                            {

                                // Tries ever shorter prefixes, from the full line down, and splits
                                // at the longest prefix that fits the width. The rest becomes its
                                // own line and is not measured again. A 40-character camera line
                                // whose first 30 characters fit becomes a 30-character line and a
                                // 10-character line.
                                for (int j = 0; j < fetch.Length; j++)    //机型拆成两行
                                {
                                    string head = fetch.Substring(0, fetch.Length - j);
                                    if (g.MeasureString(head, font).Width <= size.Width)
                                    {
                                        lstLines.Add(head);
                                        string rest = fetch.Substring(head.Length, fetch.Length - head.Length);
                                        lstLines.Add(rest);
                                        break;
                                    }
                                }


                            }
                            #region 判断后缀并且截断
                            else if (fetch.Length >= 11 && fetch.Substring(0, 11) == "Resolution:")    //分辨率，后两行第二个参数才用到
                            {
                                // Replace removes every occurrence of the label, not just the one
                                // at the start, before the short label is prefixed. Each
                                // abbreviation in this region is applied only to lines measured as
                                // too wide. Lines that fit keep their full label.
                                string except = fetch.Replace("Resolution:", "");
                                string ss = "Res:" + except;
                                lstLines.Add(ss);
                            }
                            else if (fetch.Length >= 9 && fetch.Substring(0, 9) == "Exposure:")    //曝光时间
                            {
                                string except = fetch.Replace("Exposure:", "");
                                string ss = "Exp:" + except;
                                lstLines.Add(ss);
                            }
                            else if (fetch.Length >= 9 && fetch.Substring(0, 9) == "Aperture:")      //光圈
                            {
                                string except = fetch.Replace("Aperture:", "");
                                string ss = "Av:" + except;

                                lstLines.Add(ss);
                            }
                            else if (fetch.Length >= 13 && fetch.Substring(0, 13) == "Focal Length:")    //焦距
                            {
                                string except = fetch.Replace("Focal Length:", "");
                                string ss = "Focal:" + except;
                                lstLines.Add(ss);
                            }
                            else if (fetch.Length >= 10 && fetch.Substring(0, 10) == "ISO Speed:")      //iso
                            {
                                string except = fetch.Replace("ISO Speed:", "");
                                string ss = "ISO:" + except;
                                lstLines.Add(ss);
                            }
                            else if (fetch.Length >= 14 && fetch.Substring(0, 14) == "Exposure Bias:")     //曝光补偿
                            {
                                string except = fetch.Replace("Exposure Bias:", "");
                                string ss = "EV:" + except;
                                lstLines.Add(ss);
                            }
                            #endregion
                            else
                            {
                                // A wide line with no recognised label is added unchanged, and the
                                // draw-time ellipsis handles any overflow.
                                lstLines.Add(fetch);
                            }
                        }
                        else
                        {
                            lstLines.Add(fetch);
                        }
                    }
                }
            }
            else if (angle == "90")
            {

                using (Graphics g = Graphics.FromImage(bitmapTest))                                        //获取字符串的数组lstLines
                {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    // Joins a bare "Camera:" line with the model on the line after it, so in
                    // portrait they become one entry in the grid.
                    text = text.Replace("Camera:\n", "Camera:");
                    Regex r = new Regex(@"(.*?)\n");    //正则匹配拍摄信息
                    MatchCollection mc = r.Matches(text);
                    for (int i = 0; i < mc.Count; i++)
                    {
                        Match m = mc[i];
                        fetch = m.Groups[0].Value.Replace("\n", "");    //正则匹配拍摄信息，去\n
                        fetch = fetch.TrimEnd(' ');   //去尾部空格
                        if (i == 0)
                        {
                            lstLines.Add(fetch);
                        }
                        else if (g.MeasureString(fetch, font).Width >= size.Width / 2)      //如果有长度超过行的操作 
                        {
                            // The portrait threshold is half the width because most entries share
                            // a row in two columns. Camera lines are still kept whole, because
                            // they use a full-width row.
                            if (fetch.Length >= 7 && fetch.Substring(0, 7) == "Camera:")    //机型比较长，超过行，单独处理
                            {
                                lstLines.Add(fetch);
                            }
                            #region 判断后缀并且截断
                            else if (fetch.Length >= 9 && fetch.Substring(0, 9) == "Exposure:")    //曝光时间
                            {
                                // Each field below is abbreviated as in landscape. If the short
                                // form is still wider than half the width, it is truncated
                                // further.
                                string except = fetch.Replace("Exposure:", "");
                                string ss = "Exp:" + except;
                                if (g.MeasureString(ss, font).Width > size.Width / 2)
                                {
                                    // Removes j characters from the end and appends "..." until
                                    // the result fits in half the width. "Exp:1/4000 sec" that
                                    // fits only as "Exp:1/40..." is stored that way. If even one
                                    // character plus "..." is too wide, the loop ends and no line
                                    // is added for this field.
                                    for (int j = 0; j < ss.Length; j++)    //截断曝光时间数据
                                    {
                                        string cut = ss.Substring(0, ss.Length - j) + "...";
                                        if (g.MeasureString(cut, font).Width <= size.Width / 2)
                                        {
                                            lstLines.Add(cut);
                                            break;
                                        }

                                    }
                                }
                                else
                                {
                                    lstLines.Add(ss);
                                }
                            }
                            else if (fetch.Length >= 11 && fetch.Substring(0, 11) == "Resolution:")    //分辨率，后两行第二个参数才用到
                            {
                                // Resolution is only abbreviated, never truncated. Any overflow of
                                // its column is left to the ellipsis trimming at draw time.
                                string except = fetch.Replace("Resolution:", "");
                                string ss = "Res:" + except;
                                lstLines.Add(ss);
                            }
                            else if (fetch.Length >= 9 && fetch.Substring(0, 9) == "Aperture:")      //光圈
                            {
                                string except = fetch.Replace("Aperture:", "");
                                string ss = "Av:" + except;
                                if (g.MeasureString(ss, font).Width > size.Width / 2)
                                {
                                    for (int j = 0; j < ss.Length; j++)    //截断光圈数据
                                    {
                                        string cut = ss.Substring(0, ss.Length - j) + "...";
                                        if (g.MeasureString(cut, font).Width <= size.Width / 2)
                                        {
                                            lstLines.Add(cut);
                                            break;
                                        }

                                    }
                                }
                                else
                                {
                                    lstLines.Add(ss);
                                }
                            }
                            else if (fetch.Length >= 10 && fetch.Substring(0, 10) == "ISO Speed:")      //iso
                            {
                                string except = fetch.Replace("ISO Speed:", "");
                                string ss = "ISO:" + except;
                                if (g.MeasureString(ss, font).Width > size.Width / 2)
                                {
                                    for (int j = 0; j < ss.Length; j++)    //截断ISO数据
                                    {
                                        string cut = ss.Substring(0, ss.Length - j) + "...";
                                        if (g.MeasureString(cut, font).Width <= size.Width / 2)
                                        {
                                            lstLines.Add(cut);
                                            break;
                                        }

                                    }
                                }
                                else
                                {
                                    lstLines.Add(ss);
                                }
                            }
                            else if (fetch.Length >= 13 && fetch.Substring(0, 13) == "Focal Length:")    //焦距
                            {
                                string except = fetch.Replace("Focal Length:", "");
                                string ss = "Focal:" + except;
                                if (g.MeasureString(ss, font).Width > size.Width / 2)
                                {
                                    for (int j = 0; j < ss.Length; j++)    //截断焦距数据
                                    {
                                        string cut = ss.Substring(0, ss.Length - j) + "...";
                                        if (g.MeasureString(cut, font).Width <= size.Width / 2)
                                        {
                                            lstLines.Add(cut);
                                            break;
                                        }

                                    }
                                }
                                else
                                {
                                    lstLines.Add(ss);
                                }
                            }
                            else if (fetch.Length >= 14 && fetch.Substring(0, 14) == "Exposure Bias:")     //曝光补偿
                            {
                                string except = fetch.Replace("Exposure Bias:", "");
                                string ss = "EV:" + except;
                                if (g.MeasureString(ss, font).Width > size.Width / 2)
                                {
                                    for (int j = 0; j < ss.Length; j++)    //截断曝光补偿数据
                                    {
                                        string cut = ss.Substring(0, ss.Length - j) + "...";
                                        if (g.MeasureString(cut, font).Width <= size.Width / 2)
                                        {
                                            lstLines.Add(cut);
                                            break;
                                        }

                                    }
                                }
                                else
                                {
                                    lstLines.Add(ss);
                                }
                            }
                            #endregion
                            else if (lstLines.Count == 2 && lstLines[1].Length >= 7 && lstLines[1].Substring(0, 7) == "Camera:" && i == 2)    //换行写机型
                            {
                                // This runs only when exactly two lines exist, the second begins
                                // with "Camera:", and the third match is itself too wide. In that
                                // case the third line is appended to the camera line after a space
                                // instead of becoming its own grid entry.
                                lstLines[1] += " ";
                                lstLines[1] += fetch;
                            }
                            else
                            {
                                lstLines.Add(fetch);
                            }
                        }
                        else
                        {
                            lstLines.Add(fetch);
                        }
                    }
                }
            }

            // Landscape rows are bottom-aligned against nine fixed slots, whatever the bitmap
            // height.
            int LineNum = 9;
            int LineMargin = 5;
            {
                using (Graphics g = Graphics.FromImage(bitmapResult))    //生成字符串图片
                {

                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    for (int i = 0; i < lstLines.Count; i++)
                    {
                        using (StringFormat stringFormat = new StringFormat())
                        {
                            stringFormat.Trimming = StringTrimming.EllipsisCharacter;        //超出部分显示"."表明未完
                            stringFormat.Alignment = alignment;
                            if (angle == "90")
                            {
                                // Portrait grid: entries 0 and 1 are full-width rows. Entry 2 goes
                                // in the right half of row 2 and entry 3 in the left half. Entry 4
                                // goes left and entry 5 right in row 3. Entry 6 goes left and entry
                                // 7 right in row 4, and later entries are not drawn. Row y is row *
                                // font height + row * 7, with no extra 3 px.
                                LineMargin = 7;
                                if (i == 0)
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight()) * i) + i * LineMargin, size.Width, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                                else if (i == 1)
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight()) * i) + i * LineMargin, size.Width, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                                else if (i == 2)
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(size.Width / 2, System.Convert.ToInt16((font.GetHeight()) * i) + i * LineMargin, size.Width / 2, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }

                                else if (i == 3)
                                {
                                    // Entry 3 reuses row 2's y, so it shares that row with entry 2
                                    // in the other half. With a 20 px line height and a margin of
                                    // 7, rows 2, 3 and 4 start at y = 54, 81 and 108.
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight()) * 2) + 2 * LineMargin, size.Width / 2, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                                else if (i == 4)
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight()) * 3) + 3 * LineMargin, size.Width / 2, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                                else if (i == 5)
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(size.Width / 2, System.Convert.ToInt16((font.GetHeight()) * 3) + 3 * LineMargin, size.Width / 2, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                                else if (i == 6)
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight()) * 4) + 4 * LineMargin, size.Width / 2, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                                else if (i == 7)
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(size.Width / 2, System.Convert.ToInt16((font.GetHeight()) * 4) + 4 * LineMargin, size.Width / 2, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                            }
                            else
                            {
                                if (i == 2 && lstLines.Count == 7)    //焦距绘画的测试
                                {
                                    g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(g.MeasureString("Ca", font).Width - g.MeasureString("a", font).Width, System.Convert.ToInt16((font.GetHeight() + 3) * i) + i * LineMargin, size.Width - (g.MeasureString("Ca", font).Width - g.MeasureString("a", font).Width), System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                }
                                else
                                {
                                    if (IsTop)
                                    {
                                        g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight() + 3) * i) + i * LineMargin, size.Width, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                    }
                                    else
                                    {
                                        // Slot = i + 9 - Count, so the last line always sits in
                                        // slot 8. With four lines the slots are 5 to 8. With more
                                        // than nine lines the first slots are negative, and those
                                        // lines fall above the bitmap.
                                        g.DrawString(lstLines[i], font, new SolidBrush(textColor), new RectangleF(0, System.Convert.ToInt16((font.GetHeight() + 3) * (i + LineNum - lstLines.Count)) + (i + LineNum - lstLines.Count) * LineMargin, size.Width, System.Convert.ToInt16(font.GetHeight() + 3)), stringFormat);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bitmapResult;
        }

        /// <summary>
        /// Draws the text as a single line, trimmed with an ellipsis, onto a bitmap filled with the
        /// background colour. Null or empty text returns the blank bitmap.
        /// </summary>
        private static System.Drawing.Bitmap Fog2Bitmap(string text, System.Drawing.Size size, System.Drawing.Font font, System.Drawing.Color textColor, System.Drawing.Color bgColor, System.Drawing.StringAlignment alignment)
        {
            System.Drawing.Bitmap bitmap = CreateEmptyBitmap(size, bgColor);
            if (text == null || text == "" || text.Length == 0)
            {
                return bitmap;
            }
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                using (StringFormat stringFormat = new StringFormat())
                {
                    stringFormat.Trimming = StringTrimming.EllipsisCharacter;        //超出部分显示"."表明未完
                    stringFormat.Alignment = alignment;
                    // The text box starts at x = 120, y = 10 and is size.Width - 190 wide, with a
                    // height of one line plus 5. For an 800-pixel-wide bitmap it spans x = 120 to
                    // 730.
                    g.DrawString(text, font, new SolidBrush(textColor), new RectangleF(120, 10, size.Width - 70 - 120, font.GetHeight() + 5), stringFormat);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Captures what an Image element renders, at its declared Width and Height, as a GDI+
        /// bitmap. Returns null for a null element.
        /// </summary>
        private static System.Drawing.Bitmap Snapshot(System.Windows.Controls.Image image)
        {
            if (image == null)
            {
                return null;
            }
            // Lays the element out before capture, so an element that has not been shown yet still
            // has measured bounds for GetDescendantBounds and the VisualBrush.
            System.Windows.Size s = new System.Windows.Size(image.Width * 96, image.Height * 96);
            image.Measure(s);
            image.Arrange(new Rect(s));
            image.UpdateLayout();
            // Width and Height must be set explicitly. An unset size is NaN, and Convert.ToInt32
            // throws on NaN. At 96 DPI, one device-independent unit maps to one pixel, so a 400 by
            // 300 element gives a 400 by 300 bitmap.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap(Convert.ToInt32(image.Width), Convert.ToInt32(image.Height), 96, 96, PixelFormats.Default);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            //渲染Image对象
            Rect bounds = VisualTreeHelper.GetDescendantBounds(image);
            // The brush paints the image's visual into a rectangle sized to its rendered bounds at
            // the origin. Content outside the render target's size is clipped.
            VisualBrush brush = new VisualBrush(image);
            drawingContext.DrawRectangle(brush, null, new Rect(new System.Windows.Point(0, 0), bounds.Size));
            drawingContext.Close();
            renderTarget.Render(drawingVisual);
            // Freezing makes the rendered bitmap immutable before the PNG encoder reads it.
            renderTarget.Freeze();
            return BitmapSource2Bitmap(renderTarget);
        }

        /// <summary>
        /// Renders the grid, fitted inside width by height with its aspect ratio kept, into a
        /// bitmap of exactly the fitted size. Returns null for a null grid. The grid's Width and
        /// Height must be set, because the fit is computed from them.
        /// </summary>
        private static System.Drawing.Bitmap Snapshot(Grid grid, double width, double height)
        {
            if (grid == null)
            {
                return null;
            }
            int w = (int)width;
            int h = (int)height;
            // Integer fit, where each cast truncates first. For a 400 by 300 grid into 800 by 480,
            // 300 * 800 / 400 = 600 exceeds 480, so w = 400 * 480 / 300 = 640 and h stays 480. A
            // 400 by 100 grid instead gives h = 100 * 800 / 400 = 200.
            if (grid.Height * width / grid.Width > height)
            {
                w = (int)grid.Width * (int)height / (int)grid.Height;
            }
            else if ((int)grid.Width * (int)height / (int)grid.Height > width)
            {
                h = (int)grid.Height * (int)width / (int)grid.Width;
            }
            System.Windows.Size s = new System.Windows.Size(w, h);

            // Pbgra32 keeps transparency, so areas the grid does not paint stay transparent
            // through the PNG round trip.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                VisualBrush brush = new VisualBrush(grid);
                // The brush stretches the whole grid visual into the w by h rectangle. Because the
                // ratio was matched above, the grid is scaled without distortion.
                drawingContext.DrawRectangle(brush, null, new Rect(new System.Windows.Point(0, 0), s));
            }
            renderTarget.Render(drawingVisual);
            renderTarget.Freeze();
            return BitmapSource2Bitmap(renderTarget);
        }




        /// <summary>
        /// Converts a WPF bitmap to GDI+ by encoding it as PNG into memory and decoding that PNG.
        /// This keeps the pixels and alpha without copying raw buffers. Returns null for a null
        /// source.
        /// </summary>
        public static System.Drawing.Bitmap BitmapSource2Bitmap(BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }

            // The stream is left open because a GDI+ image created from a stream reads from it for
            // the image's whole lifetime.
            MemoryStream stream = new MemoryStream();

            PngBitmapEncoder enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(source));
            enc.Save(stream);
            // Embedded colour management and image-data validation are both turned off for the
            // decode. The cast holds because a decoded PNG is a Bitmap.
            return (System.Drawing.Bitmap)System.Drawing.Image.FromStream(stream, false, false);
        }

        /// <summary>
        /// Copies a GDI+ bitmap into a WPF BitmapSource through a GDI bitmap handle, which is
        /// passed to DeleteObject once the copy exists. Returns null for a null bitmap.
        /// </summary>
        public static BitmapSource Bitmap2BitmapSource(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            IntPtr ip = System.IntPtr.Zero;
            try
            {
                // Transparent pixels are composited onto black, because the handle is created with
                // black as the background.
                ip = bitmap.GetHbitmap(System.Drawing.Color.Black);
            }
            catch (Exception e)
            {
            }
            // Int32Rect.Empty takes the whole bitmap, and the empty size options copy it at its
            // own size.
            BitmapSource bmpSource = Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ip);
            return bmpSource;
        }



        /// <summary>
        /// Centre-crops the image to a square whose side is the shorter dimension.
        /// </summary>
        public static System.Drawing.Image ClipImage2Square(System.Drawing.Image image)
        {
            int m_Width = image.Width;
            int m_Height = image.Height;
            System.Drawing.Rectangle recDest = new System.Drawing.Rectangle();
            System.Drawing.Point pDelta = new System.Drawing.Point();

            if (image.Width > image.Height)
            {
                m_Width = image.Height;
                // The crop is centred on the longer axis. An 800 by 600 image gives the source
                // rectangle (100, 0, 600, 600) and a 600 by 600 result.
                pDelta = new System.Drawing.Point((image.Width - image.Height) / 2, 0);
                recDest = new System.Drawing.Rectangle(pDelta, new System.Drawing.Size(m_Width, m_Height));
            }
            else if (image.Height > image.Width)
            {
                m_Height = image.Width;
                pDelta = new System.Drawing.Point(0, (image.Height - image.Width) / 2);
                recDest = new System.Drawing.Rectangle(pDelta, new System.Drawing.Size(m_Width, m_Height));
            }
            else
            {
                // An already square image is returned as the same instance, not a copy. Disposing
                // the result then disposes the caller's input too.
                return image;
            }

            Bitmap bitmap = new Bitmap(m_Width, m_Height);
            Graphics g = Graphics.FromImage(bitmap);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.DrawImage(image, new System.Drawing.Rectangle(0, 0, m_Width, m_Height), recDest, GraphicsUnit.Pixel);
            g.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Scales a clone of the image to the largest size that fits inside the target while
        /// keeping its aspect ratio. It may enlarge as well as shrink. A null image yields a blank
        /// bitmap of the target size. A failed clone yields a blank 800 by 480 bitmap.
        /// </summary>
        public static System.Drawing.Image ScaleImagedown(System.Drawing.Image org_image, System.Windows.Size size)
        {
            if (org_image == null)
            {
                org_image = new Bitmap((int)size.Width, (int)size.Height);
                return org_image;
            }
            System.Drawing.Image image = null;
            try
            {
                // Working on a clone lets the method dispose its copy after drawing while the
                // caller keeps ownership of org_image.
                image = (System.Drawing.Image)org_image.Clone();
            }
            catch (Exception e)
            {
                return new Bitmap(800, 480);
            }
            if (image == null)
            {
                return new Bitmap(800, 480);
            }
            // An exact size match returns the clone unscaled. It is still a separate image from
            // the input.
            if (image.Height == size.Height && image.Width == size.Width)
            {
                return image;
            }
            int towidth = (int)size.Width;
            int toheight = (int)size.Height;


            // 针对填充
            if (image.Height * size.Width / image.Width > size.Height)
            {
                // For 1600 by 1200 into 800 by 480, 1200 * 800 / 1600 = 600 exceeds 480, so the
                // width becomes 1600 * 480 / 1200 = 640 and the result is 640 by 480.
                towidth = image.Width * (int)size.Height / image.Height;
            }
            else if (image.Width * size.Height / image.Height > size.Width)
            {
                toheight = image.Height * (int)size.Width / image.Width;
            }
            // A fit that rounds a side down to zero returns the unscaled clone, because a
            // zero-sized Bitmap cannot be created.
            if (toheight == 0 || towidth == 0)
            {
                return image;
            }

            Bitmap bi = new Bitmap(towidth, toheight);
            Graphics g = Graphics.FromImage(bi);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.DrawImage(image, 0, 0, towidth, toheight);
            g.Dispose();
            // The clone has been drawn into bi and is no longer needed. Only the scaled bitmap is
            // returned.
            image.Dispose();
            return bi;

        }

        /// <summary>
        /// Works like ScaleImagedown but only ever shrinks, and it copies the original's property
        /// items, such as EXIF metadata, onto the scaled result.
        /// </summary>
        public static System.Drawing.Image ScaleImagedown2(System.Drawing.Image org_image, System.Windows.Size size)
        {
            if (org_image == null)
            {
                org_image = new Bitmap((int)size.Width, (int)size.Height);
                return org_image;
            }
            System.Drawing.Image image = null;
            try
            {
                image = (System.Drawing.Image)org_image.Clone();
            }
            catch (Exception e)
            {
                return new Bitmap(800, 480);
            }
            if (image == null)
            {
                return new Bitmap(800, 480);
            }
            // An image that already fits in both dimensions is returned as an unscaled clone, so
            // small images are never enlarged.
            if (image.Height <= size.Height && image.Width <= size.Width)
            {
                return image;
            }
            int towidth = (int)size.Width;
            int toheight = (int)size.Height;

            // 等比缩放
            if (image.Height * size.Width / image.Width > size.Height)
            {
                // For 4000 by 3000 into 800 by 480, 3000 * 800 / 4000 = 600 exceeds 480, so the
                // result is 4000 * 480 / 3000 = 640 by 480.
                towidth = image.Width * (int)size.Height / image.Height;
            }
            else if (image.Width * size.Height / image.Height > size.Width)
            {
                toheight = image.Height * (int)size.Width / image.Width;
            }
            if (toheight == 0 || towidth == 0)
            {
                return image;
            }
            Bitmap bi = new Bitmap(towidth, toheight);
            Graphics g = Graphics.FromImage(bi);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.DrawImage(image, 0, 0, towidth, toheight);
            g.Dispose();
            image.Dispose();

            try
            {
                // Items are read from org_image because the clone has already been disposed. Any
                // item that SetPropertyItem rejects is skipped, and the rest are still copied. A
                // failure to read the list leaves the result without metadata.
                foreach (System.Drawing.Imaging.PropertyItem p in org_image.PropertyItems)
                {
                    try
                    {
                        bi.SetPropertyItem(p);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
            catch (Exception e)
            {
            }
            return bi;
        }
    }
}
