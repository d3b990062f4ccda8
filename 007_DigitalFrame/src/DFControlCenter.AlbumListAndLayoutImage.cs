/*
 * Fetches album lists for channels through their plugins and prepares the image for this form's
 * current display layout. Album-list requests wait in GetAlbumListHashList. The timer handler
 * picks the next one, raises _getalbumlist_index and starts a worker that reads the entry at index
 * minus one, reports the result with SendMsgExToDFTM, then removes the entry and lowers the index.
 * SyncGetChannelAlbumList does the same fetch for a given request on the caller's thread and
 * leaves the queue alone. The show-mode helpers step ShowMode through the modes enabled in
 * channel.ImageLayout, and the layout-image path sizes and rotates the photo into the ImageModule
 * singleton before invoking UI-thread work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using DigitalFrame.XMLModule;
using DigitalFrame.MessageDefine;
using DigitalFrame.GeneralFunction;
using DigitalFrame.ImageModule;
using DigitalFrame.SettingManager;
using DigitalFrame.HostPluginModule;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Net.Sockets;
using System.Xml.XPath;
using System.Web;

namespace DigitalFrame
{
    public partial class DFControlCenter : System.Windows.Forms.Form
    {
        #region 获取相册列表

        /// <summary>
        /// Runs on the worker thread started by OnGetAlbumListTimerEvent, which raises
        /// _getalbumlist_index before starting it, so index minus one names the request that
        /// handler just picked.
        /// </summary>
        public void GetChannelAlbumList()
        {
            // Each request is a Hashtable, and only its last-enumerated entry counts. Its
            // ChannelInfo goes through Clone, so the plugin gets the clone rather than the queued
            // object.
            Hashtable hashdata = GetAlbumListHashList[_getalbumlist_index - 1];

            // With an empty request the loop never runs, and channel stays this fresh ChannelInfo.
            ChannelInfo channel = new ChannelInfo();
            string temp = string.Empty;
            foreach (DictionaryEntry item in hashdata)
            {
                channel = (item.Value as ChannelInfo).Clone();
                temp = (string)item.Key;
            }
            
            // albumlist starts empty. If the channel's plugin is not in Plugins, or the plugin
            // throws before returning, an empty list is still reported rather than none.
            Hashtable hashtable = new Hashtable();
            AlbumInfoCollection albumlist = new AlbumInfoCollection();
            
                // The channel must name a plugin in Plugins. The plugin that serves the request is
                // then looked up separately in GetAlbumListPlugin.
                if (channel != null 
                    && channel.PluginGUID != null
                    && Plugins.ContainsKey(channel.PluginGUID)
                    )
                {
                     try
                     {
                        DFPlugin item = null;
                        if (channel.PluginGUID != null && GetAlbumListPlugin.ContainsKey(channel.PluginGUID))
                         {
                             item = (DFPlugin)GetAlbumListPlugin[channel.PluginGUID];
                            // The channel is handed to the plugin through DFPluginModule before
                            // RetrieveAlbumList is called on it.
                            DFPluginModule.Instance.SendChannelInfo((DFPlugin)GetAlbumListPlugin[channel.PluginGUID], channel);
                         }

                        // A plugin known to Plugins but absent from GetAlbumListPlugin gets the
                        // NO_PLUGIN message with the channel itself. The method returns here
                        // without sending the list refresh and without removing the request or
                        // lowering the index.
                        if (item == null)
                        {
                            SendMsgExToDFTM(MessageDefine.InternalMessage.REQUEST_GET_ALBUMLIST_NO_PLUGIN, channel, MessageDefine.InternalMessage.TAG_NO_ERROR, null, null, null);
                            return;
                        }

                        albumlist = item.RetrieveAlbumList(channel);
                          // Channels carrying an IPEVOSERVER entry for their CHGUID get every
                          // AlbumGUID blanked before the list is sent back.
                          if (channel.CustomizedData.ContainsKey("IPEVOSERVER-" + channel.CHGUID))
                          {
                              for (int i = 0; i < albumlist.Count; i++)
                              {
                                  albumlist[i].AlbumGUID = "";
                              }
                          }
                    }
                     catch (Exception)
                     { }
                }
            
                // The reply table holds exactly one entry, the channel mapped to its album list,
                // whether or not the fetch succeeded.
                hashtable.Add(channel, albumlist);

                // Server channels get the GMS tag plus the two strings stored under the
                // IPEVOSERVER- and IPEVOMSGID- keys for this CHGUID as extra message arguments.
                if (channel.CustomizedData.ContainsKey("IPEVOSERVER-" + channel.CHGUID))
                {
                    SendMsgExToDFTM(
                        MessageDefine.InternalMessage.REQUEST_REFRESH_CHANNEL_LIST_EX
                        ,hashtable, MessageDefine.InternalMessage.TAG_DORMETRO_GMS_GET_ALBUMLIST
                        , (string)channel.CustomizedData["IPEVOSERVER-" + channel.CHGUID]
                         , (string)channel.CustomizedData["IPEVOMSGID-" + channel.CHGUID],null);
                }
                else
                {
                    // Other channels get the plain refresh with no error tag and no extra strings.
                    SendMsgExToDFTM(
                        MessageDefine.InternalMessage.REQUEST_REFRESH_CHANNEL_LIST_EX
                        , hashtable, MessageDefine.InternalMessage.TAG_NO_ERROR
                        ,null,null,null);
                }


                // Dropping the handled request and lowering the index lets
                // OnGetAlbumListTimerEvent compare and dispatch the next request. Until then the
                // handler counts this one as in flight.
                GetAlbumListHashList.Remove(hashdata);
                _getalbumlist_index--;
        }

        /// <summary>
        /// Same fetch and reply as GetChannelAlbumList, but for a request passed in directly and
        /// run on the caller's thread. It neither reads nor changes GetAlbumListHashList or
        /// _getalbumlist_index.
        /// </summary>
        public void SyncGetChannelAlbumList(Hashtable hashdata)
        {
            ChannelInfo channel = new ChannelInfo();
            string temp = string.Empty;
            foreach (DictionaryEntry item in hashdata)
            {
                // As in the queued version, the last entry of the table wins, and an empty table
                // leaves a new ChannelInfo.
                channel = (item.Value as ChannelInfo).Clone();
                temp = (string)item.Key;
            }

            Hashtable hashtable = new Hashtable();
            AlbumInfoCollection albumlist = new AlbumInfoCollection();

            if (channel != null
             && channel.PluginGUID != null
             && Plugins.ContainsKey(channel.PluginGUID)
             )
            {
                try
                {
                   
                    DFPlugin item = null;
                    if (channel.PluginGUID != null && GetAlbumListPlugin.ContainsKey(channel.PluginGUID))
                    {
                        item = (DFPlugin)GetAlbumListPlugin[channel.PluginGUID];
                        DFPluginModule.Instance.SendChannelInfo((DFPlugin)GetAlbumListPlugin[channel.PluginGUID], channel);
                    }

                    // Returns after the NO_PLUGIN message, so no refresh message follows for this
                    // request.
                    if (item == null)
                    {
                        SendMsgExToDFTM(MessageDefine.InternalMessage.REQUEST_GET_ALBUMLIST_NO_PLUGIN, channel, MessageDefine.InternalMessage.TAG_NO_ERROR, null, null, null);
                        return;
                    }

                    albumlist = item.RetrieveAlbumList(channel);

                    // Server channels get their AlbumGUIDs blanked here too, matching the queued
                    // path.
                    if (channel.CustomizedData.ContainsKey("IPEVOSERVER-" + channel.CHGUID))
                    {
                        for (int i = 0; i < albumlist.Count; i++)
                        {
                            albumlist[i].AlbumGUID = "";
                        }
                    }
                }
                catch (Exception)
                { }
            }

            hashtable.Add(channel, albumlist);

            // The reply tag and extra strings are chosen the same way as in GetChannelAlbumList.
            if (channel.CustomizedData.ContainsKey("IPEVOSERVER-" + channel.CHGUID))
            {
                SendMsgExToDFTM(
                    MessageDefine.InternalMessage.REQUEST_REFRESH_CHANNEL_LIST_EX
                    , hashtable, MessageDefine.InternalMessage.TAG_DORMETRO_GMS_GET_ALBUMLIST
                    , (string)channel.CustomizedData["IPEVOSERVER-" + channel.CHGUID]
                     , (string)channel.CustomizedData["IPEVOMSGID-" + channel.CHGUID], null);
            }
            else
            {
                SendMsgExToDFTM(
                    MessageDefine.InternalMessage.REQUEST_REFRESH_CHANNEL_LIST_EX
                    , hashtable
                    , MessageDefine.InternalMessage.TAG_NO_ERROR, null, null, null);
            }
        }

        /// <summary>
        /// 获取相册列表延时事件
        /// </summary>
        private void OnGetAlbumListTimerEvent(object s, EventArgs e)
        {
            // The timer is stopped while the handler decides and restarted on each path that still
            // has a waiting request. When nothing is waiting, it is left stopped here.
            GetAlbumListTimer.Stop();

            // Entries below _getalbumlist_index are in flight. A request is waiting only when
            // Count exceeds the index.
            if (GetAlbumListHashList.Count > 0 && GetAlbumListHashList.Count > _getalbumlist_index)
            {
                Hashtable lasthash = new Hashtable();
                Hashtable nexthash = new Hashtable();
                ChannelInfo lastinfo = new ChannelInfo();
                ChannelInfo nextinfo = new ChannelInfo();

                // With a request in flight, the next one is compared with it by channel Resource
                // before it may start.
                if (_getalbumlist_index > 0)
                {
                    lasthash = GetAlbumListHashList[_getalbumlist_index - 1];
                    nexthash = GetAlbumListHashList[_getalbumlist_index];

                    foreach (DictionaryEntry item in lasthash)
                    {
                        lastinfo = (ChannelInfo)item.Value;
                    }
                    foreach (DictionaryEntry item in nexthash)
                    {
                        nextinfo = (ChannelInfo)item.Value;
                    }

                    // Requests for the same Resource are held back. Example: the queue is [A, B],
                    // the index is 1 and A is in flight. If B shares A's Resource and is the last
                    // entry, the handler just waits. Once the worker removes A and the index drops
                    // to 0, a later tick dispatches B.
                    if (lastinfo.Resource == nextinfo.Resource)
                    {
                        if (GetAlbumListHashList.Count == _getalbumlist_index + 1)
                        {
                            GetAlbumListTimer.Start();
                            return;
                        }
                        else
                        {
                            // When more requests follow, the held-back one moves to the end of the
                            // queue, so a request for another Resource can be tried on the next
                            // tick.
                            GetAlbumListHashList.Remove(nexthash);
                            GetAlbumListHashList.Add(nexthash);

                            GetAlbumListTimer.Start();
                            return;
                        }
                        
                    }
                }

                // The index is raised before the thread starts because GetChannelAlbumList reads
                // the entry at index minus one.
                _getalbumlist_index++;
                Thread m_getAlbumListThread = new Thread(GetChannelAlbumList);
                // The worker is an STA background thread, so it does not keep the process alive on
                // exit.
                m_getAlbumListThread.SetApartmentState(ApartmentState.STA);
                m_getAlbumListThread.IsBackground = true;
                m_getAlbumListThread.Start();

                GetAlbumListTimer.Start();
            }
        }

        #endregion

        #region 播放

        /// <summary>
        /// Moves ShowMode to the next display mode enabled in channel.ImageLayout, wrapping around,
        /// and records that mode in PreShowMode. Bits of ShowMode other than the current mode are
        /// kept.
        /// </summary>
        private void FindNextShowMode()
        {

            int nTemp = ShowMode;
            int currentmode = 0;
            List<int> showmodelist = new List<int>();
            int currentmode_index = 0;

            // Without a channel, ShowMode and PreShowMode are left unchanged.
            if (channel == null)
            {
                return;
            }
            // The enabled modes are collected in one fixed order, NORMAL through MODE4, and that
            // order is the cycling order.
            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_NORMAL); }
            if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_SUBTITLE); }
            if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_BROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_SINGLEBROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSNORMAL); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSSUBTITLE); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSBROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSSINGLEBROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_MODE2LAYOUT); }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_MODE3LAYOUT); }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_MODE4LAYOUT); }

            // The current mode is the first of the same checks, in the same order, that matches
            // ShowMode. If none matches, currentmode stays 0.
            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_NORMAL; }
            else if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_SUBTITLE; }
            else if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_BROWSE; }
            else if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_SINGLEBROWSE; }
            else if (ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_RSSNORMAL; }
            else if (ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_RSSSUBTITLE; }
            else if (ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_RSSBROWSE; }
            else if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_RSSSINGLEBROWSE; }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_MODE2LAYOUT; }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_MODE3LAYOUT; }
            else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(nTemp))
            { currentmode = LayoutSettingManager.SHOW_MODE4LAYOUT; }

            // If the current mode is not among the enabled ones, currentmode_index stays 0, and
            // the step below lands on the second enabled mode.
            for (int i = 0; i < showmodelist.Count; i++)
            {
                if (showmodelist[i] == currentmode)
                {
                    currentmode_index = i;
                }
            }

            // Example: the enabled modes are [NORMAL, BROWSE, MODE4]. From BROWSE the index goes
            // from 1 to 2, giving MODE4. From MODE4 it wraps to 0, giving NORMAL.
            if (currentmode_index + 1 >= showmodelist.Count)
            {
                currentmode_index = 0;
            }
            else
            {
                currentmode_index++;
            }

            // The current mode's bits are cleared. With currentmode 0 the mask is all ones and
            // nothing changes.
            nTemp = nTemp & ~currentmode;

            // With zero or one enabled mode there is nothing to cycle to, so SHOW_NORMAL is set
            // and PreShowMode keeps its value.
            if (showmodelist.Count > 1)
            {
                nTemp = nTemp + showmodelist[currentmode_index];
                PreShowMode = showmodelist[currentmode_index];
            }
            else
            {
                nTemp = nTemp | LayoutSettingManager.SHOW_NORMAL;
            }

            ShowMode = nTemp;
        }

        #endregion

        #region 通过通道属性排序播放模式、加载上次播放模式

        /// <summary>
        /// Returns the first enabled mode of channel.ImageLayout in the fixed NORMAL-to-MODE4 order
        /// and stores it in PreShowMode, after clearing one mode from ShowMode.
        /// </summary>
        private int FindFirstImageLayout()
        {
            int nFirst = 0;

            List<int> showmodelist = new List<int>();

            // A null channel returns SHOW_NORMAL and leaves both ShowMode and PreShowMode as they
            // are.
            if (channel == null)
            {
                return LayoutSettingManager.SHOW_NORMAL;
            }
            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_NORMAL); }
            if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_SUBTITLE); }
            if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_BROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_SINGLEBROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSNORMAL); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSSUBTITLE); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSBROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_RSSSINGLEBROWSE); }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_MODE2LAYOUT); }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_MODE3LAYOUT); }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(channel.ImageLayout))
            { showmodelist.Add(LayoutSettingManager.SHOW_MODE4LAYOUT); }

            // Unlike FindNextShowMode, these checks are not chained. nFirst therefore ends as the
            // last mode in the order that ShowMode matches, and only that mode is cleared.
            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_NORMAL; }
            if (ShowInfoStatus.Instance.IS_SHOW_SUBTITLE_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_SUBTITLE; }
            if (ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_BROWSE; }
            if (ShowInfoStatus.Instance.IS_SHOW_SINGLEBROWSE_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_SINGLEBROWSE; }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSNORMAL_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_RSSNORMAL; }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSUBTITLE_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_RSSSUBTITLE; }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSBROWSE_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_RSSBROWSE; }
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_RSSSINGLEBROWSE; }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_MODE2LAYOUT; }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_MODE3LAYOUT; }
            if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
            { nFirst = LayoutSettingManager.SHOW_MODE4LAYOUT; }

            // With no match nFirst is 0, and the mask ~0 clears nothing.
            ShowMode = ShowMode & ~nFirst;

            // If no mode is enabled, SHOW_NORMAL is returned and PreShowMode is not touched.
            if (showmodelist.Count > 0)
            {
                PreShowMode = showmodelist[0];
                return showmodelist[0];
            }
            
            return LayoutSettingManager.SHOW_NORMAL;
        }

        #endregion

        #region 播放布局图片线程

        /// <summary>
        /// Swaps in a portrait copy of the photo in one case, then hands the photo to
        /// GetLayoutImage on a new background STA thread and copies pic_count into now_pic_count.
        /// </summary>
        private void GetLayoutImageThread(StructureDefine.PhotoInfo photoinfo)
        {
            // Only for a downloaded channel of one particular plugin, shown in the 90-degree
            // layout, is a portrait copy saved beside the photo used instead.
            if (channel.Downloaded && channel.PluginGUID == "{60595777-5B25-4924-B892-BCC6BF56B1D3}" && ImageModule.ImageModule.Instance.LayoutAngle == "90")
            {
                try
                {
                    // If either file is missing or reading fails, photoinfo.Bmp keeps the bytes it
                    // came with.
                    FileInfo fi = new FileInfo(photoinfo.SavePath);
                    if (fi.Exists)
                    {
                        string vpath = fi.FullName.Replace(".jpg", "_V.jpg");
                        FileInfo fv = new FileInfo(vpath);
                        if (fv.Exists)
                        {
                            FileStream fileStream = new FileStream(fv.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
                            // The portrait file is decoded without embedded color management and
                            // without full image validation, then turned into bytes for
                            // photoinfo.Bmp by image2array.
                            Image originalImage = System.Drawing.Image.FromStream(fileStream, useEmbeddedColorManagement: false, validateImageData: false);
                            photoinfo.Bmp = image2array(originalImage);
                        }
                    }
                }
                catch (Exception)
                { }
            }

            // photoinfo is passed as the thread's start argument. GetLayoutImage works on the
            // result of its Clone.
            new Thread(new ParameterizedThreadStart(GetLayoutImage))
              {
                  IsBackground = true,
                  ApartmentState = System.Threading.ApartmentState.STA
              }.Start(photoinfo);
                // now_pic_count is set right after the thread starts, not after the image is
                // ready.
                now_pic_count = pic_count;
        }

        /// <summary>
        /// Sizes and rotates the photo for the current ShowMode and LayoutAngle, writes the results
        /// into the ImageModule singleton, then asks the UI to cancel the old show mode and lay out
        /// the new image.
        /// </summary>
        private void GetLayoutImage(object photoinfoobject)
        {
            StructureDefine.PhotoInfo photoinfo = (photoinfoobject as StructureDefine.PhotoInfo).Clone();

            // A null LayoutAngle is treated as 0 and written back to the singleton, so the checks
            // below and later readers see a value.
            if (ImageModule.ImageModule.Instance.LayoutAngle == null)
            {
                ImageModule.ImageModule.Instance.LayoutAngle = "0";
            }

            // With no image bytes, nothing is laid out and no UI call is made. Only now_pic_count
            // is updated.
            if (photoinfo.Bmp == null)
            {
                now_pic_count = pic_count;
                return;
            }

            System.Windows.Size imagesize = new System.Windows.Size(800, 480);
            if (ImageModule.ImageModule.Instance.LayoutAngle == "0")
            {
                if (general.Size.Height > 480 && general.Size.Height < 960)
                {
                    imagesize.Height = general.Size.Height;
                }

                imagesize.Width = 800 * (float)general.Size.Height / 480;
                if (imagesize.Width > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
                {
                    imagesize.Width = general.Size.Width;
                    imagesize.Height = 480 * (float)general.Size.Width / 800;
                }

                ImageModule.ImageModule.Instance.ImageSize = imagesize;
            }
            else if (ImageModule.ImageModule.Instance.LayoutAngle == "90")
            {
                imagesize = new System.Windows.Size(480, 800);
                if (general.Size.Width > 480 && general.Size.Width < 960)
                {
                    imagesize.Width = general.Size.Width;
                }

                imagesize.Height = 800 * (float)general.Size.Width / 480;
                if (imagesize.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
                {
                    imagesize.Height = general.Size.Height;
                    imagesize.Width = 480 * (float)general.Size.Height / 800;
                }

                ImageModule.ImageModule.Instance.ImageSize = imagesize;
            }
            // From here on, the form's own size is the target area, both in the singleton and in
            // imagesize.
            ImageModule.ImageModule.Instance.ImageSize = general.Size;
            imagesize = general.Size;

            // MODE4 also fills Mode4Image. Every other mode only sets SourceStream.
            if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
            {
                if (ImageModule.ImageModule.Instance.LayoutAngle == "0")
                {
                    // The landscape MODE4 area is 528x480. When the form is larger than 800x480
                    // both ways, it grows to the form height and keeps the 528:480 ratio. Example:
                    // a 1280x720 form gives 720 high and 528 * 720 / 480 = 792 wide.
                    System.Windows.Size halfsize = new System.Windows.Size(528, 480);

                    if (general.Size.Height > 480 && general.Size.Width > 800)
                    {
                        halfsize.Height = imagesize.Height;
                        halfsize.Width = 528 * (float)imagesize.Height / 480;
                    }

                    // The byte array is cloned, so rotation does not alter photoinfo.Bmp.
                    byte[] bmp = (byte[])photoinfo.Bmp.Clone();

                    // Orientation selects a 90, 180 or 270 RotateFlipType for
                    // DFGeneralFunction.RotatebyAngle. Any other value, including null, skips
                    // rotation.
                    if (photoinfo.Orientation == "90")
                    {
                        bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate90FlipNone, Convert2Image(bmp)));
                    }
                    else if (photoinfo.Orientation == "180")
                    {
                        bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate180FlipNone, Convert2Image(bmp)));
                    }
                    else if (photoinfo.Orientation == "270")
                    {
                        bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate270FlipNone, Convert2Image(bmp)));
                    }

                    // The same converted image becomes both Mode4Image and SourceStream.
                    // AutoRotate counts as on only when it equals "1".
                    ImageModule.ImageModule.Instance.Mode4Image = Convert2Image(bmp2jpg(bmp, halfsize, general.AutoRotate == "1", true, false, true));
                    ImageModule.ImageModule.Instance.SourceStream = (Image)(Bitmap)ImageModule.ImageModule.Instance.Mode4Image;
                }
                else if (ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    // Rotation below replaces mode4photoinfo.Bmp with new bytes, leaving
                    // photoinfo.Bmp as it was.
                    StructureDefine.PhotoInfo mode4photoinfo = new StructureDefine.PhotoInfo();
                    mode4photoinfo = photoinfo.Clone();

                    // MODE4 in portrait uses a 480x503 area. Example: a width of 600 gives a
                    // height of 503 * 600 / 480 = 628.75, which is then checked against 503/800 of
                    // the form height. Above that cap the area is 503/800 of the form height, and
                    // its width keeps the 480:503 proportion.
                    System.Windows.Size mode4size = new System.Windows.Size(480, 503);
                    // The area grows only when the form exceeds 480 wide and 800 high. Otherwise
                    // it stays 480x503.
                    if (general.Size.Width > 480 && general.Size.Height > 800)
                    {
                        mode4size.Width = imagesize.Width;
                        mode4size.Height = 503 * (float)imagesize.Width / 480;

                        if (mode4size.Height > imagesize.Height * 503 / 800)
                        {
                            mode4size.Height = imagesize.Height * 503 / 800;
                            mode4size.Width = 480 * (float)imagesize.Height / 800;
                        }
                    }

                    if (photoinfo.Orientation == "90")
                    {
                        mode4photoinfo.Bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate90FlipNone, Convert2Image(mode4photoinfo.Bmp)));
                    }
                    else if (photoinfo.Orientation == "180")
                    {
                        mode4photoinfo.Bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate180FlipNone, Convert2Image(mode4photoinfo.Bmp)));
                    }
                    else if (photoinfo.Orientation == "270")
                    {
                        mode4photoinfo.Bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate270FlipNone, Convert2Image(mode4photoinfo.Bmp)));
                    }

                    // Both ImageSize and the bmp2jpg target take the MODE4 area with its width and
                    // height swapped.
                    ImageModule.ImageModule.Instance.ImageSize = new System.Windows.Size(mode4size.Height, mode4size.Width);
                    // The rotated photo first goes through the active plugin's ProcessPhoto with a
                    // cloned channel, and the bytes it returns are then converted to the target
                    // size.
                    ImageModule.ImageModule.Instance.Mode4Image = Convert2Image(bmp2jpg(
                        PluginInuse.ProcessPhoto(channel.Clone(), 90, 1600, 960, mode4photoinfo),
                        new System.Windows.Size(mode4size.Height, mode4size.Width),
                        general.AutoRotate == "1", true, false, true));
                    ImageModule.ImageModule.Instance.SourceStream = (Image)(Bitmap)ImageModule.ImageModule.Instance.Mode4Image;
                }
            }
            else
            {
                // Modes other than MODE4 target the whole form area. Rotation again works on a
                // cloned byte array.
                if (ImageModule.ImageModule.Instance.LayoutAngle == "0")
                {
                    byte[] bmp = (byte[])photoinfo.Bmp.Clone();

                    if (photoinfo.Orientation == "90")
                    {
                        bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate90FlipNone, Convert2Image(bmp)));
                    }
                    else if (photoinfo.Orientation == "180")
                    {
                        bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate180FlipNone, Convert2Image(bmp)));
                    }
                    else if (photoinfo.Orientation == "270")
                    {
                        bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate270FlipNone, Convert2Image(bmp)));
                    }

                    // Only SourceStream is set on this path, and Mode4Image keeps whatever it held
                    // before.
                    ImageModule.ImageModule.Instance.SourceStream = Convert2Image(bmp2jpg(bmp, imagesize, general.AutoRotate == "1", true, true));
                }
                else if (ImageModule.ImageModule.Instance.LayoutAngle == "90")
                {
                    // The portrait path mirrors portrait MODE4, but it targets the full form size
                    // with width and height swapped.
                    StructureDefine.PhotoInfo mode4photoinfo = new StructureDefine.PhotoInfo();
                    mode4photoinfo = photoinfo.Clone();

                    if (photoinfo.Orientation == "90")
                    {
                        mode4photoinfo.Bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate90FlipNone, Convert2Image(mode4photoinfo.Bmp)));
                    }
                    else if (photoinfo.Orientation == "180")
                    {
                        mode4photoinfo.Bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate180FlipNone, Convert2Image(mode4photoinfo.Bmp)));
                    }
                    else if (photoinfo.Orientation == "270")
                    {
                        mode4photoinfo.Bmp = image2array(DFGeneralFunction.RotatebyAngle(RotateFlipType.Rotate270FlipNone, Convert2Image(mode4photoinfo.Bmp)));
                    }

                    // ImageSize gets the form size swapped, matching the size handed to bmp2jpg
                    // below.
                    ImageModule.ImageModule.Instance.ImageSize = new System.Windows.Size(general.Size.Height, general.Size.Width);
                    ImageModule.ImageModule.Instance.SourceStream = Convert2Image(bmp2jpg(
                        PluginInuse.ProcessPhoto(channel.Clone(), 90, 1600, 960, mode4photoinfo),
                        new System.Windows.Size(imagesize.Height, imagesize.Width),
                        general.AutoRotate == "1", true, true));
                }
            }
              
                // Any LayoutAngle other than "0" or "90" reaches here without a new SourceStream.
                // Each UI call runs on its own background thread, which blocks inside
                // Dispatcher.Invoke until the UI thread runs the delegate. Because they are
                // separate threads, which of CancelShowMode and ProccessImageLayout reaches the
                // dispatcher first is not fixed.
                new Thread(() =>
                {
                    cancellayout.Dispatcher.Invoke(DispatcherPriority.Normal, new UIAction(CancelShowMode));
                })
                { IsBackground = true }.Start();

                // ProccessImageLayout is dispatched through the layout element, so it runs on that
                // element's UI thread and can read what the singleton was just given.
                new Thread(() =>
                {
                    layout.Dispatcher.Invoke(DispatcherPriority.Normal, new UIAction(ProccessImageLayout));
                })
                { IsBackground = true }.Start();
            
        }

        #endregion
    }
}
