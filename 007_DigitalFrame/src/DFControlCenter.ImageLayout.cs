/*
 * Turns the current show mode, channel and photo into settings on the shared ImageModule
 * singleton, then starts its layout. ProccessImageLayout may first call CheckLayoutMode, when the
 * show mode is mode 2, 3 or 4 but the channel's ImageLayout fails the mode 2 test. It then picks
 * one branch by testing ShowMode, sets the text, size and visibility properties that branch needs,
 * and calls the matching Begin methods. Every path ends with BeginLayout, Next and UpdateLayout.
 * CheckLayoutMode gets a mode number from the downloaded channels.xml or from the channel,
 * rewrites ShowMode bits and channel.ImageLayout, and asks for a new photo list through
 * SendMsgExToDFTM. Both methods work on shared form state: channel, ShowMode, general,
 * photoinfocollection and the photo index now_pic_count.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;

using DigitalFrame.PluginInterface;
using DigitalFrame.SettingManager;
using DigitalFrame.StructureDefine;
using DigitalFrame.MessageDefine;
using DigitalFrame.ImageModule;
using DigitalFrame.XMLModule;

namespace DigitalFrame
{
    public partial class DFControlCenter : Form
    {
        /// <summary>
        /// Sets up the ImageModule for the photo at now_pic_count under the current ShowMode. The
        /// mode 2, 3, 4 and RSS single browse branches and the album-id sync read
        /// photoinfocollection[now_pic_count] with no bounds check, so the index must be valid when
        /// they run.
        /// </summary>
        private void ProccessImageLayout()
        {
            // IS_SHOW_MODE2_LAYOUT is applied here to the channel's ImageLayout value, not to
            // ShowMode. CheckLayoutMode only runs when that test fails on the channel and ShowMode
            // passes one of the mode 2, 3 or 4 tests.
            if (this.channel != null && !ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.channel.ImageLayout))
            {
                if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode)
                    || ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode)
                    || ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
                {
                    // CheckLayoutMode returns at once unless channel.ImageLayout is exactly 1, so
                    // this assignment is what lets the call below do its work.
                    this.channel.ImageLayout = 0x00000001;
                    // CheckLayoutMode can rewrite ShowMode and channel.ImageLayout. The branch
                    // chosen below reads ShowMode after this call, so it may differ from the mode
                    // that triggered it.
                    CheckLayoutMode();
                }
            }

            // The later size choices compare LayoutAngle with "90". Defaulting null to "0" makes
            // every such check take the non-90 sizes.
            if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == null)
            {
                DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle = "0";
            }

            // this.channel is checked for null here, as the block above and the final else branch
            // also allow for a null channel.
            if (this.channel != null && this.photoinfocollection[now_pic_count].AlbumId != this.channel.CurrentAlbumId)
            {
                this.channel.CurrentAlbumId = this.photoinfocollection[now_pic_count].AlbumId;
            }

            // Effect value 12 is not cast to a TransitionEffect; it is replaced with FADEIN.
            // Any other value is cast directly, so general.Effect has to match the
            // TransitionEffect numbering.
            if (this.general.Effect != 12)
            {
                DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect = (TransitionEffect)this.general.Effect;
            }
            else
            {
                DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect = TransitionEffect.FADEIN;
            }
            // The duration is set to 1.0 for every layout, and no branch below changes it.
            DigitalFrame.ImageModule.ImageModule.Instance.TransitionDuration = 1.0d;

            // These five overlays are hidden before the branch, and each branch turns back on only
            // the ones it uses. TitleVisibility and ResourceVisibility are not reset here, so a
            // branch that does not set them leaves their previous values.
            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameVisibility = Visibility.Hidden;
            DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameVisibility = Visibility.Hidden;
            DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = Visibility.Hidden;
            DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeVisibility = Visibility.Hidden;
            DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorVisibility = Visibility.Hidden;

            // Normal layout shows only the EXIF time overlay, and the title is hidden explicitly.
            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(ShowMode))
            {
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.Normal;
                DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility = Visibility.Hidden;
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = Visibility.Hidden;
                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeSize = new System.Drawing.Size(210, 20);
                // Both conditions must hold to format a time. With now_pic_count 0 and end_index
                // 0, the text is blank.
                if (now_pic_count >= 0 && this.end_index > 0)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = ChangeDateTimeFormat(this.photoinfocollection[now_pic_count].ExifDateTime, general.DateFormat, general.TimeFormat);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                // ShowDateTime false blanks the text after formatting, so the overlay is still
                // started but shows nothing.
                if (!general.ShowDateTime)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginEXIFTime();
                // BeginLayout is called here and again after the branch chain, so the normal
                // layout calls it twice.
                DigitalFrame.ImageModule.ImageModule.Instance.BeginLayout();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(ShowMode))
            {
                // Subtitle layout sets OutputSize from general.Size first, because TitleSize is
                // computed from it on the next lines.
                DigitalFrame.ImageModule.ImageModule.Instance.OutputSize = general.Size;
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.Subtitle;
                // The title area covers the whole output. Width and height are cast to int, so
                // fractional sizes are truncated.
                DigitalFrame.ImageModule.ImageModule.Instance.TitleSize = new System.Drawing.Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Width, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Height);
                DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle();
                DigitalFrame.ImageModule.ImageModule.Instance.BeginDescription();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(ShowMode))
            {
                // Browse mode always uses FADEIN, overriding the effect chosen from
                // general.Effect above.
                DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect = TransitionEffect.FADEIN;
                DigitalFrame.ImageModule.ImageModule.Instance.OutputSize = general.Size;
                DigitalFrame.ImageModule.ImageModule.Instance.TitleSize = new System.Drawing.Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Width, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Height);
                DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.Browser;
                DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle();
                DigitalFrame.ImageModule.ImageModule.Instance.BeginLayout();
                // Browse layout also fills slots 2 and 3 with the next two photos, counted from
                // pic_count rather than now_pic_count. Each slot is filled only when that photo
                // exists: with Count 5 and pic_count 3, slot 2 gets index 4 and slot 3 is skipped.
                if (pic_count + 1 < this.photoinfocollection.Count)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect2 = TransitionEffect.FADEIN;
                    DigitalFrame.ImageModule.ImageModule.Instance.OutputSize2 = general.Size;
                    // A null or zero-length Bmp gives a null SourceStream2 instead of calling
                    // Convert2Image. The title is still set for that slot.
                    if (photoinfocollection[pic_count + 1].Bmp != null && photoinfocollection[pic_count + 1].Bmp.Length > 0)
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.SourceStream2 = Convert2Image(photoinfocollection[pic_count + 1].Bmp);
                    }
                    else
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.SourceStream2 = null;
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleText2 = photoinfocollection[pic_count + 1].Title;
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleSize2 = new System.Drawing.Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize2.Width, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize2.Height);
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility2 = Visibility.Visible;
                    DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle2();
                    // Next2 runs only after the source, title and size of slot 2 are assigned and
                    // its title has begun.
                    DigitalFrame.ImageModule.ImageModule.Instance.Next2();
                }
                // Slot 3 repeats the slot 2 steps for the photo two places ahead, with the same
                // null or empty Bmp rule.
                if (pic_count + 2 < this.photoinfocollection.Count)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect3 = TransitionEffect.FADEIN;
                    DigitalFrame.ImageModule.ImageModule.Instance.OutputSize3 = general.Size;
                    if (photoinfocollection[pic_count + 2].Bmp != null && photoinfocollection[pic_count + 2].Bmp.Length > 0)
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.SourceStream3 = Convert2Image(photoinfocollection[pic_count + 2].Bmp);
                    }
                    else
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.SourceStream3 = null;
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleText3 = photoinfocollection[pic_count + 2].Title;
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleSize3 = new System.Drawing.Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize3.Width, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize3.Height);
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility3 = Visibility.Visible;
                    DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle3();
                    DigitalFrame.ImageModule.ImageModule.Instance.Next3();
                }
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(ShowMode)
                || ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(ShowMode)
                || ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(ShowMode)
                || ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(ShowMode))
            {
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(ShowMode))
            {
                // RSS single browse sets OutputSize first, because the title width is derived from
                // it.
                DigitalFrame.ImageModule.ImageModule.Instance.OutputSize = general.Size;
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.RSSSingleBrowser;
                DigitalFrame.ImageModule.ImageModule.Instance.TitleLinesShownOnce = 2;
                DigitalFrame.ImageModule.ImageModule.Instance.TitleEffect = TextTransitionEffect.FADEIN;
                if (photoinfocollection[now_pic_count].Bmp != null && photoinfocollection[now_pic_count].Bmp.Length > 0)
                {
                    // The cast applies to Width before the multiply, so the arithmetic is on
                    // integers. A width of 1024 gives 768, and 1023 gives 3069 / 4 = 767. Photos
                    // without image data get the full width.
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleSize = new System.Drawing.Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Width * 3 / 4, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Height);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleSize = new System.Drawing.Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Width, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Height);
                }
                DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility = Visibility.Visible;
                // Unlike title sizing, the description area is a fixed 800 by 480 regardless of
                // general.Size, with up to 6 lines at once and yellow text.
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionFgColor = Color.Yellow;
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionLinesShownOnce = 6;
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionSize = new System.Drawing.Size(800, 480);
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionEffect = TextTransitionEffect.FADEIN;
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = Visibility.Visible;

                DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle();
                DigitalFrame.ImageModule.ImageModule.Instance.BeginDescription();
                DigitalFrame.ImageModule.ImageModule.Instance.BeginLayout();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode))
            {
                // Mode 2 shows channel name, album name, photo indicator and EXIF time. Each
                // overlay's size depends on whether LayoutAngle is "90".
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.Mode2;
                DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameVisibility = Visibility.Visible;
                if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameSize = new System.Drawing.Size(312, 27);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameSize = new System.Drawing.Size(634, 24);
                }
                // The plugin's name in general.Language is used when the channel's PluginGUID is a
                // key in Plugins. If there is no such plugin, or the name it returns is empty,
                // channel.Resource.ToString() is used instead.
                string sResource = "";
                if (channel.PluginGUID != null && Plugins.ContainsKey(channel.PluginGUID))
                {
                    sResource = ((DFPlugin)Plugins[channel.PluginGUID]).GetPluginName(general.Language);
                }
                if (sResource == "")
                {
                    sResource = channel.Resource.ToString();
                }

                // The separator has two spaces before the dash, so a channel named A with resource
                // B shows "A  - B".
                DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameText = channel.Name + "  - " + sResource;
                DigitalFrame.ImageModule.ImageModule.Instance.BeginChannelName();

                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameVisibility = Visibility.Visible;
                if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameSize = new System.Drawing.Size(230, 24);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameSize = new System.Drawing.Size(550, 25);
                }

                // Only the first album whose Id matches the current photo's AlbumId is used. If
                // none matches, AlbumNameText keeps whatever value it had from earlier calls.
                foreach (AlbumInfo albuminfo in albuminfocollection)
                {
                    if (albuminfo.Id == photoinfocollection[now_pic_count].AlbumId)
                    {
                        // For the untitled-album id, the album title is replaced by the photo's
                        // own title, or by a single space when that title is null or empty.
                        if (albuminfo.Id != "DORMETRO-Untitled-Album")
                        {
                            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = albuminfo.Title;
                        }
                        else
                        {
                            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = " ";
                            if (photoinfocollection[now_pic_count].Title != null && photoinfocollection[now_pic_count].Title != String.Empty)
                            {
                                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = photoinfocollection[now_pic_count].Title;
                            }
                        }
                        break;
                    }
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginAlbumName();

                DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                // When now_pic_count is out of range, PhotoIndicatorText is left as it was, but
                // BeginPhotoIndicator is still called.
                if (now_pic_count >= 0 && this.photoinfocollection.Length > now_pic_count)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorText = this.photoinfocollection[now_pic_count].PhotoIndicator;
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginPhotoIndicator();

                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeSize = new System.Drawing.Size(210, 20);
                // Same EXIF time rules as the normal layout: a valid index and end_index above 0
                // are needed to format a time, and ShowDateTime false blanks it afterwards.
                if (now_pic_count >= 0 && this.end_index > 0)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = ChangeDateTimeFormat(this.photoinfocollection[now_pic_count].ExifDateTime, general.DateFormat, general.TimeFormat);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                if (!general.ShowDateTime)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginEXIFTime();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode))
            {
                // Mode 3 sets the album name text by the same lookup as mode 2, then shows a
                // description, the photo indicator and the EXIF time.
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.Mode3;
                foreach (AlbumInfo albuminfo in albuminfocollection)
                {
                    if (albuminfo.Id == photoinfocollection[now_pic_count].AlbumId)
                    {
                        if (albuminfo.Id != "DORMETRO-Untitled-Album")
                        {
                            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = albuminfo.Title;
                        }
                        else
                        {
                            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = " ";
                            if (photoinfocollection[now_pic_count].Title != null && photoinfocollection[now_pic_count].Title != String.Empty)
                            {
                                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = photoinfocollection[now_pic_count].Title;
                            }
                        }
                        break;
                    }
                }

                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = Visibility.Visible;
                if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionSize = new System.Drawing.Size(424, 62);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionSize = new System.Drawing.Size(744, 62);
                }
                // The module holds 2 when BeginDescription is called and 1 right after, so
                // anything that reads DescriptionLinesShownOnce later sees 1.
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionLinesShownOnce = 2;
                if (now_pic_count >= 0 && this.end_index > 0)
                {
                    // The description text needs both a non-negative index and end_index above 0;
                    // otherwise it is cleared.
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionText = this.photoinfocollection[now_pic_count].Description;
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionText = "";
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginDescription();
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionLinesShownOnce = 1;

                DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                if (now_pic_count >= 0 && this.photoinfocollection.Length > now_pic_count)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorText = this.photoinfocollection[now_pic_count].PhotoIndicator;
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginPhotoIndicator();

                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeSize = new System.Drawing.Size(210, 20);
                // Same EXIF time rules as the other branches, with ShowDateTime false clearing the
                // text.
                if (now_pic_count >= 0 && this.end_index > 0)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = ChangeDateTimeFormat(this.photoinfocollection[now_pic_count].ExifDateTime, general.DateFormat, general.TimeFormat);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                if (!general.ShowDateTime)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginEXIFTime();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
            {
                // Mode 4 fills the album name before setting DisplayMode, using the same
                // first-match and untitled-album rules as modes 2 and 3.
                foreach (AlbumInfo albuminfo in albuminfocollection)
                {
                    if (albuminfo.Id == photoinfocollection[now_pic_count].AlbumId)
                    {
                        if (albuminfo.Id != "DORMETRO-Untitled-Album")
                        {
                            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = albuminfo.Title;
                        }
                        else
                        {
                            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = " ";
                            if (photoinfocollection[now_pic_count].Title != null && photoinfocollection[now_pic_count].Title != String.Empty)
                            {
                                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = photoinfocollection[now_pic_count].Title;
                            }
                        }
                        break;
                    }
                }

                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.Mode4;
                DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameVisibility = Visibility.Visible;
                if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameSize = new System.Drawing.Size(424, 25);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameSize = new System.Drawing.Size(220, 25);
                }
                // Here the channel name stands alone, and the resource appears in its own overlay
                // below, unlike mode 2's combined "name  - resource" text.
                DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameText = channel.Name;
                DigitalFrame.ImageModule.ImageModule.Instance.BeginChannelName();

                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameVisibility = Visibility.Visible;
                if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameSize = new System.Drawing.Size(424, 24);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameSize = new System.Drawing.Size(220, 65);
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginAlbumName();

                DigitalFrame.ImageModule.ImageModule.Instance.ResourceVisibility = Visibility.Visible;
                if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.ResourceSize = new System.Drawing.Size(424, 23);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.ResourceSize = new System.Drawing.Size(220, 23);
                }
                // Same plugin-name lookup and Resource fallback as mode 2.
                string sResource = "";
                if (channel.PluginGUID != null && Plugins.ContainsKey(channel.PluginGUID))
                {
                    sResource = ((DFPlugin)Plugins[channel.PluginGUID]).GetPluginName(general.Language);
                }
                if (sResource == "")
                {
                    sResource = channel.Resource.ToString();
                }

                // A resource B is shown as "- B".
                DigitalFrame.ImageModule.ImageModule.Instance.ResourceText = "- " + sResource;
                DigitalFrame.ImageModule.ImageModule.Instance.BeginResource();

                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = Visibility.Visible;
                if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionSize = new System.Drawing.Size(424, 116);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionSize = new System.Drawing.Size(220, 272);
                }
                if (now_pic_count >= 0 && this.end_index > 0)
                {
                    // When the photo has non-empty ExifData, that text goes in the description
                    // area and IsExifinfo is true. Otherwise the plain Description is used and
                    // IsExifinfo is false.
                    if (photoinfocollection[now_pic_count].ExifData != null && photoinfocollection[now_pic_count].ExifData != "")
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.IsExifinfo = true;
                        DigitalFrame.ImageModule.ImageModule.Instance.DescriptionText = this.photoinfocollection[now_pic_count].ExifData;
                    }
                    else
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.IsExifinfo = false;
                        DigitalFrame.ImageModule.ImageModule.Instance.DescriptionText = this.photoinfocollection[now_pic_count].Description;
                    }
                }
                else
                {
                    // On this path IsExifinfo is not assigned, so it keeps its value from the
                    // previous photo.
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionText = "";
                }
                // In mode 4 the line count is set before BeginDescription, unlike mode 3 which
                // sets 2 and then resets to 1.
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionLinesShownOnce = 1;
                DigitalFrame.ImageModule.ImageModule.Instance.BeginDescription();

                DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                if (now_pic_count >= 0 && this.photoinfocollection.Length > now_pic_count)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.PhotoIndicatorText = this.photoinfocollection[now_pic_count].PhotoIndicator;
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginPhotoIndicator();


                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeVisibility = Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeSize = new System.Drawing.Size(210, 20);
                // Same EXIF time rules as the other branches.
                if (now_pic_count >= 0 && this.end_index > 0)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = ChangeDateTimeFormat(this.photoinfocollection[now_pic_count].ExifDateTime, general.DateFormat, general.TimeFormat);
                }
                else
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                if (!general.ShowDateTime)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeText = "";
                }
                DigitalFrame.ImageModule.ImageModule.Instance.BeginEXIFTime();
            }
            else
            {
                // A ShowMode that matches no test gets a plain normal layout only when there is no
                // channel or its ImageLayout is exactly 1. Any other ImageLayout leaves
                // DisplayMode as it was. After CheckLayoutMode has run, ImageLayout is never 1, so
                // this inner block is skipped.
                if (this.channel == null || this.channel.ImageLayout == 0x00000001)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = LayoutStyle.Normal;
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility = Visibility.Hidden;
                    DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = Visibility.Hidden;
                    DigitalFrame.ImageModule.ImageModule.Instance.BeginLayout();
                }
            }

            // Every path reaches these calls. That includes the empty branch for single browse and
            // the three RSS modes, which gets only the overlay reset above and keeps its earlier
            // DisplayMode.
            DigitalFrame.ImageModule.ImageModule.Instance.BeginLayout();
            DigitalFrame.ImageModule.ImageModule.Instance.Next();

            // UpdateLayout comes last, after Next has moved to the next image.
            DigitalFrame.ImageModule.ImageModule.Instance.UpdateLayout();
        }

        /// <summary>
        /// 检查layout mode状态的一致性
        /// </summary>
        private void CheckLayoutMode()
        {
            // The XML helper is created before the guards, so it is built even when the method
            // returns early.
            DFXMLModule tempXML = new DFXMLModule();
            // Without a plugin in use nothing is changed, and ShowMode and ImageLayout keep the
            // values the caller set.
            if (PluginInuse == null)
            {
                return;
            }

            // Only a channel whose ImageLayout is exactly 1 is handled. ProccessImageLayout sets
            // it to 1 just before calling here.
            if (channel == null || channel.ImageLayout != 1)
            {
                return;
            }

            // mode stays 0 unless a positive number is found. Any value of 0 or less takes the
            // else branch below.
            int mode = 0;
            if (channel.Downloaded)
            {
                // The file name is joined with no separator added, so DownloadPath must already
                // end with one for the file to be found.
                tempXML.ChannelFileName = general.DownloadPath + "channels.xml";
                List<XMLChannelInfo> xmlChannelInfoCollection = new List<XMLChannelInfo>();
                // Any exception while reading the file is ignored. The list then stays empty, no
                // entry matches, and mode stays 0.
                try
                {
                    xmlChannelInfoCollection = tempXML.GetChannelCollection();
                }
                catch (Exception)
                {

                }

                // Entries whose modenumber is null or empty are passed over even when the id
                // matches, so a later entry with the same id can still be used. The loop stops at
                // the first usable match.
                foreach (XMLChannelInfo tempXMLChannel in xmlChannelInfoCollection)
                {
                    if (channel.CHGUID == tempXMLChannel.id && tempXMLChannel.modenumber != null && tempXMLChannel.modenumber != "")
                    {
                        // After trimming, a value of only spaces becomes empty and gives mode 0. A
                        // value of " 3 " parses as 3.
                        tempXMLChannel.modenumber = tempXMLChannel.modenumber.Trim();
                        if (tempXMLChannel.modenumber != null && tempXMLChannel.modenumber != "")
                        {
                            // A value that does not parse, such as "x", leaves mode 0.
                            if (int.TryParse(tempXMLChannel.modenumber, out mode))
                            {
                            }
                            else
                                mode = 0;
                        }
                        else
                        {
                            mode = 0;
                        }
                        break;
                    }
                }
            }
            else
            {
                // A channel that is not downloaded takes its mode number straight from ModeNumber.
                mode = channel.ModeNumber;
            }

            if (mode > 0)
            {
                // Once ImageLayout is 0x00010000 it no longer equals 1, so a later call here
                // returns at the ImageLayout guard.
                channel.ImageLayout = 0x00010000;

                // Only the first test that passes picks a bit to clear. If none passes,
                // nShowModeTemp stays 0, ~0 has every bit set, and ShowMode is unchanged by the
                // mask.
                int nShowModeTemp = 0;
                if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00010000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00020000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00040000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00080000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00100000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00200000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00400000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00800000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x01000000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x02000000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x04000000;
                }
                // If ShowMode passes the mode 3 test, bit 0x02000000 is cleared and 0x00010000 is
                // set. That is the bit this chain pairs with the normal layout.
                ShowMode = ShowMode & (~nShowModeTemp);
                ShowMode = ShowMode | 0x00010000;
                // The same message id is passed in both message slots. This requests the photo
                // list again with the rewritten ShowMode in place.
                SendMsgExToDFTM.Invoke(UIActionMsg.MGS_GET_MODE_ID_API, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
            }
            else
            {
                // The bit chain is the same as in the mode > 0 branch. Only the value put back
                // into ShowMode differs.
                int nShowModeTemp = 0;
                if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00010000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00020000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00040000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00080000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00100000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00200000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00400000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x00800000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x01000000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x02000000;
                }
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
                {
                    nShowModeTemp = 0x04000000;
                }
                ShowMode = ShowMode & (~nShowModeTemp);

                // A non-zero PreShowMode is restored into ShowMode. Only a zero PreShowMode falls
                // back to the 0x00010000 bit.
                if (PreShowMode != 0)
                {
                    ShowMode = ShowMode | PreShowMode;
                }
                else
                {
                    ShowMode = ShowMode | 0x00010000;
                }

                // 0x07010000 is 0x04000000 + 0x02000000 + 0x01000000 + 0x00010000, the bits the
                // chain above pairs with the mode 4, mode 3, mode 2 and normal tests. The value is
                // not 1, so the ImageLayout guard stops later calls.
                channel.ImageLayout = 0x07010000;
                // Sends the same photo-list request as the mode > 0 branch, after ShowMode and
                // ImageLayout are both updated.
                SendMsgExToDFTM.Invoke(UIActionMsg.MGS_GET_MODE_ID_API, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_PHOTO_LIST, null, null);
            }
        }
    }
}
