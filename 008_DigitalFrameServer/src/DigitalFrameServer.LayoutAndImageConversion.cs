/*
 * Builds the on-screen overlay and status messages for the shared ImageModule.Instance2, and
 * converts frame images between byte arrays and System.Drawing images. ProccessImageLayout first
 * hides every overlay element. It then turns elements back on and sizes them for the current
 * ShowMode, calls each element's Begin method followed by BeginLayout, and always ends with Next.
 * image2array scales an image down to fit 800x480 with ScaleImagedown2, copies its metadata
 * across, and encodes it with m_imagecodec and m_imagequality; when saving fails, it retries after
 * stripping metadata items. SetShowMode adds a status to the ShowMode bits and chooses the overlay
 * message for it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using DigitalFrame;
using DigitalFrame.ImageModule;
using System.Windows.Threading;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DigitalFrameServer
{
    public partial class DigitalFrameServer : System.Windows.Forms.Form
    {
        #region Private Method
        /// <summary>
        /// 綠幕處理
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="size"></param>
        private void ProccessImageLayout(int angle, System.Windows.Size size) {
            // The angle is stored as a string, and every later branch compares it with "90" or
            // "0". Any other angle, such as "270", gets the sizes written for the non-90 case.
            // OutputSize is fixed at 800x480 here whatever size is passed in.
            ImageModule.Instance2.LayoutAngle = angle.ToString();
            ImageModule.Instance2.OutputSize = new System.Windows.Size(800, 480);
            // Every overlay element starts hidden and the message is cleared, so each branch below
            // only needs to turn on the elements its layout shows. The single-browse and RSS
            // layouts match no branch and keep everything hidden.
            ImageModule.Instance2.AlbumNameVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.ChannelNameVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.Message = "";
            ImageModule.Instance2.FogVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.ResourceVisibility = System.Windows.Visibility.Hidden;
            //正常顯示
            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(ShowMode))
            {
                // The normal layout shows only the EXIF time box, at 210x20.
                ImageModule.Instance2.DisplayMode = LayoutStyle.Normal;    //正常顯示模式
                ImageModule.Instance2.TitleVisibility = System.Windows.Visibility.Hidden;
                ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Hidden;
                ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                ImageModule.Instance2.BeginEXIFTime();
                ImageModule.Instance2.BeginLayout();
            }
            else if (!(ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(ShowMode) || ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(ShowMode) ||
                ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(ShowMode) || ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(ShowMode)))
            {
                //模式一
                if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode))
                {
                    // This point is reached only when ShowMode is neither the normal layout nor
                    // any of the single-browse or RSS layouts. Mode2 shows the channel name, album
                    // name, photo indicator and EXIF time. The two name boxes are narrower when
                    // rotated 90 degrees, for example 312 wide instead of 634 for the channel
                    // name.
                    ImageModule.Instance2.DisplayMode = LayoutStyle.Mode2;
                    if (ImageModule.Instance2.LayoutAngle == "90")
                    {
                        ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(312, 27);
                    }
                    else
                    {
                        ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(634, 24);
                    }
                    ImageModule.Instance2.ChannelNameVisibility = System.Windows.Visibility.Visible;
                    // For every element, this method sets visibility and size before calling that
                    // element's Begin method.
                    ImageModule.Instance2.BeginChannelName();
                    ImageModule.Instance2.AlbumNameVisibility = System.Windows.Visibility.Visible;
                    if (ImageModule.Instance2.LayoutAngle == "90")
                    {
                        ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(230, 24);
                    }
                    else
                    {
                        ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(550, 25);
                    }
                    ImageModule.Instance2.BeginAlbumName();
                    ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                    ImageModule.Instance2.BeginPhotoIndicator();
                    ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                    ImageModule.Instance2.BeginEXIFTime();
                    ImageModule.Instance2.BeginLayout();
                }
                //模式二
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode))
                {
                    // Mode3 shows the description in place of the channel and album names. The
                    // description is 424x62 at 90 degrees and 744x62 otherwise, plus the photo
                    // indicator and EXIF time.
                    ImageModule.Instance2.DisplayMode = LayoutStyle.Mode3;
                    ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Visible;
                    if (ImageModule.Instance2.LayoutAngle == "90")
                    {
                        ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(424, 62);
                    }
                    else
                    {
                        ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(744, 62);
                    }
                    ImageModule.Instance2.BeginDescription();
                    ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                    ImageModule.Instance2.BeginPhotoIndicator();
                    ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                    ImageModule.Instance2.BeginEXIFTime();
                    ImageModule.Instance2.BeginLayout();
                }
                //模式三
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
                {
                    // Mode4 shows four stacked text boxes. At angle "0" each box gets a regular
                    // 20-unit Arial font before its Begin call. At any other angle the Begin call
                    // sees whatever font the property already holds, such as the bold font
                    // assigned after Begin on an earlier pass.
                    ImageModule.Instance2.DisplayMode = LayoutStyle.Mode4;
                    ImageModule.Instance2.ChannelNameVisibility = System.Windows.Visibility.Visible;
                    if (ImageModule.Instance2.LayoutAngle == "0")
                    {
                        ImageModule.Instance2.ChannelNameFont = new Font("Arial", 20, FontStyle.Regular, GraphicsUnit.World);
                    }
                    if (ImageModule.Instance2.LayoutAngle == "90")
                    {
                        ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(424, 25);
                    }
                    else
                    {
                        // At angles other than 90, the four boxes form a 220-wide column with
                        // heights 25, 57, 23 and 272. At 90 degrees they are 424 wide.
                        ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(220, 25);
                    }
                    ImageModule.Instance2.BeginChannelName();
                    // This bold font is assigned after BeginChannelName, so it stays on the
                    // property after this pass. At angle "0" the next pass replaces it with the
                    // regular font before calling Begin.
                    ImageModule.Instance2.ChannelNameFont = new Font("Arial", 20, FontStyle.Bold, GraphicsUnit.World);

                    ImageModule.Instance2.AlbumNameVisibility = System.Windows.Visibility.Visible;
                    if (ImageModule.Instance2.LayoutAngle == "0")
                    {
                        ImageModule.Instance2.AlbumNameFont = new Font("Arial", 20, FontStyle.Regular, GraphicsUnit.World);
                    }
                    if (ImageModule.Instance2.LayoutAngle == "90")
                    {
                        ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(424, 24);
                    }
                    else
                    {
                        ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(220, 57);
                    }

                    ImageModule.Instance2.BeginAlbumName();
                    ImageModule.Instance2.AlbumNameFont = new Font("Arial", 20, FontStyle.Bold, GraphicsUnit.World);

                    ImageModule.Instance2.ResourceVisibility = System.Windows.Visibility.Visible;
                    if (ImageModule.Instance2.LayoutAngle == "0")
                    {
                        ImageModule.Instance2.ResourceFont = new Font("Arial", 20, FontStyle.Regular, GraphicsUnit.World);
                    }
                    if (ImageModule.Instance2.LayoutAngle == "90")
                    {
                        ImageModule.Instance2.ResourceSize = new System.Drawing.Size(424, 23);
                    }
                    else
                    {
                        ImageModule.Instance2.ResourceSize = new System.Drawing.Size(220, 23);
                    }
                    ImageModule.Instance2.BeginResource();
                    ImageModule.Instance2.ResourceFont = new Font("Arial", 20, FontStyle.Bold, GraphicsUnit.World);

                    ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Visible;
                    if (ImageModule.Instance2.LayoutAngle == "0")
                    {
                        ImageModule.Instance2.DescriptionFont = new Font("Arial", 20, FontStyle.Regular, GraphicsUnit.World);
                    }
                    if (ImageModule.Instance2.LayoutAngle == "90")
                    {
                        ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(424, 116);
                    }
                    else
                    {
                        ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(220, 272);
                    }
                    ImageModule.Instance2.BeginDescription();
                    ImageModule.Instance2.DescriptionFont = new Font("Arial", 20, FontStyle.Bold, GraphicsUnit.World);

                    ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                    ImageModule.Instance2.BeginPhotoIndicator();
                    ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                    ImageModule.Instance2.BeginEXIFTime();
                    ImageModule.Instance2.BeginLayout();

                }
                else
                {
                    // This is the fallback for a ShowMode that matches no known layout. It uses
                    // the Normal style but, unlike the first branch, does not turn the EXIF time
                    // back on.
                    ImageModule.Instance2.DisplayMode = LayoutStyle.Normal;    //正常顯示模式
                    ImageModule.Instance2.TitleVisibility = System.Windows.Visibility.Hidden;
                    ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Hidden;
                    ImageModule.Instance2.BeginLayout();
                }
            }
            // Next runs on every path, including the single-browse and RSS modes, which skipped
            // all layout setup.
            ImageModule.Instance2.Next();
        }

        /// <summary>
        /// 轉換圖像由byte[]到Image
        /// </summary>
        /// <param name="array">原始的byte[]數組</param>
        /// <returns>Image格式圖象</returns>
        private System.Drawing.Image Convert2Image(byte[] array)
        {
            // An empty array yields a blank 800x480 bitmap instead of a decode attempt. This is
            // also what callers get back when image2array could not encode anything.
            if (array.Length == 0)
            {
                return new Bitmap(800, 480);
            }

            // The stream is left open because a GDI+ image read with FromStream needs its stream
            // for as long as the image lives. Embedded color management and image-data validation
            // are both turned off.
            MemoryStream ms = new MemoryStream(array);
            return System.Drawing.Image.FromStream(ms, false, false);
        }

        /// <summary>
        /// 轉換image到byte[]
        /// </summary>
        /// <param name="org_im">image類型圖像</param>
        /// <returns>byte[]類型圖象</returns>
        private byte[] image2array(System.Drawing.Image org_im)
        {
            //保存圖像
            MemoryStream tempOutput = new MemoryStream();
            // When org_im already fits within 800x480, ScaleImagedown2 returns that same object.
            // In that case scaled_im is org_im, and the Dispose at the end of this method disposes
            // the caller's image.
            System.Drawing.Image scaled_im = ScaleImagedown2(org_im, new System.Windows.Size(800, 480));
            // Each metadata item, such as an EXIF tag, is copied one at a time. An item that GDI+
            // rejects is skipped, so one failure does not stop the rest.
            foreach (PropertyItem item in org_im.PropertyItems)
            {
                try
                {
                    scaled_im.SetPropertyItem(item);
                }
                catch (Exception ex)
                {
                }
            }
            // The first property item is written back onto the image. Any failure here is ignored.
            if (scaled_im.PropertyItems != null && scaled_im.PropertyItems.Length > 0)
            {
                
                try
                {
                    scaled_im.SetPropertyItem(scaled_im.PropertyItems[0]);
                }
                catch(Exception ex)
                {
                }
                
                
            }
            

            // This uses the Save overload that takes a codec and encoder parameters. An exception
            // here, for example from metadata the encoder cannot write, leads to the fallbacks
            // below.
            try
            {
                scaled_im.Save(tempOutput, m_imagecodec, m_imagequality);
            }
            catch (Exception ex)
            {
                 
                try
                {
                    // The stream is truncated so that bytes from the failed attempt do not end up
                    // ahead of the retry's output.
                    tempOutput.SetLength(0);
                    // When there are more than 40 metadata items, only the first 40 are kept.
                    // Items are removed from the end backwards, and the lists are re-read on each
                    // pass, so each index stays valid. For example, 55 items means removing
                    // indexes 54 down to 40.
                    if (scaled_im.PropertyItems != null && scaled_im.PropertyItems.Length > 40)
                    {

                        for (int id = scaled_im.PropertyItems.Length - 1; id >= 40; id--)
                        {
                            try
                            {
                                scaled_im.RemovePropertyItem(scaled_im.PropertyIdList[id]);
                            }
                            catch (Exception innerex)
                            {
                                
                            }
                        }
                        // If this retry throws, control moves to the outer handler, which strips
                        // every item before the last attempt.
                        scaled_im.SetPropertyItem(scaled_im.PropertyItems[0]);
                        scaled_im.Save(tempOutput, m_imagecodec, m_imagequality);
                    }
                    else
                    {
                        // With 40 or fewer items, all metadata is removed and the save is tried
                        // once more. A failure here is swallowed and leaves the stream empty.
                        if (scaled_im.PropertyItems != null)
                        {
                            for (int id = scaled_im.PropertyItems.Length - 1; id >= 0; id--)
                            {
                                try
                                {
                                    scaled_im.RemovePropertyItem(scaled_im.PropertyIdList[id]);
                                }
                                catch (Exception innerex)
                                {
                                }
                            }
                        }
                        try{
                            scaled_im.Save(tempOutput, m_imagecodec, m_imagequality);
                        }catch(Exception ex3){
                        }
                        
                    }
                }
                catch (Exception ex2)
                {
                    // As a last resort, the output is cleared, all metadata is removed and the
                    // image is saved bare. If this save fails too, the method returns an empty
                    // array.
                    tempOutput.SetLength(0);
                    if (scaled_im.PropertyItems != null)
                    {
                        for (int id = scaled_im.PropertyItems.Length - 1; id >= 0; id--)
                        {
                            try
                            {
                                scaled_im.RemovePropertyItem(scaled_im.PropertyIdList[id]);
                            }
                            catch (Exception innerex)
                            {
                               
                            }
                        }
                    }
                    try
                    {
                        scaled_im.Save(tempOutput, m_imagecodec, m_imagequality);
                    }
                    catch (Exception ex3)
                    {
                    }
                }
            }

            scaled_im.Dispose();
            // The result holds the encoded bytes, or is empty when every save attempt failed.
            return tempOutput.ToArray();
        }

        /// <summary>
        /// 缩小图象
        /// </summary>
        /// <param name="image">需要缩小的图象</param>
        /// <param name="size">目标大小，此方法按比例缩放</param>
        /// <returns>缩小后的图象</returns>
        public System.Drawing.Image ScaleImagedown2(System.Drawing.Image image, System.Windows.Size size)
        {
            // An image whose sides both fit, with equal counting as fitting, is returned as the
            // same instance. Images are never enlarged.
            if (image.Height <= size.Height && image.Width <= size.Width)
            {
                return image;
            }

            int width = (int)size.Width;
            int height = (int)size.Height;
            // The comparisons use doubles, but the new dimension is computed with integer division
            // and so is truncated. Example for 1600x1200 into 800x480: 1200*800/1600 = 600 > 480,
            // so width = 1600*480/1200 = 640, giving 640x480. For 1600x600: 300 is not greater
            // than 480, then 1600*480/600 = 1280 > 800, so height = 600*800/1600 = 300, giving
            // 800x300.
            if (image.Height * size.Width / image.Width > size.Height)
            {
                //以宽度比为标准
                width = image.Width * (int)size.Height / image.Height;
            }
            else if (image.Width * size.Height / image.Height > size.Width)
            {
                //以高度比为标准
                height = image.Height * (int)size.Width / image.Width;
            }

            // The new bitmap gets no metadata from the source. image2array copies the property
            // items across separately.
            Bitmap bitmap = new Bitmap(width, height);

            Graphics g = Graphics.FromImage(bitmap);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.DrawImage(image, 0, 0, width, height);
            g.Dispose();
            return bitmap;
        }

        private static void Str2AngleResolution(string AR, ref int angle, ref System.Windows.Size size)
        {
            // The pattern expects "angle x width x height", joined by a lowercase x, and it is not
            // anchored, so the first match anywhere is used. For example, "90x800x480" gives angle
            // 90 and size 800x480. With no match the groups are empty, TryParse sets angle to 0,
            // and size falls back to 800x480.
            Regex re = new Regex(@"(\d+)x(\d+)x(\d+)");
            Match match = re.Match(AR);
            int width = 0, height = 0;
            if (int.TryParse(match.Groups[1].Value, out angle) &&
                int.TryParse(match.Groups[2].Value, out width) &&
                int.TryParse(match.Groups[3].Value, out height)
                )
            {
                size = new System.Windows.Size(width, height);
            }
            else
            {
                size = new System.Windows.Size(800, 480);
            }
        }

        private void Str2Resolution(string AR, ref System.Windows.Size size)
        {
            // Because the pattern is not anchored, the input "90x800x480" would give 90x800 here.
            // Text with no digits-x-digits match falls back to 800x480.
            Regex re = new Regex(@"(\d+)x(\d+)");
            Match match = re.Match(AR);
            int width = 0, height = 0;
            if (int.TryParse(match.Groups[1].Value, out width) &&
                int.TryParse(match.Groups[2].Value, out height)
                )
            {
                size = new System.Windows.Size(width, height);
            }
            else
            {
                size = new System.Windows.Size(800, 480);
            }
        }

        #endregion

        /// <summary>
        /// Statuses are combined as bits, and this method only adds bits to ShowMode and never
        /// clears them.
        /// </summary>
        private void SetShowMode(int status, string data)
        {
            //讓關於視窗，不受洗畫面影響
            if (status == (int)DataConstant.ShowInfoStatusData.ABOUT || status == (int)DataConstant.ShowInfoStatusData.ABOUT_HIDE)
            {
                // The about dialog statuses return before ShowMode or the overlay are touched.
                return;
            }

            ShowMode |= status;

            // By default the fog is shown and the EXIF time is hidden. Only the NORMAL case hides
            // the fog again.
            DigitalFrame.ImageModule.ImageModule.Instance2.OutputSize = new System.Windows.Size(800, 480);
            DigitalFrame.ImageModule.ImageModule.Instance2.FogVisibility = System.Windows.Visibility.Visible;
            DigitalFrame.ImageModule.ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Hidden;
            //設定存在訊息框內的文字
            switch (status)
            {
                case (int)DataConstant.ShowInfoStatusData.TIMEOUT:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_CONNECTION_TIMEOUT;
                    break;
                case (int)DataConstant.ShowInfoStatusData.GOTO:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_GOTO;
                    // Only GOTO, REFRESH and SAVE start ShowInfoTimer.
                    this.ShowInfoTimer.Start();
                    break;
                case (int)DataConstant.ShowInfoStatusData.HIDE:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = "請按Play繼續, 畫面隱藏中...";
                    // HIDE uses a literal message rather than a resource string. It tints the fog
                    // a translucent dark red, alpha 100 of 255, and this brush is not reset by any
                    // other case here.
                    DigitalFrame.ImageModule.ImageModule.Instance2.FogBg = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(100, 100, 0, 0));
                    break;
                case (int)DataConstant.ShowInfoStatusData.NO_CHOOSED_CHANNEL:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_NO_CHOOSED_CHANNEL;
                    break;
                case (int)DataConstant.ShowInfoStatusData.NO_CONNECTION:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_NO_CONNECTION;
                    break;
                case (int)DataConstant.ShowInfoStatusData.NO_SETTING:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_NO_SETTING_CHANNEL;
                    break;
                case (int)DataConstant.ShowInfoStatusData.NO_SUCH_CHANNEL:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_NO_SUCH_CHANNEL;
                    break;
                case (int)DataConstant.ShowInfoStatusData.NORMAL:
                    DigitalFrame.ImageModule.ImageModule.Instance2.FogVisibility = System.Windows.Visibility.Hidden;
                    // NORMAL sets a single space, not an empty string.
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = " ";
                    break;
                case (int)DataConstant.ShowInfoStatusData.PHOTO_NAME:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = data;
                    break;
                case (int)DataConstant.ShowInfoStatusData.REFRESH:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_REFREASH;
                    this.ShowInfoTimer.Start();
                    break;
                case (int)DataConstant.ShowInfoStatusData.SAVE:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_SAVE;
                    this.ShowInfoTimer.Start();
                    break;
                case (int)DataConstant.ShowInfoStatusData.SHOW_NO_ALBUM:
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_NO_ALBUM;
                    break;
                case (int)DataConstant.ShowInfoStatusData.SHOW_NO_PHOTO:
                    // SHOW_NO_PHOTO prefers the caller's text and uses the resource string only
                    // when data is null or empty.
                    if (data != null && data != "")
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance2.Message = data;
                    }
                    else
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance2.Message = Properties.Resources.SHOW_NO_PHOTO;
                    }
                    break;
            }
            // BeginMessage runs for every status except the about ones. A status that matches no
            // case keeps whatever Message was already set, and the fog stays shown.
            DigitalFrame.ImageModule.ImageModule.Instance2.BeginMessage();
        }
    }
}
