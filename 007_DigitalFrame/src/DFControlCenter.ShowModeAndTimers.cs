/*
 * Drives the frame's on-screen display and the timer-driven steps of the slideshow on this form.
 * The Fill methods copy the channel, photo and album text into the shared ImageModule singleton.
 * ShowPhotoInfo then picks a layout from ShowMode. SetShowMode ORs a status bit into ShowMode,
 * shows a fogged overlay message, pauses or resumes MainTimer and ShowInfoTimer, and can forward
 * the message to the hardware on a background thread. The timer handlers stop their own timer,
 * then rebuild or resend the current photo, poll SendPhotoComplete, or adjust the
 * start_index/end_index window before asking for more photos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Media;
using System.Timers;

using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;
using DigitalFrame.SettingManager;
using DigitalFrame.MessageDefine;
using DigitalFrame.ImageModule;
using static DigitalFrame.GeneralFunction.DFGeneralFunction;
namespace DigitalFrame
{
    public partial class DFControlCenter : Form
    {
        #region Private events And Methods

        #region Show 相關
        /// <summary>
        /// Fills the text first, then sets up the ImageModule singleton in one of three layouts:
        /// title and description under the photo, text beside it, or no text. The ShowInfoStatus
        /// checks on ShowMode choose the layout.
        /// </summary>
        private void ShowPhotoInfo()
        {
            // Runs first so that the title and description texts are already set when the
            // animations below are started.
            FillPhotoInfo();
            if (ShowInfoStatus.Instance.IS_SHOW_PHOTO_INFO_BOTTOM(ShowMode))
            {
                // Bottom layout: the title box takes the whole output size and both text
                // animations start before Next advances the image.
                DigitalFrame.ImageModule.ImageModule.Instance.OutputSize = this.general.Size;
                DigitalFrame.ImageModule.ImageModule.Instance.Layout = DigitalFrame.ImageModule.DisplayLayout.VERTICAL;
                DigitalFrame.ImageModule.ImageModule.Instance.TitleSize = new Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Width, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Height);
                DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility = System.Windows.Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = System.Windows.Visibility.Visible;
                DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle();
                DigitalFrame.ImageModule.ImageModule.Instance.BeginDescription();
                DigitalFrame.ImageModule.ImageModule.Instance.Next();
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = DigitalFrame.ImageModule.LayoutStyle.Subtitle;
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_PHOTO_INFO_LEFT(ShowMode))
            {
                // Side layout: unlike the bottom case, Next runs before the title and description
                // animations start, and the visibility flags are left as they were.
                DigitalFrame.ImageModule.ImageModule.Instance.OutputSize = this.general.Size;
                DigitalFrame.ImageModule.ImageModule.Instance.Layout = DigitalFrame.ImageModule.DisplayLayout.PARALLEL;
                DigitalFrame.ImageModule.ImageModule.Instance.Next();
                DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle();
                DigitalFrame.ImageModule.ImageModule.Instance.BeginDescription();
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = DigitalFrame.ImageModule.LayoutStyle.Left;
            }
            else
            {
                // Plain layout: both text blocks are hidden, so any text FillPhotoInfo wrote stays
                // set but is not shown.
                DigitalFrame.ImageModule.ImageModule.Instance.OutputSize = this.general.Size;
                DigitalFrame.ImageModule.ImageModule.Instance.Layout = DigitalFrame.ImageModule.DisplayLayout.VERTICAL;
                DigitalFrame.ImageModule.ImageModule.Instance.Next();
                DigitalFrame.ImageModule.ImageModule.Instance.TitleVisibility = System.Windows.Visibility.Hidden;
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionVisibility = System.Windows.Visibility.Hidden;
                DigitalFrame.ImageModule.ImageModule.Instance.DisplayMode = DigitalFrame.ImageModule.LayoutStyle.Normal;
            }
        }

        /// <summary>
        /// Builds the channel label from the id and name; a channel with Id 3 gives the index text
        /// "CH 3:".
        /// </summary>
        private void FillChannelInfo()
        {
            DigitalFrame.ImageModule.ImageModule.Instance.ChannelIndexText = "CH " + channel.Id.ToString() + ":";
            DigitalFrame.ImageModule.ImageModule.Instance.ChannelNameText = channel.Name;
        }

        /// <summary>
        /// Sets the title and description text for the photo at now_pic_count and their animation
        /// settings. In the single-browse layout it also sizes the title box.
        /// </summary>
        private void FillPhotoInfo()
        {

            // The title is read only when there are photos, end_index is positive and
            // now_pic_count is not negative and not equal to the list length. In every other case
            // the title is cleared.
            if (photoinfocollection.Length > 0 && end_index > 0 && now_pic_count >= 0 && now_pic_count != photoinfocollection.Length)
            {
                DigitalFrame.ImageModule.ImageModule.Instance.TitleText = photoinfocollection[now_pic_count].Title;
            }
            else
            {
                DigitalFrame.ImageModule.ImageModule.Instance.TitleText = "";
            }
            // The title fades in and its animation repeats without end.
            DigitalFrame.ImageModule.ImageModule.Instance.TitleEffect = DigitalFrame.ImageModule.TextTransitionEffect.FADEIN;
            DigitalFrame.ImageModule.ImageModule.Instance.TitleRepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;


            // Only the single-browse layout resizes the title box. Other layouts keep whatever
            // TitleSize they already had.
            if (ShowInfoStatus.Instance.IS_SHOW_RSSSINGLEBROWSE_LAYOUT(ShowMode))
            {
                Size singlebrowsesize = new Size();
                // Tests now_pic_count against the list bounds before indexing it. When the photo
                // has bitmap bytes the title takes three quarters
                // of the width; for an 800-pixel output that is 600 x full height.
                if (now_pic_count >= 0 && now_pic_count < photoinfocollection.Length && photoinfocollection[now_pic_count].Bmp != null && photoinfocollection[now_pic_count].Bmp.Length != 0)
                {
                    singlebrowsesize = new Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Width * 3 / 4, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Height);
                }
                else
                {
                    singlebrowsesize = new Size((int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Width, (int)DigitalFrame.ImageModule.ImageModule.Instance.OutputSize.Height);
                }
                // The title animation restarts only when the size really changes, so repeated
                // calls with the same photo do not restart it.
                if (DigitalFrame.ImageModule.ImageModule.Instance.TitleSize != singlebrowsesize)
                {
                    DigitalFrame.ImageModule.ImageModule.Instance.TitleSize = singlebrowsesize;
                    DigitalFrame.ImageModule.ImageModule.Instance.BeginTitle();
                }
            }

            // Same guard as the title. The description is filled from the photo's Title field as
            // well.
            if (photoinfocollection.Length > 0 && end_index > 0 && now_pic_count >= 0 && now_pic_count != photoinfocollection.Length)
            {
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionText = photoinfocollection[now_pic_count].Title;
            }
            else
            {
                DigitalFrame.ImageModule.ImageModule.Instance.DescriptionText = "";
            }
            // Up to six description lines are shown at one time.
            DigitalFrame.ImageModule.ImageModule.Instance.DescriptionLinesShownOnce = 6;
        }

        /// <summary>
        /// Sets the album name for the current channel and its fade-in animation. When no album can
        /// be matched, the name falls back to a single space.
        /// </summary>
        private void FillAlbumInfo()
        {

            // When the channel plays at random the album index is wrapped with a modulo;
            // CurrentAlbum 7 with 5 albums shows album 2. Otherwise the index must be in range and
            // the current photo must carry an AlbumId.
            if (albuminfocollection.Count > 0 && this.channel.PlayStyle == PLAYSTYLE.RANDOM)
            {
                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = albuminfocollection[this.channel.CurrentAlbum % albuminfocollection.Count].Title;
            }
            else if (albuminfocollection.Count > 0 && albuminfocollection.Length > this.channel.CurrentAlbum && pic_count != -1 && pic_count < photoinfocollection.Length && photoinfocollection[pic_count].AlbumId != null)
            {
                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = albuminfocollection[this.channel.CurrentAlbum].Title;
            }
            else
            {
                // The fallback is a single space, not an empty string.
                DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameText = " ";
            }
            // The album name fades in at one second per line and repeats without end.
            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameEffect = DigitalFrame.ImageModule.TextTransitionEffect.FADEIN;
            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameDurationPerLine = 1.0;
            DigitalFrame.ImageModule.ImageModule.Instance.AlbumNameRepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
        }

        #endregion


        #region 設定顯示模式獲取訊息
        /// <summary>
        /// 根據Status顯示訊息
        /// </summary>
        private void SetShowMode(int status, int send2hardware)
        {
            // ShowInfoTimer stops on every call. Only the switch branches that restart it leave it
            // running.
            ShowInfoTimer.Stop();
            // Keeps the raw status of this call, apart from the ShowMode bit set it is ORed into
            // below.
            PreviousShowStatus = status;


            #region OSD

            // Statuses add up as bits. Setting 64 while ShowMode is 16 gives 80, and
            // CancelShowMode removes single bits again.
            ShowMode |= status;
            // The fog brush starts with both gradient stops transparent. The second stop is then
            // animated to black.
            System.Windows.Media.LinearGradientBrush FogBgBrush = new System.Windows.Media.LinearGradientBrush();
            System.Windows.Media.GradientStop gradientstop1 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Transparent, 0);
            System.Windows.Media.GradientStop gradientstop2 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Transparent, 1);
            FogBgBrush.GradientStops.Add(gradientstop1);
            FogBgBrush.GradientStops.Add(gradientstop2);

            DigitalFrame.ImageModule.ImageModule.Instance.FogBg = FogBgBrush;

            // Over three seconds the far end of the gradient turns black, so the fog fades in from
            // one side.
            System.Windows.Media.Animation.ColorAnimation FogBgColorAnimation = new System.Windows.Media.Animation.ColorAnimation(System.Windows.Media.Colors.Black, System.TimeSpan.FromSeconds(3));
            gradientstop2.BeginAnimation(System.Windows.Media.GradientStop.ColorProperty, FogBgColorAnimation);

            // The second ImageModule instance gets a solid black fog right away, with no
            // animation.
            DigitalFrame.ImageModule.ImageModule.Instance2.FogBg = System.Windows.Media.Brushes.Black;
            // The output size is fixed to 800 x 480 here, replacing the general.Size value that
            // ShowPhotoInfo sets.
            DigitalFrame.ImageModule.ImageModule.Instance.OutputSize = new System.Windows.Size(800, 480);


            DigitalFrame.ImageModule.ImageModule.Instance.FogVisibility = System.Windows.Visibility.Visible;
            DigitalFrame.ImageModule.ImageModule.Instance.MessageColor = System.Drawing.Color.White;
            DigitalFrame.ImageModule.ImageModule.Instance.MessageEffect = DigitalFrame.ImageModule.TextTransitionEffect.FADEIN;

            // Each case picks the overlay message. A status with no case keeps the previous
            // Message, but BeginMessage still runs on it below.
            switch (status)
            {
                // In play mode, several statuses pause the slideshow: MainTimer stops and
                // ShowInfoTimer takes over while the message is shown.
                case 16384:
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_CONNECTION_TIMEOUT;
                    break;
                case 256:
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_GOTO;
                    break;
                // This case uses a fixed hint text and replaces the fog with a semi-transparent
                // red brush (alpha 100) instead of the animated gradient.
                case 16:
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = "請按Play繼續, 畫面隱藏中...";
                    DigitalFrame.ImageModule.ImageModule.Instance.FogBg = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(100, 100, 0, 0));

                    break;
                case 4096:
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_NO_CHOOSED_CHANNEL;
                    break;
                case 8192:
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_NO_CONNECTION;
                    break;
                case 2048:
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_NO_SETTING_CHANNEL;
                    break;
                case 1073741824:
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_NO_SUCH_CHANNEL;
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    break;
                // A single space clears the message text but still sends a message through
                // BeginMessage.
                case 0:
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = " ";
                    break;
                // Builds a "position/total name" tag for the current channel, for example "2/5
                // Name". If the channel is not matched the tag reads "0/5 Name", and with no
                // playlist in use it reads "0/0 Name". With no channel at all the message is
                // empty.
                case 64:
                    string singleplaylist_tag = "";
                    if (this.channel != null)
                    {
                        // 抓出主要的play list
                        string totalplaylist = "0";
                        string nowplaylist = "0";
                        List<string> showingupdateplaylist = new List<string>();

                        #region 抓出播放列表編號包含此頻道的播放列表
                        // 抓出播放列表編號
                        foreach (PlaylistInfo playlistinfo in this.general.PlaylistCollection)
                        {
                            // Only the first playlist marked Inuse is counted, because of the
                            // break after it.
                            if (playlistinfo.Inuse)
                            {
                                // 取此頻道是否為下載頻道
                                foreach (DigitalFrame.StructureDefine.ChannelInfo channelinfo in this.allchannelinfo)
                                {
                                    // A channel counts once when its CHGUID is in the playlist and
                                    // its Downloaded flag equals the playlist's
                                    // CurrrentChannelIsDownload. The list therefore follows the
                                    // order of allchannelinfo, not the playlist's own order.
                                    for (int j = 0; j < playlistinfo.Channel_Ids.Count; j++)
                                    {
                                        if (channelinfo.CHGUID == playlistinfo.Channel_Ids[j] && channelinfo.Downloaded == playlistinfo.CurrrentChannelIsDownload)
                                        {
                                            showingupdateplaylist.Add(channelinfo.CHGUID);
                                            break;
                                        }
                                    }

                                }
                                // The total is the number of matching channels.
                                totalplaylist = showingupdateplaylist.Count.ToString();
                                // The position is one-based. The third matched channel gives "3".
                                for (int i = 0; i < showingupdateplaylist.Count; i++)
                                {
                                    if (this.channel.CHGUID == showingupdateplaylist[i])
                                    {
                                        nowplaylist = (i + 1).ToString();
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                        #endregion

                        singleplaylist_tag = nowplaylist + "/" + totalplaylist + " " + this.channel.Name;
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = singleplaylist_tag;
                    // The same tag is copied to the second ImageModule instance.
                    DigitalFrame.ImageModule.ImageModule.Instance2.Message = DigitalFrame.ImageModule.ImageModule.Instance.Message;


                    // This flag keeps OnSendShowLoadingIconToDeviceTimerEvent sending the loading
                    // icon on each tick.
                    showLoadingIcon = true;

                    break;
                case 128:
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    showLoadingIcon = true;
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_REFREASH;
                    break;
                case 32:
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_SAVE;
                    break;
                // This case and the next stop both timers when not in play mode, unlike the other
                // pausing cases, which leave the timers alone outside play mode.
                case 268435456:
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    else
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Stop();
                    }
                    DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_NO_ALBUM;
                    break;
                case 536870912:
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))// 如果是播放模式
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Start();
                    }
                    else
                    {
                        MainTimer.Stop();
                        ShowInfoTimer.Stop();
                    }
                    // The album title is put in front only when CurrentAlbumId is set and matches
                    // an album in the collection. Otherwise just the no-photo text is shown.
                    if (this.albuminfocollection.Count > 0 && this.channel.CurrentAlbumId != null && this.albuminfocollection.SearchIndexbyAlbumID(this.channel.CurrentAlbumId) != -1)
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.Message = this.albuminfocollection[this.albuminfocollection.SearchIndexbyAlbumID(this.channel.CurrentAlbumId)].Title + " " + Properties.Resources.SHOW_NO_PHOTO;
                    }
                    else
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.Message = Properties.Resources.SHOW_NO_PHOTO;
                    }

                    break;
            }

            // Starts the message animation for every status after Message is set.
            DigitalFrame.ImageModule.ImageModule.Instance.BeginMessage();
            #endregion

            #region Send msg to Hard ware
            // A zero send2hardware value forwards the status to the device on a new thread: with
            // the shown message when a channel is set, or with an empty string when it is not. Any
            // other value only updates the screen.
            if (this.channel != null && send2hardware == 0)
            {
                GetSendHWmsgThread(status, DigitalFrame.ImageModule.ImageModule.Instance.Message);
            }
            else if (send2hardware == 0)
            {
                GetSendHWmsgThread(status, "");
            }
            #endregion



        }
        #endregion

        /// <summary>
        /// One-shot handler: it stops its own timer first so it does not fire again. It then queues
        /// a reading status for the UI, refreshes plugin and layout state, and notifies the parent
        /// window.
        /// </summary>
        private void OnChangeChannelTimerEvent(object s, ElapsedEventArgs e)
        {
            ChangeChannelTimer.Stop(); //禁止CounterTimer工作
            // The thread only posts SetShowModeDispacher to the dispatcher of
            // channelChangeDispatcherTimer with BeginInvoke, so the show-mode change runs on that
            // dispatcher's thread.
            Thread showModeThread = new Thread(new ParameterizedThreadStart((o) =>
                {
                    this.channelChangeDispatcherTimer.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                }));
            // The hashtable holds one entry: the reading status as key, paired with 0.
            Hashtable showModeStatus = new Hashtable();
            showModeStatus.Add(ShowInfoStatus.SHOW_READING, 0);
            showModeThread.IsBackground = true;
            showModeThread.Start(showModeStatus);
            FindPluginInuse();
            this.CheckLayoutMode();
            // Posts WM_CTRL_MAIN to the parent window. PostMessage returns without waiting for the
            // message to be handled.
            PInvoke.PostMessage(ParentHandle, WMsg.WM_CTRL_MAIN, 0, 0);

        }

        /// <summary>
        /// Same sequence as OnChangeChannelTimerEvent, except that it first hands the channel to
        /// DFSM.SpecifyChannelForPlay.
        /// </summary>
        private void OnSpecifyChannelTimerEvent(object s, ElapsedEventArgs e)
        {
            SpecifyChannelTimer.Stop();
            DFSM.SpecifyChannelForPlay(this.channel);
            Thread showModeThread = new Thread(new ParameterizedThreadStart((o) =>
                {
                    this.channelChangeDispatcherTimer.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                }));
            Hashtable showModeStatus = new Hashtable();
            showModeStatus.Add(ShowInfoStatus.SHOW_READING, 0);
            showModeThread.IsBackground = true;
            showModeThread.Start(showModeStatus);
            FindPluginInuse();
            this.CheckLayoutMode();
            PInvoke.PostMessage(ParentHandle, WMsg.WM_CTRL_MAIN, 0, 0);
        }
        #region 變換模式(檢查硬體狀態)
        /// <summary>
        /// Pushes the physical layout to DFTM, then rebuilds the current photo for the new layout.
        /// It sends the photo to the device if the last send finished, or arms SendRotateToHWTimer
        /// to try again later.
        /// </summary>
        private void OnChangeModeTimerEvent(object s, ElapsedEventArgs e)
        {
            ChangeModeTimer.Stop();
            MainTimer.Stop();
            // MainTimer is stopped before this, so no slide change can run while the layout
            // message is going out.
            SendMsgExToDFTM(SMsg.SEND_PYHSICAL_LAYOUT, this.general, WMsg.WM_CTRL_MAIN, WMsg.WM_DFTM_LAYOUT_EVENT, null, null);
            // A negative now_pic_count means there is no current photo. In that case only the
            // unlock message below is sent.
            if (now_pic_count >= 0)
            {
                GetLayoutImageThread(this.photoinfocollection[now_pic_count].Clone());
                // SendPhotoComplete gates sending to the device: a new image goes out only after
                // the previous send has finished.
                if (SendPhotoComplete)
                {
                    GetSendHWImageThread(this.photoinfocollection[now_pic_count].Clone());
                    // 如果是輪播模式
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {

                        // 開始倒數 3延遲差+2等待
                        MainTimer.Interval = (general.ImageInterval * 1000) + 2000;
                        // The interval adds two seconds to the image interval. An ImageInterval of
                        // 10 gives 12000 ms.
                        MainTimer.Start();
                    }
                }
                else
                {
                    // Stop then Start restarts the retry countdown from zero.
                    SendRotateToHWTimer.Stop();
                    SendRotateToHWTimer.Start();
                }
            }
            // 按鈕解鎖
            SendMsgExToDFTM(UIActionMsg.MGS_GET_MODE_ID_API, null, WMsg.WM_CTRL_MAIN, WMsg.WM_CTRL_MAIN, null, null);
        }
        #endregion
        #region 次要實體裝置是否有會回應
        /// <summary>
        /// Polls SendPhotoComplete. While it is false, the handler restarts its own timer. Once it
        /// is true, the current photo is sent and in play mode MainTimer is restarted.
        /// </summary>
        private void OnSendRotateToHWTimerEvent(object s, ElapsedEventArgs e)
        {
            MainTimer.Stop();
            ResendTimer.Stop();

            SendRotateToHWTimer.Stop();
            // OnSendPictureTimeoutTimerEvent can set this flag to true, so this polling does not
            // wait forever for a device that never answers.
            if (SendPhotoComplete)
            {
                GetSendHWImageThread(this.photoinfocollection[now_pic_count].Clone());

                // 如果是輪播模式
                if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                {
                    // 開始倒數 3延遲差+2等待
                    MainTimer.Interval = (general.ImageInterval * 1000) + 2000;
                    MainTimer.Start();
                }
            }
            else
            {
                // The timer stopped above is restarted here to poll again.
                SendRotateToHWTimer.Start();
            }
        }
        #endregion
        #region 主實體裝置是否有回應
        /// <summary>
        /// Rebuilds the layout image for the current photo and starts a background rotation thread
        /// for it. In play mode it then restarts MainTimer with the extended interval.
        /// </summary>
        private void OnSendRotateTimerEvent(object s, ElapsedEventArgs e)
        {
            MainTimer.Stop();
            ResendTimer.Stop();

            #region 換訊息
            // The layout image is rebuilt from a Clone of the current photo before the rotation
            // thread starts.
            GetLayoutImageThread(this.photoinfocollection[now_pic_count].Clone());
            #endregion
            #region 送貨成功則從新組合Byte並送出
            // The rotation runs on a background thread, so it does not keep the process alive on
            // exit.
            Thread ProccessRotate = new Thread(new ParameterizedThreadStart(RoateImageThread));
            ProccessRotate.IsBackground = true;
            ProccessRotate.Start(this.photoinfocollection[now_pic_count].Clone());
            #endregion


            // The timer is stopped only after the rotation thread has started.
            SendRotateTimer.Stop();
            // 如果是輪播模式
            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
            {
                // 開始倒數 3延遲差+2等待
                MainTimer.Interval = (general.ImageInterval * 1000) + 2000;
                MainTimer.Start();
            }
        }
        #endregion
        // 指定下一張圖片播放時間
        private void OnSendPictureTimeoutTimerEvent(object s, ElapsedEventArgs e)
        {
            // When the send timeout fires, the send is treated as complete, which lets the
            // handlers that wait on SendPhotoComplete go on.
            if (!SendPhotoComplete)
            {
                SendPhotoComplete = true;
            }
            SendPictureTimeoutTimer.Stop();
        }
        // 救援最後幾張圖片
        private void OnRescuePhotoTimerTimerEvent(object s, ElapsedEventArgs e)
        {
            // In play mode it restarts fetching only when no channel work is running: the info,
            // main and resend timers are all stopped and the GetPhotoList thread is absent or
            // finished. If photos exist, ResendTimer starts. If the list is empty, MainTimer
            // starts only when plugins are loaded and none matches the channel's PluginGUID.
            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))//如果現在是輪撥模式
            {
                // 需判斷各種情況下
                if (this.channel != null && !ShowInfoTimer.Enabled && !MainTimer.Enabled && !ResendTimer.Enabled && photoinfocollection.Length > 0 && (GetPhotoList == null || GetPhotoList != null && !GetPhotoList.IsAlive))
                {
                    // 如果抓不到新圖而且沒有再跑插件的情況才重新抓圖
                    ResendTimer.Start();
                }
                else if (this.channel != null && !ShowInfoTimer.Enabled && !MainTimer.Enabled && !ResendTimer.Enabled && (GetPhotoList == null || GetPhotoList != null && !GetPhotoList.IsAlive))
                {
                    // ResendTimer停 顯示訊息停 主計時器停 相片為0
                    if (Plugins != null && Plugins.Count > 0 && !Plugins.ContainsKey(this.channel.PluginGUID))
                    {
                        // This branch runs only with an empty photo list, because the branch
                        // before it already handles the case where photos exist.
                        MainTimer.Start(); //啟動CounterTimer開始記時(用來定時Show圖片)
                    }

                }
            }
        }
        // 從網路上拿照片逾時
        private void OnGetPhotoTimeoutEvent(object s, ElapsedEventArgs e)
        {
            // Stops fetching and the slideshow first. Only in play mode is the parent then told to
            // show info.
            ResendTimer.Stop();
            MainTimer.Stop();
            GetPhotoTimeout.Stop();
            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))//如果現在是輪撥模式
            {
                // Error
                PInvoke.PostMessage(ParentHandle, WMsg.WM_CTRL_SHOW_INFO, 0, 0);
            }
        }

        // 送出時Loading
        private void OnSendShowLoadingIconToDeviceTimerEvent(object s, ElapsedEventArgs e)
        {
            // Repeats on every tick while showLoadingIcon is true. The first tick after the flag
            // is cleared stops the timer.
            if (showLoadingIcon)
            {
                // Parses the enum member's name back to its value and sends that integer, as text,
                // as the icon argument.
                SendMsgExToDFTM(SMsg.HW_DISPALY_EXTERNAL_OSD, null, WMsg.WM_CTRL_MAIN, WMsg.WM_DFTM_LAYOUT_EVENT, Convert.ToInt32(Enum.Parse(typeof(DigitalFrame.StructureDefine.OSD_Icon), DigitalFrame.StructureDefine.OSD_Icon.ICON_LOADING.ToString())).ToString(), null);
            }
            else
            {
                SendShowLoadingIconToDeviceTimer.Stop();
            }
        }

        private void OnSendHideIconTimerEvent(object s, ElapsedEventArgs e)
        {
            // One-shot: sends the icon-display command with "0", then stops its own timer.
            SendMsgExToDFTM(SMsg.HW_ENABLE_ICON_DISPLAY, null, WMsg.WM_CTRL_MAIN, WMsg.WM_DFTM_LAYOUT_EVENT, "0", null);
            SendHideIconTimer.Stop();
        }

        private void CancelShowMode(int status)
        {
            // Clears only the given bits. With ShowMode 80 and status 16 the result is 64, and the
            // message and fog are cleared.
            ShowMode &= ~status;
            DigitalFrame.ImageModule.ImageModule.Instance.Message = "";
            DigitalFrame.ImageModule.ImageModule.Instance.FogVisibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Clears the message and hides the fog but leaves ShowMode unchanged.
        /// </summary>
        private void CancelShowMode()
        {
            DigitalFrame.ImageModule.ImageModule.Instance.Message = "";
            DigitalFrame.ImageModule.ImageModule.Instance.FogVisibility = System.Windows.Visibility.Hidden;
        }
        #region NextPicture
        /// <summary>
        /// Moves the buffer window forward if needed. If the photo at pic_count has an empty Id, it
        /// switches the channel to that photo's album and asks DFTM to reload the channel.
        /// Otherwise it posts WM_CTRL_PHOTO_INFORMED straight to the parent.
        /// </summary>
        private void OnNextPictureTimerEvent(object s, ElapsedEventArgs e)
        {
            NextPictureTimer.Stop();
            // The window is collapsed only when the list is larger than buffer_size. With
            // pic_count 12 and end_index 10, start_index and end_index both become 11.
            if (pic_count > end_index && photoinfocollection.Length > buffer_size)
                end_index = start_index = pic_count - 1;
            // A photo with an empty Id leads to an album switch. The DB_GET_CHANNEL reply comes
            // back as WM_CTRL_PHOTO_INFORMED, the same message as the plain path.
            if (pic_count != -1 && photoinfocollection.Length > pic_count && photoinfocollection[pic_count].Id == string.Empty)
            {
                // If a web fetch status exists for this channel, that fetch is marked Cancel.
                // Otherwise the album id is stored in _SpecifyAlbumId.
                if (this.GetWebImageStatus != null && this.GetWebImageStatus.Count > 0 && this.GetWebImageStatus.ContainsKey(channel.CHGUID))
                {
                    this.GetWebImageStatus[channel.CHGUID] = ThreadStatus.Cancel;
                }
                else
                {
                    _SpecifyAlbumId = photoinfocollection[pic_count].AlbumId;
                }
                // The channel's current album is set on both paths before the channel request is
                // sent.
                channel.CurrentAlbumId = photoinfocollection[pic_count].AlbumId;
                SendMsgExToDFTM(SMsg.DB_GET_CHANNEL, channel, WMsg.WM_CTRL_MAIN, WMsg.WM_CTRL_PHOTO_INFORMED, null, null);
            }
            else if (pic_count == -1 && photoinfocollection.Length > 0 && photoinfocollection[0].Id == string.Empty)
            {
                // pic_count -1 is handled by looking at the first photo instead.
                if (this.GetWebImageStatus != null && this.GetWebImageStatus.Count > 0 && this.GetWebImageStatus.ContainsKey(channel.CHGUID))
                {
                    this.GetWebImageStatus[channel.CHGUID] = ThreadStatus.Cancel;
                }
                else
                {
                    _SpecifyAlbumId = photoinfocollection[0].AlbumId;
                }
                channel.CurrentAlbumId = photoinfocollection[0].AlbumId;
                SendMsgExToDFTM(SMsg.DB_GET_CHANNEL, channel, WMsg.WM_CTRL_MAIN, WMsg.WM_CTRL_PHOTO_INFORMED, null, null);
            }
            else
            {
                // No album switch is needed, so the parent is told directly that the photo is
                // ready.
                PInvoke.PostMessage(ParentHandle, WMsg.WM_CTRL_PHOTO_INFORMED, 0, 0);
            }
        }
        #endregion

        #region PrePicture
        /// <summary>
        /// Mirrors OnNextPictureTimerEvent for stepping back. It resets the window when pic_count
        /// falls outside [start_index, end_index), and on an album switch it also moves the window
        /// to pic_count itself.
        /// </summary>
        private void OnPrePictureTimerEvent(object s, ElapsedEventArgs e)
        {
            PrePictureTimer.Stop();
            // 上一張是當前一張還是下一張
            if (pic_count >= end_index || pic_count < start_index)
            {
                // The window changes only when the list is larger than buffer_size.
                if (photoinfocollection.Length > buffer_size)
                {

                    // pic_count 5 gives a window of 4. A pic_count of 0 or -1 gives 0, so the
                    // index never goes below zero.
                    if (pic_count > 0)
                        end_index = start_index = pic_count - 1;
                    else if (pic_count == 0 || pic_count < 0)//因為一開始設定pic_count就是0所以pic_count等於0時是負一張，所以要多加pic_count<0
                        end_index = start_index = 0;
                }
            }
            if (pic_count != -1 && photoinfocollection.Length > pic_count && photoinfocollection[pic_count].Id == string.Empty)
            {
                if (this.GetWebImageStatus != null && this.GetWebImageStatus.Count > 0 && this.GetWebImageStatus.ContainsKey(channel.CHGUID))
                {
                    this.GetWebImageStatus[channel.CHGUID] = ThreadStatus.Cancel;
                }
                else
                {
                    _SpecifyAlbumId = photoinfocollection[pic_count].AlbumId;
                }
                channel.CurrentAlbumId = photoinfocollection[pic_count].AlbumId;
                // Unlike the forward handler, this branch also puts the window on pic_count itself
                // before the reload.
                end_index = start_index = pic_count;
                SendMsgExToDFTM(SMsg.DB_GET_CHANNEL, channel, WMsg.WM_CTRL_MAIN, WMsg.WM_CTRL_PHOTO_INFORMED, null, null);
            }
            else if (pic_count == -1 && photoinfocollection.Length > 0 && photoinfocollection[0].Id == string.Empty)
            {
                if (this.GetWebImageStatus != null && this.GetWebImageStatus.Count > 0 && this.GetWebImageStatus.ContainsKey(channel.CHGUID))
                {
                    this.GetWebImageStatus[channel.CHGUID] = ThreadStatus.Cancel;
                }
                else
                {
                    _SpecifyAlbumId = photoinfocollection[0].AlbumId;
                }
                channel.CurrentAlbumId = photoinfocollection[0].AlbumId;
                SendMsgExToDFTM(SMsg.DB_GET_CHANNEL, channel, WMsg.WM_CTRL_MAIN, WMsg.WM_CTRL_PHOTO_INFORMED, null, null);
            }
            else
            {
                // No empty-Id photo is at the position, so the parent is told directly that the
                // photo is ready.
                PInvoke.PostMessage(ParentHandle, WMsg.WM_CTRL_PHOTO_INFORMED, 0, 0);
            }
        }

        #endregion

        #region CheckChannel
        // 檢查Channel狀態
        private void CheckChannelStatus()
        {
            // With no channels at all it shows the no-setting message. Otherwise it shows the
            // no-channel-chosen message. Both are posted to the ca dispatcher from a background
            // thread.
            if (allchannelinfo.Count == 0)
            {
                // The thread only queues SetShowModeDispacher on ca's dispatcher with BeginInvoke.
                Thread th = new Thread(new ParameterizedThreadStart((o) =>
                    {
                        ca.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                    }));
                Hashtable hts = new Hashtable();
                hts.Add(ShowInfoStatus.SHOW_NO_SETTING_CHANNEL, 0);
                th.IsBackground = true;
                th.Start(hts);
            }
            else
            {
                Thread showModeThread = new Thread(new ParameterizedThreadStart((o) =>
                {
                    ca.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                }));
                Hashtable showModeStatus = new Hashtable();
                showModeStatus.Add(ShowInfoStatus.SHOW_NO_CHOOSED_CHANNEL, 0);
                showModeThread.IsBackground = true;
                showModeThread.Start(showModeStatus);
            }
            // 按鈕解鎖
            SendMsgExToDFTM(UIActionMsg.MSG_CANCEL_READING, null, WMsg.WM_CTRL_MAIN, WMsg.WM_CTRL_PHOTO_INFORMED, null, null);
            // Clearing this flag makes the loading-icon timer stop on its next tick.
            showLoadingIcon = false;
        }
        #endregion



        #region Thread
        /// <summary>
        /// 主記憶體圖片送去硬體
        /// </summary>
        private void GetSendHWImageThread(PhotoInfo photo)
        {
            // Starts GetSendHWImage on a background thread for the given photo.
            Thread ThreadGetSendhwimage = new Thread(new ParameterizedThreadStart(GetSendHWImage));
            // The apartment state is set to STA before Start, because a thread's apartment can
            // only be chosen before it starts.
            ThreadGetSendhwimage.ApartmentState = ApartmentState.STA;
            ThreadGetSendhwimage.IsBackground = true;
            ThreadGetSendhwimage.Start(photo);

        }

        /// <summary>
        /// 送訊息給硬體方法啟動執行個體
        /// </summary>
        /// <param name="msg"></param>
        private void GetSendHWmsgThread(int msg, string data)
        {
            // SendMSGtoHardWare receives one hashtable that pairs the status with its text.
            Thread ThreadSentTOWH = new Thread(new ParameterizedThreadStart(SendMSGtoHardWare));
            ThreadSentTOWH.IsBackground = true;
            Hashtable hashtable = new Hashtable();
            // Only one pair is added, so each call sends one status and one text to the device.
            hashtable.Add(msg, data);
            ThreadSentTOWH.Start(hashtable);
        }
        #endregion
        #endregion
    }
}
