/*
 * Central controller of the frame: a Windows Forms window that holds the current channel, its
 * photo buffer and the slideshow timers, and turns window messages into actions. The constructor
 * picks a JPEG encoder at quality 95, loads settings from the "data" folder beside the executable,
 * wires the timer handlers and loads plug-in tables from separate DFPluginModule instances.
 * GetServerHandle must run before any outgoing message is sent, because it supplies the delegates
 * used to reach DFTM and the Analyzer. DefWndProc then reacts to posted messages: it starts the
 * photo-list and web-image threads and, on each picture event, shows the photo at pic_count if it
 * lies inside the start_index..end_index buffer window. It also re-arms MainTimer, ResendTimer and
 * ChannelTimer to drive the next step.
 */
using System;
using System.Collections;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Text;
using System.Timers;
using System.Net.Sockets;
using DigitalFrameServer;
using DigitalFrame.MessageDefine;
using DigitalFrame.HostPluginModule;
using DigitalFrame.ImageModule;
using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;
using DigitalFrame.PluginInterface;
using DigitalFrame.SettingManager;
using DigitalFrame.Properties;

namespace DigitalFrame
{
    public partial class DFControlCenter : Form
    {
        /// <summary>
        /// Cached instance returned by Instance; the constructor is public, so this only guards the
        /// copy handed out through Instance.
        /// </summary>
        private static DFControlCenter _instance;

        /// <summary>
        /// Null until GetServerHandle assigns it; every SendMsgToDFTM and SendMsgExToDFTM call in
        /// this class depends on that call having happened first.
        /// </summary>
        public MessageDefine.SendMsgDelegate SendMsgToDFTM;
        public MessageDefine.SendMsgDelegateEx SendMsgExToDFTM;
        public MessageDefine.ServerDataDelegate ServerDataFromDFTM;

        public static DFControlCenter Instance
        {

            get
            {
                // Created lazily on first access, so the constructor, including its window handle
                // and plug-in loading, runs on whichever thread first reads Instance.
                if (_instance == null)
                {
                    _instance = new DFControlCenter();
                }

                return _instance;
            }
        }


        /// <summary>
        /// Photos of the current buffer; SendPictureEvent indexes it directly with pic_count.
        /// </summary>
        private AlbumInfoCollection albuminfocollection = new AlbumInfoCollection();
        private PhotoInfoCollection photoinfocollection = new PhotoInfoCollection();
        private SimplifyChannelInfoCollection simplechannel = new SimplifyChannelInfoCollection();
        private ChannelInfoCollection allchannelinfo = new ChannelInfoCollection();
        /// <summary>
        /// Channel now playing; several branches test it for null to decide whether anything can be
        /// shown.
        /// </summary>
        private ChannelInfo channel = new ChannelInfo();
        private GeneralSetting general = new GeneralSetting();
        /// <summary>
        /// Cleared once a picture has been handed to the layout and hardware threads.
        /// </summary>
        bool showLoadingIcon;
        private SettingManager.DFSettingManager DFSM;

        /// <summary>
        /// Plug-ins from the shared DFPluginModule.Instance, whose SetChannelInfo and ReplyCHError
        /// events this class subscribes to.
        /// </summary>
        private Hashtable Plugins;

        /// <summary>
        /// Two download tables and one album-list table, each filled from its own new
        /// DFPluginModule, so each is kept apart from Plugins.
        /// </summary>
        private Hashtable DownloadPluginsFirst;
        private Hashtable DownloadPluginsSecond;
        private Hashtable GetAlbumListPlugin;
        private DFPlugin PluginInuse = null;

        /// <summary>
        /// Index of the photo to show next; -1 means no picture event has been handled yet, and
        /// SendPictureEvent raises it to 0.
        /// </summary>
        private int pic_count = -1;
        /// <summary>
        /// Buffer size of 10 photos.
        /// </summary>
        private int buffer_size = 10;
        /// <summary>
        /// Buffer window, with start inclusive and end exclusive: with start_index 0 and end_index
        /// 10, pic_count 3 is shown, while pic_count 10 falls outside and waits for the buffer to
        /// move.
        /// </summary>
        private int end_index = 0;
        private int start_index = 0;
        /// <summary>
        /// Last pic_count for which ChangeImage(true) was requested; SendPictureEvent compares it
        /// to spot a step backwards while the photo list is still loading.
        /// </summary>
        private int now_pic_count = -1;
        /// <summary>
        /// This form's own handle, so messages posted to it come back through DefWndProc.
        /// </summary>
        private IntPtr ParentHandle;

        private int current_album = 0;



        private bool change_album = false;

        /// <summary>
        /// Bit flags: SendPictureEvent ORs NoPictureCanPlay into it, and
        /// ShowInfoStatus.IS_SHOW_PAUSE reads it to stop MainTimer.
        /// </summary>
        private int ShowMode = 0;
        private int PreShowMode = 0;
        private int PreviousShowStatus = 0;

        private bool ChangeChannel;
        private bool RepeatChannel;

        /// <summary>
        /// Worker threads are started from DefWndProc and are only replaced once the previous
        /// thread has stopped.
        /// </summary>
        private Thread GetPhotoList;
        private Thread GetWebImage;

        private DigitalFrameServer.DigitalFrameServer ds;

        private string NextShowString = string.Empty;


        /// <summary>
        /// System.Timers timers without a SynchronizingObject, so their Elapsed handlers run on
        /// thread-pool threads rather than the UI thread.
        /// </summary>
        System.Timers.Timer MainTimer = new System.Timers.Timer();
        System.Timers.Timer ResendTimer = new System.Timers.Timer();
        System.Timers.Timer ChannelTimer = new System.Timers.Timer();
        System.Timers.Timer DownloadTimer = new System.Timers.Timer();
        System.Timers.Timer GetAlbumListTimer = new System.Timers.Timer();
        System.Timers.Timer ChangeChannelTimer = new System.Timers.Timer();
        System.Timers.Timer ChangeModeTimer = new System.Timers.Timer();
        System.Timers.Timer NextPictureTimer = new System.Timers.Timer();
        System.Timers.Timer PrePictureTimer = new System.Timers.Timer();
        System.Timers.Timer SendRotateToHWTimer = new System.Timers.Timer();
        System.Timers.Timer SendRotateTimer = new System.Timers.Timer();
        System.Timers.Timer SendPictureTimeoutTimer = new System.Timers.Timer();
        System.Timers.Timer SpecifyChannelTimer = new System.Timers.Timer();
        System.Timers.Timer RescuePhotoTimer = new System.Timers.Timer();
        System.Timers.Timer GetPhotoTimeout = new System.Timers.Timer();
        System.Timers.Timer SendShowLoadingIconToDeviceTimer = new System.Timers.Timer();
        System.Timers.Timer SendHideIconTimer = new System.Timers.Timer();
        System.Timers.Timer RetryTimer = new System.Timers.Timer();
        System.Timers.Timer ShowInfoTimer = new System.Timers.Timer();

        #region download
        /// <summary>
        /// Download bookkeeping; the hashtables hold per-thread status values such as
        /// ThreadStatus.Cancel, keyed by thread name.
        /// </summary>
        private ChannelInfoCollection DownloadList = new ChannelInfoCollection();
        private Hashtable DownloadHash = new Hashtable();

        private Hashtable SuspendDownloadList = new Hashtable();
        private Hashtable DownloadThreadStatus = new Hashtable();
        private Hashtable GetPhotolistStatus = new Hashtable();
        private Hashtable GetWebImageStatus = new Hashtable();

        private ChannelInfoCollection ResumeDownloadList = new ChannelInfoCollection();

        private int _download_index = 0;
        /// <summary>
        /// Limit of two concurrent downloads, matching the two download plug-in tables registered
        /// in PluginOcupy.
        /// </summary>
        private int MAX_ALLOW_DOWNLOAD_THREAD = 2;
        #endregion


        private string _SpecifyAlbumId = string.Empty;
        private string _SpecifyPhotoId = string.Empty;

        private bool CheckPlaying = false;
        private bool _PreviousPhoto = false;
        private int _NextPicCount = 0;

        private bool _NextPicture = false;

        private int _getalbumlist_index = 0;
        private List<Hashtable> GetAlbumListHashList = new List<Hashtable>();


        private bool SendRotateToHW = false;

        /// <summary>
        /// Maps each download plug-in table to an occupant string; both start as empty strings in
        /// the constructor.
        /// </summary>
        private Hashtable PluginOcupy = new Hashtable();

        #region AvatarData
        private bool avatar_flag = false;
        #endregion

        /// <summary>
        /// JPEG encoder found in the constructor; it stays null if the system lists no encoder with
        /// MIME type image/jpeg.
        /// </summary>
        private ImageCodecInfo m_imagecodec;
        /// <summary>
        /// The parameterless EncoderParameters holds one slot, which the constructor fills with
        /// quality 95.
        /// </summary>
        private EncoderParameters m_imagequality = new EncoderParameters();


        /// <summary>
        /// DispatcherTimers created with no dispatcher take Dispatcher.CurrentDispatcher, so each
        /// is bound to the thread that builds this form; ShowImageTimer's dispatcher is used to
        /// marshal ShowImage onto that thread.
        /// </summary>
        DispatcherTimer ShowImageTimer = new DispatcherTimer();
        DispatcherTimer ChangeGalleryLocation = new DispatcherTimer();
        DispatcherTimer spcifychreading = new DispatcherTimer();
        DispatcherTimer channelChangeDispatcherTimer = new DispatcherTimer();
        DispatcherTimer modelayout = new DispatcherTimer();
        DispatcherTimer ca = new DispatcherTimer();
        DispatcherTimer cancellayout = new DispatcherTimer();
        DispatcherTimer layout = new DispatcherTimer();

        public DFControlCenter()
        {
            // Takes the first encoder reporting image/jpeg and stops searching.
            foreach (ImageCodecInfo icf in ImageCodecInfo.GetImageEncoders())
            {
                if (icf.MimeType == "image/jpeg")
                {
                    m_imagecodec = icf;
                    break;
                }
            }
            m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)95);
            // Settings live in a "data" folder next to the running executable, for example
            // C:\App\app.exe gives C:\App\data.
            string pathname = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            pathname = Path.GetDirectoryName(pathname) + "\\data";
            DFSM = new SettingManager.DFSettingManager(pathname);


            MainTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            ResendTimer.Elapsed += new ElapsedEventHandler(OnResendTimedEvent);
            ChannelTimer.Elapsed += new ElapsedEventHandler(OnChannelTimer_Elapsed);
            ChangeChannelTimer.Elapsed += new ElapsedEventHandler(OnChangeChannelTimerEvent);
            SpecifyChannelTimer.Elapsed += new ElapsedEventHandler(OnSpecifyChannelTimerEvent);
            ChangeModeTimer.Elapsed += new ElapsedEventHandler(OnChangeModeTimerEvent);
            NextPictureTimer.Elapsed += new ElapsedEventHandler(OnNextPictureTimerEvent);
            PrePictureTimer.Elapsed += new ElapsedEventHandler(OnPrePictureTimerEvent);
            SendRotateToHWTimer.Elapsed += new ElapsedEventHandler(OnSendRotateToHWTimerEvent);
            SendRotateTimer.Elapsed += new ElapsedEventHandler(OnSendRotateTimerEvent);
            SendPictureTimeoutTimer.Elapsed += new ElapsedEventHandler(OnSendPictureTimeoutTimerEvent);
            RescuePhotoTimer.Elapsed += new ElapsedEventHandler(OnRescuePhotoTimerTimerEvent);
            GetPhotoTimeout.Elapsed += new ElapsedEventHandler(OnGetPhotoTimeoutEvent);
            SendShowLoadingIconToDeviceTimer.Elapsed += new ElapsedEventHandler(OnSendShowLoadingIconToDeviceTimerEvent);
            SendHideIconTimer.Elapsed += new ElapsedEventHandler(OnSendHideIconTimerEvent);


            // Intervals are in milliseconds: RescuePhotoTimer runs every 2 minutes,
            // GetPhotoTimeout every 4 minutes, and SendPictureTimeoutTimer and ShowInfoTimer every
            // 6 seconds. MainTimer and ChannelTimer get their intervals later, in
            // SendPictureEvent.
            SpecifyChannelTimer.Interval = 700;
            ChangeChannelTimer.Interval = 500;
            ChangeModeTimer.Interval = 300;
            NextPictureTimer.Interval = 500;
            PrePictureTimer.Interval = 1000;
            SendRotateToHWTimer.Interval = 500;
            SendRotateTimer.Interval = 500;
            SendPictureTimeoutTimer.Interval = 6000;
            RescuePhotoTimer.Interval = 120000;
            GetPhotoTimeout.Interval = 240000;
            SendShowLoadingIconToDeviceTimer.Interval = 1000;
            SendHideIconTimer.Interval = 1000;

            DownloadTimer.Elapsed += new ElapsedEventHandler(OnDownloadTimerEvent);

            GetAlbumListTimer.Elapsed += new ElapsedEventHandler(OnGetAlbumListTimerEvent);
            RetryTimer.Elapsed += new ElapsedEventHandler(OnRetryTimedEvent);
            ShowInfoTimer.Elapsed += new ElapsedEventHandler(OnShowInfoTimedEvent);
            ShowInfoTimer.Interval = 6000;

            // Must come before the culture line, which reads general.Language from the loaded
            // settings.
            DFSM.GetGeneralSetting(ref general);
            Properties.Resources.Culture = new System.Globalization.CultureInfo(general.Language);


            // Reading Handle creates the window handle if it does not exist yet, which PostMessage
            // needs as a target.
            ParentHandle = this.Handle;

            // Server object whose handle GetServerHandle returns to the caller.
            ds = new DigitalFrameServer.DigitalFrameServer();

            Plugins = DFPluginModule.Instance.GetAllPlugIn();

          

            DownloadPluginsFirst = new DFPluginModule().GetAllPlugIn();
            DownloadPluginsSecond = new DFPluginModule().GetAllPlugIn();
            GetAlbumListPlugin = new DFPluginModule().GetAllPlugIn();

            // Only the two download tables are tracked for occupancy; GetAlbumListPlugin is not.
            PluginOcupy.Add(DownloadPluginsFirst, string.Empty);
            PluginOcupy.Add(DownloadPluginsSecond, string.Empty);


            // Plug-in callbacks arrive through the shared module instance only, not through the
            // three tables created above.
            DFPluginModule.Instance.SetChannelInfo += new DFPluginModule.PluginSetData(PluginSetData);
            DFPluginModule.Instance.ReplyCHError += new DFPluginModule.PluginReplyError(PluginReplyError);


            foreach (DictionaryEntry de in Plugins)
            {
                DFPlugin df = (DFPlugin)de.Value;
            }
            // Static event, so every DFControlCenter created subscribes again and each one's
            // callbackfin runs when a transition finishes.
            ImageModule.ImageModule.Callbacktrans += new ImageModule.ImageModule.CallBackFinishTransition(callbackfin);
        }

        ~DFControlCenter()
        {
        }

        #region GetServerHandle
        /// <summary>
        /// Stores the three delegates here and also hands them to the DigitalFrameServer, so both
        /// objects talk to DFTM through the same callbacks; the server's window handle is returned.
        /// </summary>
        public IntPtr GetServerHandle(MessageDefine.SendMsgDelegate initSendMsgToDFTM, MessageDefine.SendMsgDelegateEx initSendMsgExToDFTM, MessageDefine.ServerDataDelegate initServerDataFromDFTM)
        {
            this.SendMsgToDFTM = initSendMsgToDFTM;
            this.SendMsgExToDFTM = initSendMsgExToDFTM;
            this.ServerDataFromDFTM = initServerDataFromDFTM;

            ds.SendMsgToDFTM = initSendMsgToDFTM;
            ds.SendMsgExToDFTM = initSendMsgExToDFTM;
            ds.ServerDataFromDFTM = initServerDataFromDFTM;

            return ds.Handle;

        }
        #endregion

        /// <summary>
        /// Runs when ImageModule finishes a transition and asks the Analyzer to set up the next
        /// transition.
        /// </summary>
        private void callbackfin()
        {
            SendMsgExToDFTM(_ControlCenterMessage.InittonexttransitionDispacher, null, _MessageSource.ControlCenter, _MessageSource.Analyzer, null, null);
        }


        #region CallbackFunctions

        /// <summary>
        /// Handles channel data from a plug-in in two ways. A channel that already has a CHGUID is
        /// sent as a playlist change and a channel reference. A channel without one is registered
        /// as new: it gets an id, GUIDs and a mode number, is saved through DFSM, and the cached
        /// channel list is reloaded.
        /// </summary>
        private void PluginSetData(DFPlugin pl, ChannelInfo ch)
        {
            if ((ch.CHGUID != null) && (ch.CHGUID != string.Empty))
            {
                Hashtable ht = new Hashtable();
                // Keyed by the first playlist entry, so general.PlaylistCollection must hold at
                // least one item.
                ht.Add(general.PlaylistCollection[0], ch);



                // AlbumAccount, AlbumId and AlbumPwd are parallel lists; a channel with no albums
                // gets one default album whose id is its own CHGUID, which keeps the three lists
                // the same length.
                if (ch.AlbumId.Count == 0)
                {
                    ch.AlbumAccount.Add(ch.Resource.ToString());
                    ch.AlbumId.Add(ch.CHGUID);
                    ch.AlbumPwd.Add("");

                }


                SendMsgToDFTM(_ControlCenterMessage.ChangePlaylist, ht);
                SendMsgExToDFTM(_ControlCenterMessage.ReferenceChannelInfoDispacher, ch, _MessageSource.ControlCenter, _MessageSource.Analyzer, null, null);
            }
            else
            {
                int ChannelCount = allchannelinfo.Count;
                // Id is count plus one, so with 4 stored channels the new one gets Id 5.
                ch.Id = ChannelCount + 1;
                ch.PluginGUID = pl.PluginGUID;
                // Lowercase new GUID, which the first branch then treats as the mark of a known
                // channel.
                ch.CHGUID = Guid.NewGuid().ToString().ToLower();
                ch.ModeNumber = pl.getModeNumber();
                ch.Choosed.Add("0", "1");


                if (ch.AlbumId.Count == 0)
                {
                    ch.AlbumAccount.Add(ch.Resource.ToString());
                    ch.AlbumId.Add(ch.CHGUID);
                    ch.AlbumPwd.Add("");
                }


                DFSM.SetChannelInfo(ch);
                SendMsgExToDFTM(_ControlCenterMessage.ReferenceChannelInfoDispacher, ch, _MessageSource.ControlCenter, _MessageSource.Analyzer, null, null);
                // Reloads after saving so allchannelinfo includes the new channel.
                DFSM.GetAllChannelInfo(ref allchannelinfo);
                // Nothing is playing yet, so the form is told through its own message queue that
                // playback can begin.
                if (channel == null)
                {
                    GeneralFunction.DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle, PluginMessage.PluginNotReplyButCanPlay, 0, 0);
                }
            }
        }

        private void PluginReplyError(DFPlugin pl, int error)
        {
            // The plug-in's error code travels as wParam of DownLoadException.
            GeneralFunction.DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle, PluginMessage.DownLoadException, error, 0);
        }
        #endregion



        private void ShowImageDispacher()
        {
            // The background thread does no work itself; it only queues ShowImage asynchronously
            // on ShowImageTimer's dispatcher.
            new Thread(() =>
            {
                ShowImageTimer.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new UIAction(ShowImage));
            }) { IsBackground = true }.Start();
        }
        /// <summary>
        /// While false, SendPictureEvent shows nothing; it restarts ResendTimer to try again and
        /// starts the 6-second SendPictureTimeoutTimer if that is not already running.
        /// </summary>
        private bool SendPhotoComplete = true;

        /// <summary>
        /// Custom messages posted to this form land here; every case ends in base.DefWndProc unless
        /// it returns early.
        /// </summary>
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case _ControlCenterMessage.SendErrorCodeToDFTM:
                    // Forwards the error code from wParam to DFTM unchanged.
                    SendMsg(m.Msg,
                        (int)m.WParam,
                        null, null, null, null);
                    break;
                case _ControlCenterMessage.PluginNotReplyButCanPlay:
                    // Marks the buffer as started before reporting that no picture can play.
                    pic_count = 0;
                    SendMsg(_ControlCenterMessage.NoPictureCanPlayResultDispacher, null, null, null, null, null);
                    break;
                case _ControlCenterMessage.HadReadExternalMessage:

                    // wParam and lParam point to strings; only the exact text "True"
                    // (Boolean.TrueString) counts as downloaded, so "true" reads as false.
                    string chguid = Marshal.PtrToStringAuto(m.WParam);
                    string had = Marshal.PtrToStringAuto(m.LParam);
                    bool downloaded = false;
                    if (had == Boolean.TrueString)
                        downloaded = true;
                    SimplifyChannelInfo sc = new SimplifyChannelInfo();
                    sc.CHGUID = chguid;
                    sc.Downloaded = downloaded;
                    SendMsg(_ControlCenterMessage.ReelectExternalMessageDispacher, sc, null, null, null, null);
                    break;

                case _ControlCenterMessage.ShowNext:
                    if (channel != null)
                    {

                        // Only one photo-list thread runs at a time; while one is still alive, the
                        // ShowNext message is ignored.
                        if (GetPhotoList == null)
                        {
                            GetPhotoList = new Thread(new ParameterizedThreadStart(GetPhotoListThread));
                            GetPhotoList.Name = Guid.NewGuid().ToString();
                            GetPhotoList.IsBackground = true;
                            GetPhotoList.ApartmentState = ApartmentState.STA;
                            // The thread gets a clone of channel so later changes to the field do
                            // not affect a list already being fetched.
                            GetPhotoList.Start(channel.Clone());
                        }
                        else if (!GetPhotoList.IsAlive && GetPhotoList.ThreadState == System.Threading.ThreadState.Stopped)
                        {
                            GetPhotoList = new Thread(new ParameterizedThreadStart(GetPhotoListThread));
                            GetPhotoList.IsBackground = true;
                            GetPhotoList.ApartmentState = ApartmentState.STA;
                            GetPhotoList.Name = Guid.NewGuid().ToString();
                            GetPhotoList.Start(channel.Clone());
                        }
                    }

                    break;
                case _ControlCenterMessage.AddDownloadCount:
                    // wParam carries the channel identifier handed to the web-image thread.
                    string GetChannel = Marshal.PtrToStringAuto(m.WParam);
                    // Returns without calling base.DefWndProc whenever a web-image thread object
                    // exists.
                    if (GetWebImage != null)
                        return;
                    // Before the first picture, a window left over from earlier is reset to empty,
                    // with start and end both 0.
                    if (pic_count == -1 && end_index > 0)
                        start_index = end_index = 0;

                    if (GetWebImage != null && GetWebImage.IsAlive)
                    {
                        if (GetWebImage.Name != GetChannel)
                        {
                            if (GetWebImageStatus.ContainsKey(GetWebImage.Name))
                                GetWebImageStatus[GetWebImage.Name] = ThreadStatus.Cancel;
                            GetWebImage = null;
                        }
                    }
                    if (GetWebImage == null)
                    {
                        // The thread name is a fresh GUID; GetWebImageStatus is keyed by this
                        // name.
                        GetWebImage = new Thread(new ParameterizedThreadStart(GetWebImageThread));
                        GetWebImage.IsBackground = true;
                        GetWebImage.Name = Guid.NewGuid().ToString();
                        GetWebImage.ApartmentState = ApartmentState.STA;
                        GetWebImage.Start(GetChannel);
                    }
                    else if (!GetWebImage.IsAlive && GetWebImage.ThreadState == System.Threading.ThreadState.Stopped)
                    {
                        GetWebImage = new Thread(new ParameterizedThreadStart(GetWebImageThread));
                        GetWebImage.IsBackground = true;
                        GetWebImage.Name = Guid.NewGuid().ToString();
                        GetWebImage.ApartmentState = ApartmentState.STA;
                        GetWebImage.Start(GetChannel);
                    }

                    break;
                case _ControlCenterMessage.SendPictureEvent:
                    // Both timers are stopped first so each branch below restarts the one it
                    // needs.
                    MainTimer.Stop();
                    ResendTimer.Stop();
                    if (pic_count == -1)
                        pic_count = 0;
                    if (!SendPhotoComplete)
                    {
                        MainTimer.Stop();
                        ResendTimer.Stop();
                        ResendTimer.Start();
                        if (!SendPictureTimeoutTimer.Enabled)
                            SendPictureTimeoutTimer.Start();
                        return;
                    }
                    // Shows only while pic_count is inside the buffer window and the window is not
                    // empty.
                    if (channel != null && pic_count < end_index && pic_count >= start_index && end_index != 0)
                    {
                        if (photoinfocollection.Length > 0)
                        {

                            // A downloaded channel whose file exists is shown from disk; otherwise
                            // the photo's in-memory bytes are used.
                            if (channel.Downloaded && GeneralFunction.DFGeneralFunction.CheckImageExist(photoinfocollection[pic_count].SavePath))
                            {
                                // An album found with zero photos sets NoPictureCanPlay and
                                // returns with both timers still stopped.
                                int albumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                                if ((albumindex != -1) && (albuminfocollection[albumindex].PhotoCount == 0))
                                {
                                    ShowMode |= _ShowMessageCode.NoPictureCanPlay;
                                    GeneralFunction.DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle, _ControlCenterMessage.NoPictureCanPlayMessage, _ShowMessageCode.NoPictureCanPlay, 0);
                                    return;
                                }
                                SendMsgExToDFTM(_ControlCenterMessage.SetImageLayoutDispacher, null, _MessageSource.ControlCenter, _MessageSource.Analyzer, null, null);
                                // Layout and hardware threads each get their own clone of the
                                // photo.
                                GetLayoutImageThread(photoinfocollection[pic_count].Clone());

                                GetSendHWImageThread(photoinfocollection[pic_count].Clone());
                                showLoadingIcon = false;
                                if (this.GetPhotoTimeout.Enabled)
                                    GetPhotoTimeout.Stop();
                                // The display time includes any transition: ImageInterval 10 with
                                // TransitionDuration 2 gives 12000 ms, and 10000 ms with no
                                // transition.
                                MainTimer.Interval = general.ImageInterval * 1000;
                                if (ImageModule.ImageModule.Instance.TransitionEffect != TransitionEffect.NONE)
                                { 
                                  MainTimer.Interval=((int)ImageModule.ImageModule.Instance.TransitionDuration+general.ImageInterval)*1000;
                                }
                                if (!MainTimer.Enabled)
                                {
                                    MainTimer.Start();
                                }
                                if (pic_count >= 0 && general.ChannelInterval > 0 && general.ChannelRepeat)
                                {
                                    // Armed only when not already running, so the channel period
                                    // is timed from the first picture shown and not reset by each
                                    // later picture; a ChannelInterval of 5 gives 300000 ms.
                                    if (!ChannelTimer.Enabled)
                                    {
                                        ChangeChannel = false;
                                        ChannelTimer.Interval = general.ChannelInterval * 60000;
                                        ChannelTimer.Stop();
                                        ChannelTimer.Start();
                                    }
                                }
                            }
                            else
                            {


                                // Falls back to the photo's Bmp bytes when the file is not used,
                                // and shows it only if some bytes have arrived.
                                if (photoinfocollection[pic_count].Bmp != null && photoinfocollection[pic_count].Bmp.Length != 0)
                                {


                                    int albumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                                    if ((albumindex != -1) && (albuminfocollection[albumindex].PhotoCount == 0))
                                    {
                                        ShowMode |= _ShowMessageCode.NoPictureCanPlay;
                                        GeneralFunction.DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle,
                                            _ControlCenterMessage.NoPictureCanPlayMessage,
                                            _ShowMessageCode.NoPictureCanPlay, 0);
                                        return;
                                    }
                                    // Keeps channel.CurrentAlbumId in step with the album of the
                                    // shown photo before the channel is sent to the Analyzer.
                                    if (channel.CurrentAlbumId != photoinfocollection[pic_count].AlbumId)
                                        channel.CurrentAlbumId = photoinfocollection[pic_count].AlbumId;
                                    SendMsgExToDFTM(_ControlCenterMessage.ReferenceChannel, channel, _MessageSource.ControlCenter, _MessageSource.Analyzer, null, null);
                                    GetLayoutImageThread(photoinfocollection[pic_count].Clone());


                                    GetSendHWImageThread(photoinfocollection[pic_count].Clone());
                                    showLoadingIcon = false;
                                    if (this.GetPhotoTimeout.Enabled)
                                        GetPhotoTimeout.Stop();


                                    SendMsgExToDFTM(_ControlCenterMessage.SetImageLayoutDispacher, null, _MessageSource.ControlCenter, _MessageSource.Analyzer, null, null);
                                    MainTimer.Interval = general.ImageInterval * 1000;
                                    if (ImageModule.ImageModule.Instance.TransitionEffect != TransitionEffect.NONE)
                                    { 
                                      MainTimer.Interval=((int)ImageModule.ImageModule.Instance.TransitionDuration+general.ImageInterval)*1000;
                                    }
                                    if (!MainTimer.Enabled)
                                    {
                                        MainTimer.Start();
                                        ResendTimer.Stop();
                                    }
                                    // This branch arms ChannelTimer only on the first picture,
                                    // with the interval taken from ChannelInterval in minutes.
                                    if (pic_count == 0 && general.ChannelInterval > 0 && general.ChannelRepeat)
                                    {
                                        if (!ChannelTimer.Enabled)
                                        {
                                            ChangeChannel = false;
                                            ChannelTimer.Interval = general.ChannelInterval * 60000;
                                            ChannelTimer.Stop();
                                            ChannelTimer.Start();
                                        }
                                    }

                                }
                                else
                                {
                                    // The photo's data has not arrived yet; at or before a
                                    // non-zero window start, the picture is retried after
                                    // ResendTimer.
                                    if (pic_count <= start_index && start_index != 0)
                                        ResendTimer.Start();
                                    else
                                    {
                                        // pic_count has moved back below the last requested photo
                                        // while the list is still loading, so the window collapses
                                        // to an empty one at pic_count (for example now_pic_count
                                        // 7 and pic_count 3 give start and end 3) and a retry is
                                        // scheduled.
                                        if (now_pic_count > pic_count && GetPhotoList.IsAlive)
                                        {
                                            end_index = start_index = pic_count;

                                            ResendTimer.Start();
                                            return;
                                        }

                                        // Remembers which index was requested before asking
                                        // ChangeImage to fetch it.
                                        now_pic_count = pic_count;
                                        ChangeImage(true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The buffer has an end but no photos yet; before the first picture
                            // MainTimer keeps ticking, otherwise ResendTimer retries.
                            if (end_index > 0 && pic_count == -1)
                            {
                                MainTimer.Start();
                            }
                            else
                            {
                                ResendTimer.Start();
                            }
                        }

                    }
                    else if (end_index > 0 && pic_count == -1)
                    {
                        // Outside the window before the first picture, MainTimer keeps ticking.
                        MainTimer.Start();
                    }
                    else
                    {
                        // Outside the window: no channel stops the slideshow, and an empty
                        // collection keeps MainTimer ticking.
                        if (channel == null)
                            MainTimer.Stop();
                        else if (photoinfocollection.Count == 0)
                        {
                            MainTimer.Start();
                        }
                        else
                        {
                            // An index past the collection's end with an empty album reports
                            // NoPictureCanPlay; the break skips the pause check below but still
                            // reaches base.DefWndProc.
                            if (pic_count >= photoinfocollection.Length)
                            {
                                int albumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                                if ((albumindex != -1) && (albuminfocollection[albumindex].PhotoCount == 0))
                                {
                                    ShowMode |= _ShowMessageCode.NoPictureCanPlay;
                                    GeneralFunction.DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle, _ControlCenterMessage.NoPictureCanPlayMessage, _ShowMessageCode.NoPictureCanPlay, 0);
                                    break;
                                }
                            }
                            else
                            {
                                // The index lies within the collection but outside the buffer
                                // window, so the picture is retried after ResendTimer.
                                System.Console.WriteLine("resend timer!");
                                MainTimer.Stop();
                                ResendTimer.Start();
                            }
                        }

                    }
                    // A pause overrides any branch above that started MainTimer.
                    if (ShowInfoStatus.Instance.IS_SHOW_PAUSE(ShowMode))
                        MainTimer.Stop();
                    break;
                case 33024 + 32: // the number DFControlCenter.RotateAndChangeImage.cs posts its show modes with
                case _ControlCenterMessage.SendShowMode:
                    // showmsg is created on the thread handling the message, so its Dispatcher is
                    // that thread's; the background thread only queues SetShowModeDispacher there.
                    DispatcherTimer showmsg = new DispatcherTimer();
                    Thread showthread = new Thread((o) =>
                    {
                        showmsg.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                    });
                    Hashtable ht = new Hashtable();
                    // The mode pair is passed as a single-entry Hashtable keyed by wParam, with
                    // lParam as the value.
                    ht.Add((int)m.WParam, (int)m.LParam);
                    showthread.IsBackground = true;
                    showthread.Start(ht);
                    break;
                // Both messages are forwarded as MSG_MOVE_NEXT_CHANNEL through SendMsg.
                case CCMessageDefine.MSG_CHANGE_NEXT_CHANNEL:
                case UIActionMsg.MSG_MOVE_NEXT_CHANNEL: // DFControlCenter.PhotoListThread.cs posts it when the HD plug-in is missing
                    SendMsg(UIActionMsg.MSG_MOVE_NEXT_CHANNEL, null, null, null, null, null);
                    break;
                case _ControlCenterMessage.ReDownload:
                    


                    break;
            }

            // Reached by every message not returned from above, including those this switch does
            // not handle.
            base.DefWndProc(ref m);
        }

    }
}
