/*
 * Turns a frame's raw general-settings bytes into named values, drops devices left waiting when a
 * check timer fires, and sets up the text overlays of ImageModule.Instance2 for the current
 * ShowMode. GetGeneralSettingThread reads the bytes through DFTM, caches them per device, forwards
 * the named values through SendMsgExToDFTM and then sends an XML device command back to the same
 * device. OnCheckGetInfoTimerEvent disconnects each id in m_wait_deviceid and clears its entries
 * in the command and channel maps. ProccessImageLayout picks one layout from ShowMode and ends
 * with Next. FillPhotoInfo writes a photo's title and description into the same module.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net.Sockets;
using DigitalFrame;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.ImageModule;
using DigitalFrame.XMLModule;
using System.Windows;
using System.Windows.Interop;
using DigitalFrameTerminal;
using DeviceInfo = DigitalFrameTerminal.DeviceInfo;

namespace DigitalFrameServer
{
    public partial class DigitalFrameServer : System.Windows.Forms.Form
    {
        #region 获取数字相框通用参数
        //获取数字相框通用参数
        private void GetGeneralSettingThread(object info)
        {
            // The id arrives as an object so the method can take a single state argument. Anything
            // that is not a string makes the as-cast yield null, and the method returns before it
            // contacts the device or touches the cache.
            string deviceid = info as string;
            if (deviceid == null) return;
            byte[] settings;
            // When the frame returns no settings, every hash.Add below is skipped. The message
            // below is still sent with an empty hash, and null is stored for this device.
            DFTM.GetGeneralSettings(deviceid,out settings);
            // pxml is used only at the end, to build the XML device command that goes out after
            // the settings message.
            DFXMLModule pxml = new DFXMLModule();
            Hashtable hash = new Hashtable();
            if (settings != null)
            {
                // Byte 0 is an index into a fixed list of play intervals in seconds, as the notes
                // on 600, 3600 and 86400 show. The chain below rewrites indexes 0 to 6 into 5, 10,
                // 30, 60, 600, 3600 and 86400. Any other byte passes through as its own decimal
                // text, so 3 becomes "60" but 9 stays "9".
                string strValue = Convert.ToString(settings[0] );

                if (strValue == "0") strValue = "5";
                else if (strValue == "1") strValue = "10";
                else if (strValue == "2") strValue = "30";
                else if (strValue == "3") strValue = "60";
                else if (strValue == "4") strValue = "600";//10 Min
                else if (strValue == "5") strValue = "3600";//60 Min
                else if (strValue == "6") strValue = "86400";//one day

                hash.Add("PlayInterval", strValue);
            }

            if (settings != null)
            {
                // Bytes 2 to 6 and byte 9 are copied as the decimal text of their raw value, with
                // no mapping, so a byte of 1 becomes "1".
                string strValue = Convert.ToString(settings[2]);

                hash.Add("ChannelsRepeat", strValue);
            }

            if (settings != null)
            {
                string strValue = Convert.ToString(settings[3]);
                hash.Add("ZoomStatus", strValue);
            }

            if (settings != null)
            {
                string strValue = Convert.ToString(settings[4]);
                hash.Add("ShowDateInformation", strValue);
            }

            if (settings != null)
            {
                string strValue = Convert.ToString(settings[5]);
                hash.Add("DateFormat", strValue);
            }


            if (settings != null)
            {
                string strValue = Convert.ToString(settings[6]);
                hash.Add("TimeFormat", strValue);
            }

            if (settings != null)
            {
                // Index 9 is the highest one read, so any non-null settings array must hold at
                // least ten bytes or this line throws.
                string strValue = Convert.ToString(settings[9]);
                hash.Add("ShowMode", strValue);
            }


            // A new device gets an Add and a known one is overwritten, so the map holds just the
            // latest read for each id.
            if (!m_deviceid_bytesSettings.ContainsKey(deviceid))
            {
                m_deviceid_bytesSettings.Add(deviceid, settings);
            }
            else
            {
                m_deviceid_bytesSettings[deviceid]=settings;
            }

            // Delegate Invoke runs synchronously, so the named values are handed over before the
            // XML command below is built. The device id is passed along with them.
            SendMsgExToDFTM.Invoke(32774, hash, 33070, 33069, deviceid,null);

            // These flags mark the XML as a command that is neither a response nor a SET. Each
            // command gets a fresh GUID as its Command_ID.
            pxml.IsCommand = true;
            pxml.IsResponse = false;
            pxml.IsSET = false;
            pxml.Command_ID = Guid.NewGuid().ToString();
            // PropertyName is "Device" only while SetDeviceSetting runs and is cleared right
            // after, so pxml does not keep it. The resulting DeviceString is what ExecXML sends to
            // the same device.
            pxml.PropertyName = "Device";
            pxml.SetDeviceSetting();
            pxml.PropertyName = "";

            DFTM.ExecXML(deviceid, pxml.DeviceString);

        }
        #endregion
        #region 定时器计时结合XML处理

        private void OnXMLTimerEvent(Object o, System.Timers.ElapsedEventArgs e)
        {
        }

        //定时器timcheckgetinfo
        private void OnCheckGetInfoTimerEvent(Object o, System.Timers.ElapsedEventArgs e)
        {
            // Stopping the timer first keeps it from raising another Elapsed event while this pass
            // runs. The handler itself never restarts it.
            CheckGetInfoTimer.Stop();

            // The loops run over snapshot copies of m_wait_deviceid and DFTM.DeviceInfoList, so
            // changes made to those collections during the pass cannot break the enumerations.
            List<string> deviceidList = new List<string>();
            deviceidList.AddRange(m_wait_deviceid.ToArray());
            foreach (string deviceid in deviceidList)
            {
                // Every waiting id is disconnected, even one with no entry in DeviceInfoList. Only
                // matched ids get the map cleanup and the SetData notice below.
                DFTM.DisconnectDevice(deviceid);

                List<DeviceInfo> deviceinfoCopy = new List<DeviceInfo>();
                deviceinfoCopy.AddRange(DFTM.DeviceInfoList.ToArray());
                foreach (DeviceInfo device in deviceinfoCopy)
                {
                    if (device.Guid == deviceid)
                    {
                        // This map holds the device id as a value, so removal needs a scan by
                        // value. The scan keeps the last matching key in Hashtable enumeration
                        // order, so at most one entry per map is removed for each device in a
                        // pass.
                        if (m_cardcmd_deviceid.ContainsValue(deviceid))
                        {
                            object key = null;
                            foreach (System.Collections.DictionaryEntry ht in m_cardcmd_deviceid)
                            {
                                if ((string)ht.Value == deviceid)
                                {
                                    key = ht.Key;
                                }
                            }
                            m_cardcmd_deviceid.Remove(key);
                        }

                        // Same value scan as above, for m_channelcmdid_deviceid.
                        if (m_channelcmdid_deviceid.ContainsValue(deviceid))
                        {
                            object key = null;
                            foreach (System.Collections.DictionaryEntry ht in m_channelcmdid_deviceid)
                            {
                                if ((string)ht.Value == deviceid)
                                {
                                    key = ht.Key;
                                }
                            }
                            m_channelcmdid_deviceid.Remove(key);
                        }

                        // The card channel list is keyed directly by device id, so it is dropped
                        // without a scan.
                        if (m_deviceid_cardchannellist.ContainsKey(deviceid))
                        {
                            m_deviceid_cardchannellist.Remove(deviceid);
                        }


                        // The notice carries the device's type, id and name from the snapshot
                        // entry. It is wrapped as a one-item list because SetData takes a list of
                        // tables.
                        Hashtable hash = new Hashtable();
                        hash.Add("Type", device.DeviceType);
                        hash.Add("GUID", deviceid);
                        hash.Add("Name", device.DeviceName);
                        List<Hashtable> sendData = new List<Hashtable>();
                        sendData.Add(hash);
                        DFTM.SetData(sendData);
                        // The search stops at the first device whose Guid matches, so any later
                        // entries with the same Guid are not handled.
                        break;
                    }
                }
            }
            // The wait list is cleared once at the end rather than item by item, so each id in the
            // snapshot is handled once per timer pass.
            m_wait_deviceid.Clear();
        }

        private void FillPhotoInfo(PhotoInfo photo)
        {
            // The title gets no text effect, one line at a time, and repeats forever. The RSS
            // single-browse branch of ProccessImageLayout also writes TitleLinesShownOnce (2
            // there) and TitleEffect, so whichever call runs later decides them.
            ImageModule.Instance2.TitleText = photo.Title;
            ImageModule.Instance2.TitleEffect = TextTransitionEffect.NONE;
            ImageModule.Instance2.TitleLinesShownOnce = 1;
            ImageModule.Instance2.TitleRepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;

            // Only the RSS single-browse layout resizes the title. It gets three quarters of the
            // output width when the photo has image bytes and the full width otherwise, always at
            // full height. An 800 by 480 output gives 600 by 480 with a picture and 800 by 480
            // without. Integer division truncates, so a width of 801 also gives 600.
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(ShowMode))
            {
                System.Drawing.Size size;
                if (photo.Bmp != null && photo.Bmp.Length > 0)
                {
                    size = new System.Drawing.Size(((int)(ImageModule.Instance2.OutputSize.Width) * 3 / 4), (int)(ImageModule.Instance2.OutputSize.Height));
                }
                else {
                    size = new System.Drawing.Size((int)(ImageModule.Instance2.OutputSize.Width) , (int)(ImageModule.Instance2.OutputSize.Height));
                }
                

                // BeginTitle restarts the title only when the size really changes.
                // ProccessImageLayout sets the same sizes for this layout, so a photo in the same
                // with-image or without-image state as photo1 finds the size unchanged.
                if (ImageModule.Instance2.TitleSize != size)
                {
                    ImageModule.Instance2.TitleSize = size;
                    ImageModule.Instance2.BeginTitle();
                }
            }
            // The description text is set in every layout, up to six lines at once. Whether it is
            // visible is left to ProccessImageLayout.
            ImageModule.Instance2.DescriptionText = photo.Description;
            ImageModule.Instance2.DescriptionLinesShownOnce = 6;
        }
        #endregion

        private void ProccessImageLayout(int angle, System.Windows.Size size, PhotoInfo photo1, PhotoInfo photo2, PhotoInfo photo3)
        {
            ImageModule.Instance2.TransitionEffect = TransitionEffect.NONE;
            // The angle is stored as text. The Mode2, Mode3 and Mode4 branches compare it with
            // "90" to pick their sizes, and any other angle, such as 0 or 270, gets the other
            // sizes.
            ImageModule.Instance2.LayoutAngle = angle.ToString();
            // These five overlays are hidden first, and each layout branch then turns on only the
            // ones it uses. A layout that sets nothing therefore shows none of them.
            ImageModule.Instance2.AlbumNameVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.ChannelNameVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Hidden;
            ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Hidden;
            // ShowMode is tested in this order. The first matching layout wins, and the final else
            // falls back to LayoutStyle.Normal.
            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(ShowMode))
            {
                // Normal layout hides the title and shows only the EXIF time overlay, a 210 by 20
                // white line with no effect. Its properties are all set before BeginEXIFTime, and
                // BeginLayout comes last.
                ImageModule.Instance2.OutputSize = size;
                ImageModule.Instance2.DisplayMode = LayoutStyle.Normal;
                ImageModule.Instance2.TitleVisibility = System.Windows.Visibility.Hidden;
                ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Hidden;
                ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.EXIFTimeColor = System.Drawing.Color.White;
                ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                ImageModule.Instance2.EXIFTimeEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.EXIFTimeLinesShownOnce = 1;
                ImageModule.Instance2.BeginEXIFTime();
                ImageModule.Instance2.BeginLayout();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(ShowMode))
            {
                // Subtitle layout gives the title the full output size, with fractions cut off by
                // the int casts, so 800 by 480 gives an 800 by 480 title. Title and description
                // are both shown and started before BeginLayout.
                ImageModule.Instance2.OutputSize = size;
                ImageModule.Instance2.DisplayMode = LayoutStyle.Subtitle;
                ImageModule.Instance2.TitleSize = new System.Drawing.Size((int)size.Width, (int)size.Height);
                ImageModule.Instance2.TitleVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.BeginTitle();
                ImageModule.Instance2.BeginDescription();
                ImageModule.Instance2.BeginLayout();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(ShowMode))
            {
                // Browse layout drives up to three photo slots. The main slot is advanced by the
                // Next call at the end of this method, and slots 2 and 3 are filled here from
                // photo2 and photo3 when they are not null.
                ImageModule.Instance2.TransitionEffect = TransitionEffect.NONE;
                ImageModule.Instance2.OutputSize = size;
                // OutputSize is assigned first because the title size is read back from it.
                ImageModule.Instance2.TitleSize = new System.Drawing.Size((int)(ImageModule.Instance2.OutputSize.Width), (int)(ImageModule.Instance2.OutputSize.Height));
                ImageModule.Instance2.TitleVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.DisplayMode = LayoutStyle.Browser;
                ImageModule.Instance2.BeginTitle();
                ImageModule.Instance2.BeginLayout();
                // A null photo2 or photo3 leaves that slot as it was. A photo with no image bytes
                // sets the slot's source stream to null but still shows its title.
                if (photo2 != null)
                {
                    ImageModule.Instance2.TransitionEffect2 = TransitionEffect.NONE;
                    ImageModule.Instance2.OutputSize2 = size;
                    if (photo2.Bmp != null && photo2.Bmp.Length > 0)
                    {
                        // Convert2Image turns the raw bytes into the slot's source and runs only
                        // for a non-empty array.
                        ImageModule.Instance2.SourceStream2 = Convert2Image(photo2.Bmp);
                    }
                    else
                    {
                        ImageModule.Instance2.SourceStream2 = null;
                    }
                    ImageModule.Instance2.TitleText2 = photo2.Title;
                    ImageModule.Instance2.TitleSize2 = new System.Drawing.Size((int)(ImageModule.Instance2.OutputSize2.Width), (int)(ImageModule.Instance2.OutputSize2.Height));
                    ImageModule.Instance2.TitleVisibility2 = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.BeginTitle2();
                    // Next2 comes last, after the slot's source, title and sizes are set. Next3
                    // below follows the same order for slot 3.
                    ImageModule.Instance2.Next2();
                }
                if (photo3 != null)
                {
                    ImageModule.Instance2.TransitionEffect3 = TransitionEffect.NONE;
                    ImageModule.Instance2.OutputSize3 = size;
                    if (photo3.Bmp != null && photo3.Bmp.Length > 0)
                    {
                        ImageModule.Instance2.SourceStream3 = Convert2Image(photo3.Bmp);
                    }
                    else
                    {
                        ImageModule.Instance2.SourceStream3 = null;
                    }
                    ImageModule.Instance2.TitleText3 = photo3.Title;
                    ImageModule.Instance2.TitleSize3 = new System.Drawing.Size((int)(ImageModule.Instance2.OutputSize3.Width), (int)(ImageModule.Instance2.OutputSize3.Height));
                    ImageModule.Instance2.TitleVisibility3 = System.Windows.Visibility.Visible;
                    ImageModule.Instance2.BeginTitle3();
                    ImageModule.Instance2.Next3();
                }

            }
            else if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(ShowMode)
                || ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(ShowMode)
                || ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(ShowMode)
                || ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(ShowMode))
            {
                //这几种布局不需要额外设置
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(ShowMode))
            {
                // In RSS single-browse layout the title shows two lines at a time. It takes three
                // quarters of the output width when photo1 has image bytes and the full width
                // otherwise, the same sizes FillPhotoInfo computes. photo1 is read in this branch,
                // so it must not be null here.
                ImageModule.Instance2.OutputSize = size;
                ImageModule.Instance2.DisplayMode = LayoutStyle.RSSSingleBrowser;
                ImageModule.Instance2.TitleLinesShownOnce = 2;
                ImageModule.Instance2.TitleEffect = TextTransitionEffect.NONE;
                if (photo1.Bmp != null && photo1.Bmp.Length > 0)
                {
                    ImageModule.Instance2.TitleSize = new System.Drawing.Size((int)(ImageModule.Instance2.OutputSize.Width) * 3 / 4, (int)(ImageModule.Instance2.OutputSize.Height));
                }
                else
                {
                    ImageModule.Instance2.TitleSize = new System.Drawing.Size((int)(ImageModule.Instance2.OutputSize.Width), (int)(ImageModule.Instance2.OutputSize.Height));
                }
                ImageModule.Instance2.TitleVisibility = System.Windows.Visibility.Visible;
                // The description is a yellow box of up to six lines, fixed at 800 by 480. It does
                // not follow OutputSize or the angle.
                ImageModule.Instance2.DescriptionFgColor = System.Drawing.Color.Yellow;
                ImageModule.Instance2.DescriptionLinesShownOnce = 6;
                ImageModule.Instance2.DescriptionEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(800, 480);
                ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.BeginTitle();
                ImageModule.Instance2.BeginDescription();
                ImageModule.Instance2.BeginLayout();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode))
            {
                // Mode2 shows the channel name, album name, photo indicator and EXIF time. Each is
                // configured and then started with its own Begin call, with BeginLayout last.
                ImageModule.Instance2.OutputSize = size;
                ImageModule.Instance2.DisplayMode = LayoutStyle.Mode2;

                // At angle 90 the channel name box is 312 by 27 and the album name box 230 by 22.
                // At other angles they are 634 by 23 and 550 by 25. The indicator (120 by 20) and
                // EXIF time (210 by 20) do not depend on the angle.
                if (ImageModule.Instance2.LayoutAngle == "90")
                {
                    ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(312, 27);
                }
                else
                {
                    ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(634, 23);
                }
                ImageModule.Instance2.ChannelNameVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.ChannelNameColor = System.Drawing.Color.White;
                ImageModule.Instance2.ChannelNameEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.ChannelNameLinesShownOnce = 1;
                ImageModule.Instance2.BeginChannelName();

                ImageModule.Instance2.AlbumNameVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.AlbumNameColor = System.Drawing.Color.White;

                if (ImageModule.Instance2.LayoutAngle == "90")
                {
                    ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(230, 22);
                }
                else
                {
                    ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(550, 25);
                }
                ImageModule.Instance2.AlbumNameEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.AlbumNameLinesShownOnce = 1;
                ImageModule.Instance2.BeginAlbumName();

                ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.PhotoIndicatorColor = System.Drawing.Color.White;
                ImageModule.Instance2.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                ImageModule.Instance2.PhotoIndicatorEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.PhotoIndicatorLinesShownOnce = 1;
                ImageModule.Instance2.BeginPhotoIndicator();

                ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.EXIFTimeColor = System.Drawing.Color.White;
                ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                ImageModule.Instance2.EXIFTimeEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.EXIFTimeLinesShownOnce = 1;
                ImageModule.Instance2.BeginEXIFTime();
                ImageModule.Instance2.BeginLayout();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode))
            {
                // Mode3 shows a two-line white description box, 424 by 52 at angle 90 and 744 by
                // 52 otherwise, plus the same indicator and EXIF time overlays as Mode2. The
                // channel and album names stay hidden from the reset above.
                ImageModule.Instance2.OutputSize = size;
                ImageModule.Instance2.DisplayMode = LayoutStyle.Mode3;

                ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.DescriptionFgColor = System.Drawing.Color.White;
                if (ImageModule.Instance2.LayoutAngle == "90")
                {
                    ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(424, 52);
                }
                else
                {
                    ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(744, 52);
                }
                ImageModule.Instance2.DescriptionEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.DescriptionLinesShownOnce = 2;
                ImageModule.Instance2.BeginDescription();

                ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.PhotoIndicatorColor = System.Drawing.Color.White;
                ImageModule.Instance2.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                ImageModule.Instance2.PhotoIndicatorEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.PhotoIndicatorLinesShownOnce = 1;
                ImageModule.Instance2.BeginPhotoIndicator();

                ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.EXIFTimeColor = System.Drawing.Color.White;
                ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                ImageModule.Instance2.EXIFTimeEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.EXIFTimeLinesShownOnce = 1;
                ImageModule.Instance2.BeginEXIFTime();
                ImageModule.Instance2.BeginLayout();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
            {
                ImageModule.Instance2.OutputSize = size;
                // This sets the title line count only. Neither this branch nor the reset above
                // touches the title's visibility, so it stays as the previous layout left it.
                ImageModule.Instance2.TitleLinesShownOnce = 1;
                // Mode4 adds a Resource overlay to the Mode2 set, along with a one-line
                // description. At angle 90 all four text boxes are 424 wide, and otherwise they
                // are 220 wide. Their heights differ, for example 119 versus 272 for the
                // description.
                ImageModule.Instance2.DisplayMode = LayoutStyle.Mode4;

                ImageModule.Instance2.ChannelNameVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.ChannelNameColor = System.Drawing.Color.White;
                if (ImageModule.Instance2.LayoutAngle == "90")
                {
                    ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(424, 25);
                }
                else
                {
                    ImageModule.Instance2.ChannelNameSize = new System.Drawing.Size(220, 25);
                }
                ImageModule.Instance2.ChannelNameEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.ChannelNameLinesShownOnce = 1;
                ImageModule.Instance2.BeginChannelName();

                ImageModule.Instance2.AlbumNameVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.AlbumNameColor = System.Drawing.Color.White;
                if (ImageModule.Instance2.LayoutAngle == "90")
                {
                    ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(424, 24);
                }
                else
                {
                    ImageModule.Instance2.AlbumNameSize = new System.Drawing.Size(220, 57);
                }
                ImageModule.Instance2.AlbumNameEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.AlbumNameLinesShownOnce = 1;
                ImageModule.Instance2.BeginAlbumName();

                // ResourceVisibility is not part of the reset at the top of this method, so no
                // branch here hides it again once Mode4 has shown it.
                ImageModule.Instance2.ResourceVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.ResourceColor = System.Drawing.Color.White;
                if (ImageModule.Instance2.LayoutAngle == "90")
                {
                    ImageModule.Instance2.ResourceSize = new System.Drawing.Size(424, 23);
                }
                else
                {
                    ImageModule.Instance2.ResourceSize = new System.Drawing.Size(220, 23);
                }
                ImageModule.Instance2.ResourceEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.ResourceLinesShownOnce = 1;
                ImageModule.Instance2.BeginResource();


                ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.DescriptionFgColor = System.Drawing.Color.White;

                if (ImageModule.Instance2.LayoutAngle == "90")
                {
                    ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(424, 119);
                }
                else
                {
                    ImageModule.Instance2.DescriptionSize = new System.Drawing.Size(220, 272);
                }
                ImageModule.Instance2.DescriptionEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.DescriptionLinesShownOnce = 1;
                // The description text is copied from ImageModule.Instance, the other module
                // instance, rather than from a photo argument. It is set before BeginDescription
                // starts it.
                ImageModule.Instance2.DescriptionText = ImageModule.Instance.DescriptionText;
                ImageModule.Instance2.BeginDescription();

                ImageModule.Instance2.PhotoIndicatorVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.PhotoIndicatorColor = System.Drawing.Color.White;
                ImageModule.Instance2.PhotoIndicatorSize = new System.Drawing.Size(120, 20);
                ImageModule.Instance2.PhotoIndicatorEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.PhotoIndicatorLinesShownOnce = 1;
                ImageModule.Instance2.BeginPhotoIndicator();

                ImageModule.Instance2.EXIFTimeVisibility = System.Windows.Visibility.Visible;
                ImageModule.Instance2.EXIFTimeColor = System.Drawing.Color.White;
                ImageModule.Instance2.EXIFTimeSize = new System.Drawing.Size(210, 20);
                ImageModule.Instance2.EXIFTimeEffect = TextTransitionEffect.NONE;
                ImageModule.Instance2.EXIFTimeLinesShownOnce = 1;
                ImageModule.Instance2.BeginEXIFTime();
                ImageModule.Instance2.BeginLayout();
            }
            else
            {
                // A ShowMode matched by none of the tests above gets a plain normal layout with
                // title and description hidden. Unlike the Normal branch, it has no EXIF time
                // overlay.
                ImageModule.Instance2.OutputSize = size;
                ImageModule.Instance2.DisplayMode = LayoutStyle.Normal;
                ImageModule.Instance2.TitleVisibility = System.Windows.Visibility.Hidden;
                ImageModule.Instance2.DescriptionVisibility = System.Windows.Visibility.Hidden;
                ImageModule.Instance2.BeginLayout();
            }
            // Next runs after every branch. For the four layouts with no extra setup, this call
            // and the hidden overlays at the top are the only changes, and their OutputSize and
            // DisplayMode keep their earlier values.
            ImageModule.Instance2.Next();
        }
    }
}
