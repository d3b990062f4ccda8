/*
 * Rebuilds the stored channel list after the gallery download folder changes, dispatches show-mode
 * changes, and handles the timers that advance images or channels. ChangeMyGalleryLocation stops
 * MainTimer and deletes the downloaded channel records through DFSM. It then registers each entry
 * of channels.xml in the download path as a local HD channel and sends the simplified list to
 * DFTM. The timer handlers share MainTimer, ResendTimer, GetPhotoTimeout, pic_count and end_index,
 * and each stops its own timer first.
 */
using System;
using System.IO;
using System.Web;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using DigitalFrame.GeneralFunction;
using DigitalFrame.XMLModule;
using DigitalFrame.SettingManager;
using DigitalFrame.ImageModule;
using DigitalFrame.StructureDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.MessageDefine;

namespace DigitalFrame
{
    public partial class DFControlCenter : Form
    {
        #region 自訂系統函數
        /// <summary>
        /// The object parameter is cast to string and launched with Process.Start; a null argument
        /// returns at once, and any exception from the launch is swallowed.
        /// </summary>
        void GotoThread(object info)
        {
            if (info == null)
            {
                return;
            }
            try
            {
                System.Diagnostics.Process.Start((string)info);
            }
            catch (Exception)
            {
            }

        }

        private void ChangeMyGalleryLocation()
        {
            XMLModule.DFXMLModule DXMLModule = new XMLModule.DFXMLModule();

            // Stopping MainTimer keeps images from changing while channel records are rebuilt; it
            // restarts at the end only if the show mode is playing.
            this.MainTimer.Stop();
            //刪除原通道資訊
            List<StructureDefine.SimplifyChannelInfo> OriChannels = new List<SimplifyChannelInfo>();
            SimplifyChannelInfo OriChannel_Info;
            // Only downloaded channels are deleted; non-downloaded records stay, because their
            // pending album lists are merged into new channels below.
            foreach (StructureDefine.ChannelInfo OriChannel in this.allchannelinfo)
            {
                if (OriChannel.Downloaded)
                {
                    OriChannel_Info = new SimplifyChannelInfo();
                    OriChannel_Info.CHGUID = OriChannel.CHGUID;
                    OriChannel_Info.Downloaded = OriChannel.Downloaded;
                    OriChannels.Add(OriChannel_Info);
                }
            }
            this.DFSM.DeleteChannelInfo(OriChannels);
            // Reloading here makes allchannelinfo reflect the deletion, so its count seeds the new
            // ids.
            this.DFSM.GetAllChannelInfo(ref this.allchannelinfo);

            //增加新通道資訊
            DXMLModule.ChannelFileName = general.DownloadPath + "channels.xml";
            FileInfo Exist_Channel = new FileInfo(DXMLModule.ChannelFileName);
            List<XMLChannelInfo> XMLChannelCollection = new List<XMLChannelInfo>();
            // If the file is missing or fails to parse, the collection stays empty and no channels
            // are added.
            if (Exist_Channel.Exists)
            {
                try
                {
                    XMLChannelCollection = DXMLModule.GetChannelCollection();
                }
                catch (Exception)
                { }
            }

            // Ids continue after the remaining records: with 3 left, the first added channel gets
            // 4 and the next 5. Entries skipped for an empty id do not advance ch_id.
            int ch_id = this.allchannelinfo.Count;
            foreach (XMLChannelInfo XMLChannel in XMLChannelCollection)
            {
                StructureDefine.ChannelInfo Channel_Info = new StructureDefine.ChannelInfo();
                Channel_Info.Id = ch_id + 1;
                if (XMLChannel.id == null || XMLChannel.id == "")
                {
                    continue;
                }
                // Trimmed, lowercased GUIDs are what the comparisons below and the photo folder
                // path use.
                Channel_Info.CHGUID = XMLChannel.id.Trim().ToLower();
                Channel_Info.Name = XMLChannel.name;
                Channel_Info.Description = XMLChannel.description;
                Channel_Info.Downloaded = true;
                Channel_Info.Resource = PhotoResource.HD;
                Channel_Info.Source = "Local HD";
                Channel_Info.PluginGUID = XMLChannel.pluginguid.Trim();
                // An empty or non-numeric mode number becomes 0, while " 2 " is trimmed and parsed
                // to 2.
                if (XMLChannel.modenumber != null && XMLChannel.modenumber != "")
                {
                    XMLChannel.modenumber = XMLChannel.modenumber.Trim();
                    int tmp = 0;
                    if (int.TryParse(XMLChannel.modenumber, out tmp))
                    {
                        Channel_Info.ModeNumber = tmp;
                    }
                    else
                    {
                        Channel_Info.ModeNumber = 0;
                    }
                }
                else
                {
                    Channel_Info.ModeNumber = 0;
                }
                // The photo count is the number of files found under the download path plus the
                // channel GUID folder.
                Channel_Info.TotalPhotoCount = DFGeneralFunction.SearchFile(general.DownloadPath + Channel_Info.CHGUID).Count;
                // Pending album accounts, ids and passwords come from the first non-downloaded
                // record with the same GUID.
                foreach (StructureDefine.ChannelInfo ch in this.allchannelinfo)
                {
                    if (ch.CHGUID == Channel_Info.CHGUID && !ch.Downloaded)
                    {
                        Channel_Info.Download_AlbumAccount.AddRange(ch.Download_AlbumAccount.ToArray());
                        Channel_Info.Download_AlbumId.AddRange(ch.Download_AlbumId.ToArray());
                        Channel_Info.Download_AlbumPwd.AddRange(ch.Download_AlbumPwd.ToArray());
                        break;
                    }
                }

                this.DFSM.SetChannelInfo(Channel_Info);
                ch_id++;
            }

            // After reloading, the simplified list is sent to DFTM so it sees the new channels.
            this.DFSM.GetAllChannelInfo(ref this.allchannelinfo);
            StructureDefine.SimplifyChannelInfoCollection SimplifyChannelCollection = new SimplifyChannelInfoCollection();
            this.DFSM.GetAllSimplifyChannelInfo(ref SimplifyChannelCollection);
            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_CHANNEL_LIST, SimplifyChannelCollection, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);

            StructureDefine.ChannelInfoCollection AllDownloadingChannelInfo=new ChannelInfoCollection() ;
            // Iteration uses a copy because ModifyChannelInfo changes the stored records during
            // the loop.
            this.allchannelinfo.CopyTo(AllDownloadingChannelInfo);

            if (AllDownloadingChannelInfo.Count > 0)
            {
                foreach (StructureDefine.ChannelInfo ch in AllDownloadingChannelInfo)
                {
                    // A non-downloaded channel with pending albums but no downloaded record of the
                    // same GUID has its pending lists cleared and saved.
                    if (ch.Download_AlbumId != null && ch.Download_AlbumId.Count > 0 && !ch.Downloaded)
                    {
                        bool FindGallery = false;
                        foreach (StructureDefine.ChannelInfo AllChannel in this.allchannelinfo)
                        {
                            if (AllChannel.CHGUID == ch.CHGUID && AllChannel.Downloaded)
                            {
                                FindGallery = true;
                                break;
                            }
                        }
                        if (!FindGallery)
                        {
                            ch.Download_AlbumAccount.Clear();
                            ch.Download_AlbumId.Clear();
                            ch.Download_AlbumPwd.Clear();
                            this.DFSM.ModifyChannelInfo(ch);
                        }
                    }
                }
            }


            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
            {
                this.MainTimer.Start();
            }    
        }

        //設定播放、暫停模式
        void SetShowModeDispacher(object obj)
        {
            // Keys and values must be ints or the cast throws; with several entries the last one
            // wins, and an empty table calls SetShowMode(0, 0).
            Hashtable hash = (Hashtable)obj;
            int param = 0, Key = 0;
            foreach (DictionaryEntry de in hash)
            {
                Key = (int)de.Key;
                param = (int)de.Value;
            }
            SetShowMode(Key, param);
        }

        /// <summary>
        /// 計時器 - 影像更換
        /// </summary>
        private void OnTimedEvent(object s, ElapsedEventArgs e)
        {
            Console.WriteLine("5秒");
            this.MainTimer.Stop();
            // With ImageInterval 5 the interval is 5000 ms, or 6000 ms when a transition effect is
            // set, giving the transition an extra second.
            this.MainTimer.Interval = 1000 * general.ImageInterval;
            if (ImageModule.ImageModule.Instance.TransitionEffect != ImageModule.TransitionEffect.NONE)
            {
                this.MainTimer.Interval = 1000 * (1 + general.ImageInterval);
            }
            this.ChangeImage(true);
        }

        /// <summary>
        /// 計時器 - 圖片尚未取得，顯示下一張
        /// </summary>
        private void OnResendTimedEvent(object s, ElapsedEventArgs e)
        {
            // Both timers stop so that neither fires while this handler decides the next step;
            // GetPhotoTimeout is started if not already running.
            this.ResendTimer.Stop();
            this.MainTimer.Stop();


            if (!this.GetPhotoTimeout.Enabled)
            {
                this.GetPhotoTimeout.Start();
            }

            // When pic_count is below end_index (for example 3 and 5), it waits 500 ms and posts
            // SendPictureEvent, returning without restarting ResendTimer.
            if (pic_count <= end_index - 1)
            {
                Thread.Sleep(500);
                DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                return;
            }
            else if (end_index < this.photoinfocollection.Length)
            {
                // When more photos exist beyond end_index and no download thread is alive, it
                // posts AddDownloadCount with the channel GUID and an empty string as unmanaged
                // strings.
                if (GetWebImage == null || (GetWebImage != null && !GetWebImage.IsAlive))
                {
                    this.GetWebImage = null;
                    DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle, _ControlCenterMessage.AddDownloadCount, Marshal.StringToHGlobalAuto(this.channel.CHGUID), Marshal.StringToHGlobalAuto(""));
                }
            }

            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
            {
                // The reading state and loading icon are sent only while showLoadingIcon is false,
                // which is then set so they are not resent on each tick.
                if (!this.showLoadingIcon)
                {
                    this.showLoadingIcon = true;
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SET_READING, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                    // Enum.Parse on the icon's own name yields its integer value, which is passed
                    // as a string.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_UPDATE_OSD_ICON, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_GET_WEB_IMAGE, ((int)Enum.Parse(typeof(OSD_Icon), OSD_Icon.ICON_LOADING.ToString())).ToString(), null);
                }
            }

            // Restarting ResendTimer keeps polling until a photo arrives or more are requested.
            this.ResendTimer.Start();
        }


        private void OnChannelTimer_Elapsed(object s, ElapsedEventArgs e)
        {
            // ChangeChannel is set before ChangeImage so the next image request is treated as a
            // channel change.
            this.ChannelTimer.Stop();
            this.ChangeChannel = true;
            this.ChangeImage(true);
        }
        #endregion
    }

}
