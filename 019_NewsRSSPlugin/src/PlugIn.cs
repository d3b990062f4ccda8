/*
 * Turns an RSS feed into framed photo pages for the host. GetPhotoList is reached through
 * RetrievePhotoList and GetAllPhotos. It parses the feed and caches the channel's logo and title
 * by channel GUID. It then builds one PhotoInfo per item image, or one image-less entry for an
 * item without images, each with an id, a save path and an "n/total" indicator. RetrievePhoto
 * downloads an entry's image and renders it with the cached logo and title into a landscape page.
 * ProcessPhoto re-renders the same entry as a portrait page from the bytes RetrievePhoto kept, and
 * rotates it. Both render paths lock m_layout and run the render on m_renderDispacher's dispatcher
 * through a helper thread, then wait until the callback leaves the page in LayoutMS; status codes
 * other than 33024 go to the host as errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System.Web;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Collections;
using System.Windows.Threading;
using System.Text.RegularExpressions;


namespace NewsRSSPlugin
{
    /// <summary>
    /// Plugin object the host drives through DFPlugin. It keeps per-instance caches (logos, titles,
    /// recently seen channel GUIDs) and shared render state, so the two layout paths on one
    /// instance take turns through the m_layout lock.
    /// </summary>
    class PlugIn:DFPlugin
    {
        /// <summary>
        /// Signature used to marshal RenderLayout and RenderProcessLayout onto the dispatcher, with
        /// the RSSLayoutInfo passed as the single object argument.
        /// </summary>
        private delegate void ParamUIAction(object o);
        private delegate void UIAction();
        private string m_strName;
        private DigitalFrame.PluginInterface.DFPluginHost m_Host;
        private DigitalFrame.PluginInterface.DFPlugin m_Plugin;
        /// <summary>
        /// Plugin reference passed back to the host in every ReplyChannelError call; it is assigned
        /// from outside, and error replies carry whatever was set here.
        /// </summary>
        public DigitalFrame.PluginInterface.DFPlugin customer
        {
            set { m_Plugin = value; }
            get { return m_Plugin; }
        }
        public string DllName
        {
            get { return m_strName; }
        }
        public DigitalFrame.PluginInterface.DFPluginHost Host
        {
            get { return m_Host; }
            set { m_Host = value; }
        }
        public string PluginGUID
        {
            get { return pluginguid; }
        }
        public string Description
        {
            get { return m_description; }
        }
        /// <summary>
        /// Receives the property-by-property copy made by SetChannelData; the object itself is
        /// created once with the plugin.
        /// </summary>
        private ChannelInfo m_ChannelInfo = new ChannelInfo();
        private System.Collections.Hashtable m_customizeddata = new Hashtable();
        private string pluginguid;
        private string m_description;
        /// <summary>
        /// Shared result collection that RetrieveAlbumList clears and refills on each call, so
        /// callers get the same object back every time and its contents change on the next call.
        /// </summary>
        private AlbumInfoCollection m_albumcollection = new AlbumInfoCollection();
        /// <summary>
        /// Shared result collection for RetrievePhotoList; it also serves as the lock object while
        /// it is cleared and refilled.
        /// </summary>
        private PhotoInfoCollection m_photocollection = new PhotoInfoCollection();
        /// <summary>
        /// Completion flag as well as thread handle: it is set before the render thread starts and
        /// reset to null by RenderLayout, and RetrievePhoto busy-waits on it becoming null.
        /// </summary>
        private Thread m_getLayoutThread;
        /// <summary>
        /// Same role as m_getLayoutThread for the portrait path, reset by RenderProcessLayout and
        /// awaited by ProcessPhoto.
        /// </summary>
        private Thread m_processLayoutThread;
        /// <summary>
        /// Page renderer, also used as the lock object for both render paths; it is cleared after
        /// each page so the next render starts empty.
        /// </summary>
        private RSSLayout m_layout = new RSSLayout();
        /// <summary>
        /// Channel logos (frozen BitmapImage) keyed by CHGUID, filled by saveLogo and read when
        /// building layout info for a page.
        /// </summary>
        private System.Collections.Hashtable m_channelLogo = new System.Collections.Hashtable();
        /// <summary>
        /// Trimmed channel titles keyed by CHGUID, written in GetPhotoList and read when building
        /// layout info; entries are evicted together with the logo of the same GUID.
        /// </summary>
        private System.Collections.Hashtable m_channelTitle = new System.Collections.Hashtable();
        /// <summary>
        /// Only its Dispatcher is used. A DispatcherTimer takes the dispatcher of the thread that
        /// created it, so all renders run on the thread that constructed this plugin.
        /// </summary>
        private DispatcherTimer m_renderDispacher = new DispatcherTimer();
        /// <summary>
        /// Feed parser, replaced by a new instance on every GetPhotoList and SavePhoto call.
        /// </summary>
        private RSSParser.RSSParser m_rss;
        /// <summary>
        /// Channel GUIDs in the order first seen. When an addition brings the count to four, the
        /// oldest GUID and its cached logo and title are dropped, so after each GetPhotoList at
        /// most three remain.
        /// </summary>
        private List<string> m_channelGUID = new List<string>();
        /// <summary>
        /// Receives the rendered page from Render_Dispacher; callers read its bytes once the
        /// matching thread field is null and then dispose it.
        /// </summary>
        private System.IO.MemoryStream LayoutMS = new System.IO.MemoryStream();
        /// <summary>
        /// Illustrations narrower or shorter than this many pixels are left out of the page: a
        /// 40x300 image is dropped, while a 50x50 one is kept.
        /// </summary>
        private int MinimumSize = 50;
        
        /// <summary>
        /// Fixes the name, GUID and description strings that DllName, PluginGUID and Description
        /// expose.
        /// </summary>
        public PlugIn()
        {
            m_strName = "News RSS feed";
            pluginguid = "{60595777-5B25-4924-B892-BCC6BF56B1D3}";
            m_description = "Subscribe News RSS feed.";
        }

        private List<Hashtable> m_hash = new List<Hashtable>();
        /// <summary>
        /// 顯示外掛DIALOG的入口
        /// </summary>
        public void Show(ChannelInfo ch , string language , double startX , double startY)
        {
            // Sets the shared resource culture before opening either dialog so its localized
            // strings follow the requested language. An invalid culture name throws from the
            // CultureInfo constructor here, whereas GetPluginName swallows that error.
            Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            // No channel means a new subscription, so Window1 opens. An existing channel opens
            // NewsRss_Modify preloaded with it. Both are modal and placed at the given screen
            // coordinates.
            if (ch == null)
            {
                Window1 dlg = new Window1();
                dlg.m_plugin = this;
                dlg.m_host = this.Host;
                dlg.Left = startX;
                dlg.Top = startY;
                dlg.ShowDialog();
                return;
            }
            else if (ch != null)
            {                
                NewsRss_Modify dlg = new NewsRss_Modify();
                dlg.setChannel(ch);
                dlg.m_plugin = this;
                dlg.m_host = this.Host;
                dlg.Left = startX;
                dlg.Top = startY;
                dlg.ShowDialog();                
            }
        }

        /// <summary>
        /// 取得AlbumList的入口
        /// </summary>
        /// <param name="ch">頻道資訊</param>
        /// <returns>Album集合</returns>
        public AlbumInfoCollection RetrieveAlbumList(ChannelInfo ch)
        {
            //尋找Album列表
            m_albumcollection.Clear();
            // GetAlbumList appends one placeholder album and returns 33024, so the host is told of
            // an error only if that status changes.
            int iresult = GetAlbumList(ref ch, ref m_albumcollection);
            if (CHECKERROR(iresult))
            {
                m_Host.ReplyChannelError(m_Plugin, iresult);
            }
            return m_albumcollection;
        }
        /// <summary>
        /// 取得PhotoList的入口
        /// </summary>
        /// <param name="ch">頻道資訊</param>
        /// <param name="album">影集資訊</param>
        /// <returns>照片集合</returns>
        public PhotoInfoCollection RetrievePhotoList(ChannelInfo ch, AlbumInfo album)
        { 
            //尋找相簿
            m_photocollection.Clear();
            // The parse works on a clone so it sees a snapshot of the caller's channel; with a
            // null channel a fresh ChannelInfo is passed instead.
            ChannelInfo channelCopy = new ChannelInfo();
            if (ch != null)
            {
                channelCopy = ch.Clone();
            }
            int iresult = 0;
            try
            {
                // Holds the shared collection while it is cleared and refilled. If GetAllPhotos
                // throws, the catch releases the lock and ignores an exit failure; iresult is
                // still 0 then, and since 0 is not 33024 the host is told of the error below.
                Monitor.TryEnter(m_photocollection, Int32.MaxValue);
                m_photocollection.Clear();
                iresult = GetAllPhotos(channelCopy, ref m_photocollection);
                Monitor.Exit(m_photocollection);
            }
            catch (Exception ex)
            {
                try
                {
                    Monitor.Exit(m_photocollection);
                }
                catch (Exception ex1)
                {
                }
                
            }                       
            // Codes such as 33025 (feed parse returned nothing) or 33026 (no channel info) reach
            // the host here.
            if (CHECKERROR(iresult))
            {
                m_Host.ReplyChannelError(m_Plugin, iresult);
            }                                    
            return m_photocollection;
        }
        /// <summary>
        /// 取得一張照片的入口
        /// </summary>
        /// <param name="photo">照片的資訊</param>
        /// <param name="ch">頻道的資訊</param>
        /// <returns>回傳排版後的照片資訊</returns>
        public PhotoInfo RetrievePhoto(ChannelInfo ch, PhotoInfo photo)
        {
            //根據傳進來的ch和photo內容，找到一張photo.
            if (photo == null)
            {
                // A null photo is handed back without any download or render.
                return photo;
            }
            System.Net.HttpWebRequest request = null;
            System.Net.HttpWebResponse response = null;
            BitmapImage source = null;
            // Entries without an image URL skip the download and are rendered text-only, with a
            // null illustration.
            if (photo.WebPath != null && photo.WebPath != string.Empty)
            {
                // Feed URLs can carry HTML entities such as "&amp;", which are decoded before the
                // request is built.
                string photoUrl = HttpUtility.HtmlDecode(photo.WebPath);

                // Up to three attempts. A failed attempt aborts its request and retries. After the
                // third failure response stays null, no image is loaded and the page is rendered
                // without one.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(photoUrl);
                        // Each attempt waits at most 10 seconds, opens a fresh connection, and
                        // sends the image URL itself as Referer.
                        request.Timeout = 10000;
                        request.KeepAlive = false;
                        request.Referer = photoUrl;
                        response = (System.Net.HttpWebResponse)request.GetResponse();
                    }
                    catch (Exception e)
                    {
                        if (request != null)
                        {
                            request.Abort();
                        }
                        response = null;
                        continue;
                    }
                    break;
                }

                if (response != null)
                {
                    // The response is read in 4 KB chunks into memory so the bytes can be both
                    // kept and decoded.
                    using (System.IO.MemoryStream m = new System.IO.MemoryStream())
                    {
                        int rbCount = 0;
                        byte[] tmpB = new byte[4096];
                        while ((rbCount = response.GetResponseStream().Read(tmpB, 0, tmpB.Length)) > 0)
                        {
                            m.Write(tmpB, 0, rbCount);
                        }
                        m.Flush();
                        m.Position = 0;
                        // The raw download is kept in AssistBmp so ProcessPhoto can rebuild the
                        // portrait page later without downloading again.
                        photo.AssistBmp = m.ToArray();
                        Array.Resize<byte>(ref tmpB, 0);

                        response.Close();
                        try
                        {
                            source = new BitmapImage();
                            source.BeginInit();
                            
                            // OnLoad makes EndInit decode the whole image at once, so the stream
                            // can be closed afterwards. Freeze lets the bitmap be used on the
                            // dispatcher thread that renders the page.
                            source.CacheOption = BitmapCacheOption.OnLoad;
                            source.StreamSource = m;
                            source.EndInit();
                            source.Freeze();
                        }
                        catch (Exception ex)
                        {
                            if (source != null && source.StreamSource != null)
                            {
                                source.StreamSource.Close();
                            }
                            source = null;
                        }
                    }
                }
                
            }

            try
            {
                // Serializes use of m_layout and LayoutMS between this method and ProcessPhoto.
                Monitor.TryEnter(m_layout, Int32.MaxValue);                                
                RSSLayout.RSSLayoutInfo layoutInfo = new RSSLayout.RSSLayoutInfo();
                // The landscape page carries the publish date, title, description and "n/total"
                // indicator along with the illustration.
                layoutInfo.m_modeInfo = RSS_MODE.LANDSCAPE;
                layoutInfo.m_publishDateInfo = photo.DateTime;
                layoutInfo.m_illustrationInfo = source;
                if (source != null)
                {
                    // Small images such as icons or tracking pixels under MinimumSize on either
                    // side are replaced by no illustration.
                    if (source.PixelHeight < MinimumSize 
                        || source.PixelWidth < MinimumSize)
                    {
                        layoutInfo.m_illustrationInfo = null;
                    }
                }
                layoutInfo.m_titleInfo = photo.Title;
                layoutInfo.m_descriptionInfo = photo.Description;
                layoutInfo.m_pagesInfo = photo.PhotoIndicator;
                layoutInfo.m_channelLogoInfo = null;
                layoutInfo.m_channelTitleInfo = string.Empty;
                // Logo and title come from the caches GetPhotoList filled for this channel; when
                // they are missing, the page has no logo and an empty title.
                if (m_channelLogo.ContainsKey(ch.CHGUID))
                {
                    layoutInfo.m_channelLogoInfo = m_channelLogo[ch.CHGUID] as BitmapImage;
                }
                if (m_channelTitle.ContainsKey(ch.CHGUID))
                {
                    layoutInfo.m_channelTitleInfo = m_channelTitle[ch.CHGUID] as string;
                }                                
                //Render要在STA模式,在App裡面是MTA模式 一定要用dispacher 來執行STA模式.
                m_getLayoutThread = new Thread(new ParameterizedThreadStart(o =>
                {
                    // Invoke blocks this helper thread until RenderLayout has run on the
                    // dispatcher at Background priority; the helper only carries the call there.
                    m_renderDispacher.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                new ParamUIAction(RenderLayout), o);
                }));
                // A background thread does not keep the process alive if a render is still pending
                // at shutdown.
                m_getLayoutThread.IsBackground = true;
                m_getLayoutThread.Start(layoutInfo);
                // Spins, yielding with Sleep(0), until RenderLayout nulls the field. The render is
                // queued on the dispatcher, so this must be called from a thread other than that
                // dispatcher's own, and that thread must be pumping messages.
                while (m_getLayoutThread != null)
                {
                    Thread.Sleep(0);
                }
                // The date is emptied after it has gone into the layout; ProcessPhoto reads
                // photo.DateTime again later and then sees the empty string.
                photo.DateTime = string.Empty;
                // The landscape page bytes become photo.Bmp, which ProcessPhoto returns whenever
                // it does not produce a rotated page.
                photo.Bmp = LayoutMS.ToArray();                            
                LayoutMS.Dispose();                                                            
                // The renderer is cleared before the lock is released so the next caller starts
                // from an empty layout.
                m_layout.Clear();
                Monitor.Exit(m_layout);
                if (source != null && source.StreamSource != null)
                {
                    source.StreamSource.Close();
                }
                source = null;
            }
            catch (Exception ex)
            {
                try
                {
                    Monitor.Exit(m_layout);
                }
                catch (Exception ex1)
                { }
                if (source != null && source.StreamSource != null)
                {
                    source.StreamSource.Close();
                }                                
                source = null;
            }                            
            // The double collection with a finalizer wait frees decoded bitmaps and streams before
            // returning; it runs after both successful and failed renders.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return photo;
        }
        /// <summary>
        /// 處理照片轉角度的入口
        /// </summary>
        /// <param name="ch">頻道資訊</param>
        /// <param name="angle">轉動角度</param>
        /// <param name="photo">要被轉動的照片</param>
        /// <returns>轉動後照片的影像資料</returns>
        public byte[] ProcessPhoto(ChannelInfo ch, int angle, int width, int height , PhotoInfo photo)
        {
            //將傳進來照片做轉動，目前只處理90度，然後回傳新的影像資料。
            if (angle != (int)ANGLE.R)
            {
                return photo.Bmp;
            }
            if (angle == (int)ANGLE.R)
            {
                //現在是寫死要轉正
                BitmapImage source = null;
                // The illustration is decoded from the bytes RetrievePhoto kept in AssistBmp; if
                // RetrievePhoto has not downloaded one, the portrait page has no image.
                if (photo.AssistBmp != null)
                {
                    using (System.IO.MemoryStream m = new System.IO.MemoryStream(photo.AssistBmp))
                    {
                        try
                        {
                            source = new BitmapImage();
                            source.BeginInit();
                            source.CacheOption = BitmapCacheOption.OnLoad;
                            source.StreamSource = m;
                            source.EndInit();
                            source.Freeze();                            
                        }
                        catch (Exception ex)
                        {
                            if (source != null && source.StreamSource != null)
                            {
                                source.StreamSource.Close();
                            }
                            source = null;
                        }
                    }
                }

                try
                {
                    // Same lock as RetrievePhoto, because both paths write LayoutMS and use
                    // m_layout.
                    Monitor.TryEnter(m_layout, Int32.MaxValue);
                    RSSLayout.RSSLayoutInfo layoutInfo = new RSSLayout.RSSLayoutInfo();
                    // Portrait mode with the same text fields, size filter and cached logo and
                    // title as the landscape page.
                    layoutInfo.m_modeInfo = RSS_MODE.PORRAIT;
                    layoutInfo.m_publishDateInfo = photo.DateTime;
                    layoutInfo.m_illustrationInfo = source;
                    layoutInfo.m_titleInfo = photo.Title;
                    layoutInfo.m_descriptionInfo = photo.Description;
                    layoutInfo.m_pagesInfo = photo.PhotoIndicator;
                    if (source != null)
                    {
                        if (source.PixelHeight < MinimumSize
                            || source.PixelWidth < MinimumSize)
                        {
                            layoutInfo.m_illustrationInfo = null;
                        }
                    }
                    layoutInfo.m_channelLogoInfo = null;
                    layoutInfo.m_channelTitleInfo = string.Empty;
                    if (m_channelLogo.ContainsKey(ch.CHGUID))
                    {
                        layoutInfo.m_channelLogoInfo = m_channelLogo[ch.CHGUID] as BitmapImage;
                    }
                    if (m_channelTitle.ContainsKey(ch.CHGUID))
                    {
                        layoutInfo.m_channelTitleInfo = m_channelTitle[ch.CHGUID] as string;
                    }                        
                        //Render要在STA模式,在App裡面是MTA模式 一定要用dispacher 來執行STA模式.
                    m_processLayoutThread = new Thread(new ParameterizedThreadStart(o =>
                    {
                        // Renders on the dispatcher through RenderProcessLayout, which signals
                        // completion by nulling m_processLayoutThread.
                        m_renderDispacher.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                    new ParamUIAction(RenderProcessLayout), o);
                    }));
                    m_processLayoutThread.IsBackground = true;
                    m_processLayoutThread.Start(layoutInfo);
                    // Spins until the portrait render finishes, under the same threading
                    // precondition as RetrievePhoto.
                    while (m_processLayoutThread != null)
                    {
                        Thread.Sleep(0);
                    }
                    // The page is decoded from a copy of LayoutMS: the image needs its stream for as
                    // long as it lives, and LayoutMS is disposed below, before the save.
                    Image image = Image.FromStream(new System.IO.MemoryStream(LayoutMS.ToArray()), false, false);                        
                    try
                    {
                        // Rotate90FlipNone turns the portrait render a quarter turn clockwise, so
                        // a 600x800 page becomes 800x600 before it is encoded.
                        image.RotateFlip(this.ConvertIntAngle(angle));
                    }
                    catch (Exception ex)
                    {                            
                        // If rotation fails, the previously rendered landscape bytes are returned
                        // unchanged, after the image and the rendered page are freed and the lock
                        // is released.
                        image.Dispose();
                        LayoutMS.Dispose();
                        Monitor.Exit(m_layout);
                        return photo.Bmp;
                    }
                    // The stream, renderer and source are released and the lock is dropped before
                    // JPEG encoding, so encoding does not hold up another render.
                    LayoutMS.Dispose();
                    m_layout.Clear();
                    if (source != null && source.StreamSource != null)
                    {
                        source.StreamSource.Close();
                    }
                    source = null;
                    Monitor.Exit(m_layout);         
                    // Encodes the rotated page as JPEG; these bytes, not photo.Bmp, are the result
                    // on the success path.
                    using (System.IO.MemoryStream m = new System.IO.MemoryStream())
                    {
                        image.Save(m, System.Drawing.Imaging.ImageFormat.Jpeg);
                        image.Dispose();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        return m.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building, rendering or decoding the page releases the lock
                    // if it was held, closes the source stream, and falls back to the landscape
                    // bytes.
                    try
                    {
                        Monitor.Exit(m_layout);
                    }
                    
                    catch (Exception ex1)
                    { }
                    if (source != null && source.StreamSource != null)
                    {
                        source.StreamSource.Close();
                    }
                    source = null;
                    return photo.Bmp;
                }
            }
            return photo.Bmp;  
        }

        private void RenderLayout(object o)
        {
            // Runs on the dispatcher thread. LayoutMS is set first and the thread field is nulled
            // second; the waiting caller reads LayoutMS as soon as the field is null, so swapping
            // these steps would let it read before the page exists.
            LayoutMS = m_layout.Render_Dispacher(((RSSLayout.RSSLayoutInfo)o));
            m_getLayoutThread = null;
        }

        private void RenderProcessLayout(object o)
        {
            // Portrait counterpart of RenderLayout: same order, with the page stored before
            // m_processLayoutThread is nulled.
            LayoutMS = m_layout.Render_Dispacher(((RSSLayout.RSSLayoutInfo)o));
            m_processLayoutThread = null;
        }
        /// <summary>
        /// 取得預設模式1
        /// </summary>
        /// <returns>回傳模式1</returns>
        public int getModeNumber()
        { 
            // The plugin has a single mode, numbered 1.
            return 1;
        }

        /// <summary>
        /// 改變模式後，加入此動作，其餘請忽略.
        /// </summary>
        /// <returns>要換成的模式</returns>
        public int ChangeModeNumber()
        {  
            // Any mode change resolves to the same single mode 1.
            return 1;
        }

        /// <summary>
        /// 設定Channel的資料好做其他事情
        /// </summary>
        /// <param name="ch">channel資訊</param>
        public void SetChannelData(ChannelInfo ch)
        {
            // Copies each listed property of ch into m_ChannelInfo one by one; m_ChannelInfo stays
            // the same object across calls.
            m_ChannelInfo.Account = ch.Account;
            m_ChannelInfo.AlbumAccount = ch.AlbumAccount;
            m_ChannelInfo.AlbumClass = ch.AlbumClass;
            m_ChannelInfo.AlbumId = ch.AlbumId;
            m_ChannelInfo.AlbumMode = ch.AlbumMode;
            m_ChannelInfo.AlbumPwd = ch.AlbumPwd;
            m_ChannelInfo.AlbumUnChecked = ch.AlbumUnChecked;
            m_ChannelInfo.ChannelURL = ch.ChannelURL;
            m_ChannelInfo.CHGUID = ch.CHGUID;
            m_ChannelInfo.Choosed = ch.Choosed;
            m_ChannelInfo.CurrentAlbum = ch.CurrentAlbum;
            m_ChannelInfo.CurrentAlbumId = ch.CurrentAlbumId;
            m_ChannelInfo.CustomizedData = ch.CustomizedData;
            m_ChannelInfo.Description = ch.Description;
            m_ChannelInfo.Download_AlbumAccount = ch.Download_AlbumAccount;
            m_ChannelInfo.Download_AlbumId = ch.Download_AlbumId;
            m_ChannelInfo.Download_AlbumPwd = ch.Download_AlbumPwd;
            m_ChannelInfo.DownloadCurrentPhoto = ch.DownloadCurrentPhoto;
            m_ChannelInfo.Downloaded = ch.Downloaded;
            m_ChannelInfo.DownloadTotalPhoto = ch.DownloadTotalPhoto;
            m_ChannelInfo.Id = ch.Id;
            m_ChannelInfo.ImagePath = ch.ImagePath;
            m_ChannelInfo.IsSyncToDevice = ch.IsSyncToDevice;
            m_ChannelInfo.Keyword = ch.Keyword;
            m_ChannelInfo.Name = ch.Name;
            m_ChannelInfo.Password = ch.Password;
            m_ChannelInfo.PlayAll = ch.PlayAll;
            m_ChannelInfo.PlayStyle = ch.PlayStyle;
            m_ChannelInfo.PluginGUID = ch.PluginGUID;
            m_ChannelInfo.PwdFail = ch.PwdFail;
            m_ChannelInfo.Resource = ch.Resource;
            m_ChannelInfo.Size = ch.Size;
            m_ChannelInfo.Source = ch.Source;
            m_ChannelInfo.Status = ch.Status;
            m_ChannelInfo.TotalPhotoCount = ch.TotalPhotoCount;
        }
        /// <summary>
        /// 設定模式
        /// </summary>
        /// <param name="modenumber">目前模式</param>
        public void SetModeNumber(int modenumber)
        {
        }
        /// <summary>
        /// 判斷目前回傳的錯誤碼，是否有錯，如果有錯回傳TRUE
        /// </summary>
        /// <param name="result">錯誤碼</param>
        private bool CHECKERROR(int result)
        {
            // Only 33024 counts as success: 33025 from a null parse, 33029 from a failed folder
            // creation, or 0 left by an exception all return true.
            bool bresult = false;
            if (result != 33024)
            {
                bresult = true;
            }
            return bresult;
        }

        /// <summary>
        /// 取得相簿列表，只回傳一個未命名的相簿.
        /// </summary>
        /// <param name="channel">頻道資訊</param>
        /// <param name="albums">相簿資訊</param>
        /// <returns></returns>
        public int GetAlbumList(ref ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            // One placeholder album stands for the whole feed, with its URL taken from the channel
            // when one is given. The collection is appended to, not cleared, so RetrieveAlbumList
            // clears it first.
            int iresult = 33024;
            AlbumInfo album_tmp = new AlbumInfo();            
            album_tmp.Title = "Untitled";
            album_tmp.Id = "DORMETRO-Untitled-Album";
            album_tmp.AlbumGUID = "DORMETRO-Untitled-Album";
            if (channel != null)
            {
                album_tmp.AlbumURL = channel.ChannelURL;
            }            
            albums.Add( album_tmp);                 
            return iresult;


        }

        /// <summary>
        /// 取得頻道所有的照片
        /// </summary>
        /// <param name="channel">頻道資訊</param>
        /// <param name="photos">照片集合</param>
        /// <returns></returns>
        public int GetAllPhotos(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            // A feed has no API key or album id, so both are passed as null and only the channel
            // matters.
            int iresult = 33024;
            iresult = GetPhotoList(channel, null, null, ref photos);
            return iresult;
        }

        /// <summary>
        /// 取得整個照片列表
        /// </summary>
        /// <param name="ch">頻道資訊</param>
        /// <param name="apikey">APIKEY</param>
        /// <param name="id">相簿ID</param>
        /// <param name="photos">照片集合</param>
        /// <returns></returns>
        public int GetPhotoList(ChannelInfo ch, string apikey, string id, ref PhotoInfoCollection photos)
        {
            // All entries get the placeholder album's id, matching the single album GetAlbumList
            // reports.
            int iresult = 33024;

            AlbumInfo album_tmp = new AlbumInfo();
            album_tmp.Id = "DORMETRO-Untitled-Album";
            // ch.ImagePath is passed to the parser as the feed source, so ch must not be null
            // here.
            m_rss = new RSSParser.RSSParser(ch.ImagePath);
            RSS.Structure.PhotoCollection temp = m_rss.RetrieveAndParse();
            // A null parse result returns 33025 without reporting it here. Missing channel info
            // returns 33026 after reporting it here, and RetrievePhotoList, which checks the code
            // again, reports it too.
            if (temp == null)
            {
                return 33025;
            }
            RSS.Structure.PhotoCollection channelTemp = m_rss.GetChannelsInfo();
            if (channelTemp == null)
            {
                iresult = 33026;
                m_Host.ReplyChannelError(m_Plugin, iresult);
                return iresult;
            }           
            if (channelTemp.Count != 0)
            {
                // The GUID is recorded once, at first sight; later parses of the same channel do
                // not move it in the eviction order.
                if (!m_channelGUID.Contains(ch.CHGUID))
                {
                    m_channelGUID.Add(ch.CHGUID);
                }
                // The first web path of the channel entry is taken as the logo URL; saveLogo skips
                // the download when a logo is already cached.
                if (channelTemp[0].WebPath.Count != 0 && channelTemp[0].WebPath[0] != null)
                {
                    saveLogo(ch, channelTemp[0].WebPath[0]);
                }
                // With three GUIDs tracked, a new fourth channel brings the count to 4, so index 0
                // and its logo and title are dropped, leaving three. The current channel was just
                // added last, so it is never the one removed.
                if (m_channelGUID.Count == 4)
                {
                    string tGUID = m_channelGUID[0];
                    m_channelGUID.RemoveAt(0);
                    if (m_channelLogo.ContainsKey(tGUID))
                    {
                        m_channelLogo.Remove(tGUID);
                    }
                    if (m_channelTitle.ContainsKey(tGUID))
                    {
                        m_channelTitle.Remove(tGUID);
                    }
                }                
                // The title is refreshed on every parse, so a renamed feed shows its new title on
                // the next page.
                if (m_channelTitle.ContainsKey(ch.CHGUID))
                {
                    m_channelTitle[ch.CHGUID] = channelTemp[0].Title.Trim();
                }
                else
                {
                    m_channelTitle.Add(ch.CHGUID, channelTemp[0].Title.Trim());
                }
            }
            foreach (RSS.Structure.Photo photoTemp in temp)
            {
                // The item's description fragments are joined in order with no separator.
                string tmpDesc = "";
                foreach (string str in photoTemp.Desc)
                {
                    tmpDesc += str;
                }                
                // An item with no image still yields one entry, rendered text-only. Its id hashes
                // a new GUID, so that id differs on every parse.
                if (photoTemp.WebPath.Count == 0)
                {
                    PhotoInfo photo_tmp = new PhotoInfo();
                    photo_tmp.Title = UnicodeDecode(HttpUtility.HtmlDecode(photoTemp.Title));
                    photo_tmp.Description = UnicodeDecode(HttpUtility.HtmlDecode(tmpDesc));
                    photo_tmp.Tag = photoTemp.Link;
                    photo_tmp.PhotoURL = photoTemp.Link;
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString()));
                    String md5str = BitConverter.ToString(hash);
                    md5str = md5str.Replace("-", "");
                    // The id is the zero-padded position plus 32 hex digits of the MD5 hash; the
                    // eighth entry, with 7 before it, gets "0007_" followed by the digest.
                    photo_tmp.Id = String.Format("{0:d4}", photos.Count) + "_" + md5str;
                    photo_tmp.Ext = ".jpg";
                    photo_tmp.AlbumId = album_tmp.Id;
                    // The save file in the fixed folder is named after the id plus ".jpg".
                    photo_tmp.SavePath = "C:\\DORMETRO_DigitalFrame\\" + photo_tmp.Id + photo_tmp.Ext;
                    photo_tmp.DateTime = photoTemp.PubDate;
                    photos.Add(photo_tmp);
                }
                // One entry per image URL of the item, so an item with three images becomes three
                // entries that share title, description and link.
                foreach (string photoUrl in photoTemp.WebPath)
                {
                    PhotoInfo photo_tmp = new PhotoInfo();
                    photo_tmp.Title = UnicodeDecode(HttpUtility.HtmlDecode(photoTemp.Title));
                    photo_tmp.WebPath = photoUrl;
                    photo_tmp.Description = UnicodeDecode(HttpUtility.HtmlDecode(tmpDesc));
                    photo_tmp.Tag = photoTemp.Link;
                    photo_tmp.PhotoURL = photoTemp.Link;
                    photo_tmp.AlbumId = album_tmp.Id;
                    string escapeStr = photoUrl.Replace("/", "");
                    escapeStr = escapeStr.Replace(":", "");
                    escapeStr = escapeStr.Replace(".", "");
                    escapeStr = escapeStr.Replace("?", "");
                    photo_tmp.SavePath = "C:\\DORMETRO_DigitalFrame\\" + escapeStr + ".jpg";
                    photo_tmp.DateTime = photoTemp.PubDate;
                    photo_tmp.Ext = ".jpg";
                    // The hash input is prefixed with the position, so the same URL at the same
                    // position keeps its id across parses. For example, at position 2
                    // "2httpabcjpg" is hashed and the id starts with "0002_".
                    escapeStr = photos.Count + escapeStr;
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(escapeStr));
                    String md5str = BitConverter.ToString(hash);
                    md5str = md5str.Replace("-", "");
                    photo_tmp.Id = String.Format("{0:d4}", photos.Count) + "_" + md5str;  

                    photos.Add(photo_tmp);
                }
            }
            foreach (PhotoInfo photo in photos)
            {
                // Indicators count every entry in photos, including any the caller left in it; the
                // third of ten entries gets "3/10".
                photo.PhotoIndicator = getPhotoIndex(photo ,photos).ToString() + "/" + photos.Length;
            }
            return iresult;
        }        
        /// <summary>
        /// 將照片存到本機資料夾.
        /// </summary>
        /// <param name="photo"></param>
        /// <returns></returns>
        public int SavePhoto(ChannelInfo channel , PhotoInfo photo)
        {
            int iresult = 33024;
            //判斷資料夾存不存在
            //照片檔名叫做id.ext
            //第一次產生照片資料夾            
            iresult = this.CheckDirectory(@"C:\DORMETRO_DigitalFrame\");
            if (iresult != 33024
                || channel == null)
            {
                return iresult;
            }
            // An image already present at SavePath is not fetched again; because URL-based file
            // names are stable, a photo is downloaded once across parses.
            if (DigitalFrame.GeneralFunction.DFGeneralFunction.CheckImageExist(photo.SavePath))
            {
                return iresult;
            }            
            // The parser is built from the feed (ImagePath) and used only to write WebPath to
            // SavePath.
            m_rss = new RSSParser.RSSParser(channel.ImagePath);
            m_rss.SaveRSS(photo.WebPath, photo.SavePath);
            
            
            return iresult;
        }
        /// <summary>
        /// Check that the directory exists, create it if not.
        /// </summary>
        /// <param name="path">檢查的資料夾</param>
        /// <returns></returns>
        private int CheckDirectory(string path)
        {
            int iresult = 33024;
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.DirectoryInfo direct = System.IO.Directory.CreateDirectory(path);
                if (!direct.Exists)
                {
                    iresult = 33029;
                }
            }
            
            return iresult;
        }
        /// <summary>
        /// 依照播放模式把photos的順序重新排列
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="photos"></param>
        /// <returns></returns>
        private int ProcessPhoto(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            // Returns 33024 whatever the play style.
            int iresult = 33024;
            // Only the random style reorders the list. The latest and sequence styles keep the feed
            // order.
            switch (channel.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:
                    // The entries are copied out, the list is cleared, and they are re-added in
                    // the order of the indices RandomShuffle returns. For three entries and
                    // indices [2, 0, 1], the third entry comes first.
                    PhotoInfoCollection temp = new PhotoInfoCollection();
                    photos.CopyTo(temp);
                    photos.Clear();

                    List<int> seed_temp = DigitalFrame.GeneralFunction.DFGeneralFunction.RandomShuffle(temp.Count);
                    for (int i = 0; i < seed_temp.Count; i++)
                    {
                        photos.Add(temp[seed_temp[i]]);
                    }
                    break;
                case PLAYSTYLE.LATEST:
                    break;
                case PLAYSTYLE.SEQUENCE:
                    break;
            }
            return iresult;
        }
        /// <summary>
        /// 依照回傳相簿的list來更動頻道的相簿資訊. 這是要必須實作的.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        private int ProcessAlbum(ref ChannelInfo channel , ref AlbumInfoCollection albums)
        {
            // Replaces the channel's album ids with those in albums and appends each album's
            // account in the same order.
            int iresult = 33024;
            //回傳整個相簿資料夾
            channel.AlbumId.Clear();
            foreach (AlbumInfo album in albums)
            {
                channel.AlbumId.Add(album.Id);
                channel.AlbumAccount.Add(album.Account);
            }
            return iresult;
        }
        /// <summary>
        /// 支援私密相簿的頻道要提前使用的Function
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="albums"></param>
        /// <returns></returns>
        private int GetPrivateAlbumList(ChannelInfo channel , ref AlbumInfoCollection albums)
        {
            // A feed has no private albums, so success is reported and albums is left untouched.
            int iresult = 33024;
            return iresult;
        }
        /// <summary>
        /// 取得浏览整个网站的连结
        /// </summary>
        /// <param name="channel">頻道資訊</param>
        /// <param name="photo">照片</param>
        /// <param name="url">回傳网站连结</param>
        /// <returns></returns>
        public int GetPhotoURL(ChannelInfo channel, PhotoInfo photo, ref string url)
        {
            int iresult = 33024;
            // Tag holds the item link set in GetPhotoList, so the URL opens the article rather
            // than the image.
            url = photo.Tag;
            return iresult;
        }
        /// <summary>
        /// 將數字角度 轉換為 字母角度
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private System.Drawing.RotateFlipType ConvertIntAngle(int angle)
        {
            // Maps the host's four angle codes to quarter turns clockwise; any other value means
            // no rotation.
            switch (angle)
            {
                case (int)ANGLE.U:
                    return System.Drawing.RotateFlipType.RotateNoneFlipNone;

                case (int)ANGLE.R:
                    return System.Drawing.RotateFlipType.Rotate90FlipNone;

                case (int)ANGLE.D:
                    return System.Drawing.RotateFlipType.Rotate180FlipNone;

                case (int)ANGLE.L:
                    return System.Drawing.RotateFlipType.Rotate270FlipNone;

                default:
                    return System.Drawing.RotateFlipType.RotateNoneFlipNone;
            }
        }

        public static System.Drawing.Image ScaleImagedown(System.Drawing.Image image, System.Windows.Size size)
        {

            // Returns the same image when it already fits or when either target size is zero.
            // Otherwise it returns a new bitmap, which the caller then owns alongside the
            // original.
            if ((image.Height <= size.Height && image.Width <= size.Width) || (size.Height == 0 || size.Width == 0))
                return image;
            int calculateWidth = (int)size.Width;
            int calculateHeight = (int)size.Height;
            // A 500-wide, 1000-high image in a 400x400 box gives 1000*400/500 = 800 > 400, so
            // height is the limit and width becomes 500*400/1000 = 200, giving 200x400.
            if ((image.Height * size.Width / image.Width) > size.Height)
            {
                calculateWidth = image.Width * (int)(size.Height) / image.Height;
            }
            else if ((image.Width * size.Height / image.Height) > size.Width)
            {
                calculateHeight = image.Height * (int)(size.Width) / image.Width;
            }
            // The new bitmap is drawn with bilinear filtering at the computed size; the Graphics
            // object is disposed and the bitmap returned.
            Bitmap newbitmap = new Bitmap(calculateWidth, calculateHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newbitmap);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            g.DrawImage(image, 0, 0, calculateWidth, calculateHeight);
            g.Dispose();
            return newbitmap;
        }
        public string getChannelTitle(string url)
        {
            // Reads channel info straight from url without touching the caches; the first entry's
            // title is returned untrimmed, or an empty string when there is none.
            RSSParser.RSSParser parser = new RSSParser.RSSParser(url);
            RSS.Structure.PhotoCollection channelTemp = parser.GetChannelsInfo();
            if (channelTemp !=null
                && channelTemp.Count!=0)
            {
                return channelTemp[0].Title;
            }
            return string.Empty;
        }
        private void saveLogo(ChannelInfo ch, string photoUrl)
        {
            System.Net.HttpWebRequest request = null;
            System.Net.HttpWebResponse response = null;
            string tmpUrl = HttpUtility.HtmlDecode(photoUrl);
            // A cached non-null logo is kept, so each channel's logo is downloaded at most once
            // while it stays cached. There is a single attempt, and a failed request leaves the
            // cache unchanged, so the next parse tries again.
            if (m_channelLogo.ContainsKey(ch.CHGUID) && m_channelLogo[ch.CHGUID] != null)
            {
                return;
            }
            
            try
            {
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(tmpUrl);
                request.Timeout = 10000;
                request.KeepAlive = false;
                request.Referer = tmpUrl;
                response = (System.Net.HttpWebResponse)request.GetResponse();
            }
            catch (Exception e)
            {
                if (request != null)
                {
                    request.Abort();
                }
                return;
            }
            
            BitmapImage source = null;
            if (response != null)
            {
                // Buffers the response and decodes it with OnLoad and Freeze, as in RetrievePhoto,
                // so the logo can be drawn on the dispatcher thread.
                using (System.IO.MemoryStream m = new System.IO.MemoryStream())
                {
                    int rbCount = 0;
                    byte[] tmpB = new byte[4096];
                    while ((rbCount = response.GetResponseStream().Read(tmpB, 0, tmpB.Length)) > 0)
                    {
                        m.Write(tmpB, 0, rbCount);
                    }
                    m.Flush();
                    m.Position = 0;
                    try
                    {
                        source = new BitmapImage();
                        source.BeginInit();
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.StreamSource = m;
                        source.EndInit();
                        source.Freeze();                        
                    }
                    catch (Exception ex)
                    {
                        // An undecodable logo is not cached, so nothing is stored for this
                        // channel.
                        source = null;
                    }
                }
                
            }
            if (source != null)
            {
                if (m_channelLogo.ContainsKey(ch.CHGUID))
                {
                    m_channelLogo[ch.CHGUID] = source;
                }
                else
                {
                    m_channelLogo.Add(ch.CHGUID, source);
                }
            }            
        }

        private int getPhotoIndex(PhotoInfo photo , PhotoInfoCollection  photocollection)
        {
            // Returns the 1-based position of the first entry with the same Id, or 0 when there is
            // none; a match at the third entry gives 3.
            int i = 0;
            foreach (PhotoInfo phototmp in photocollection)
            {
                i++;
                if (phototmp.Id == photo.Id)
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// external dll or plugin manager under PC want to get plugin name information by language
        /// </summary>
        /// <param name="language"></param>
        /// <returns>string of plugin name</returns>
        public string GetPluginName(string language) //從資源檔取得 要渡給 Monitor 解析的 plugin 名稱
        {
            try
            {
                // The resource culture is static and shared, so this also changes the language of
                // later Show dialogs. An unknown language is ignored and leaves the previous
                // culture in place.
                NewsRSSPlugin.Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            }
            catch
            {
            }
            return NewsRSSPlugin.Properties.Resources.String_Plugin_Name;
        }

        /// <summary>
        /// external dll or plugin manager under PC want to get plugin description information by lauguage
        /// </summary>
        /// <param name="language"></param>
        /// <returns>string of plugin description</returns>
        public string GetPluginDescription(string language) //從資源檔取得 要渡給 Monitor 解析的 plugin 描述
        {
            try
            {
                // Same culture handling as GetPluginName; the description string comes from
                // whichever culture is current afterwards.
                NewsRSSPlugin.Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            }
            catch
            {
            }
            return NewsRSSPlugin.Properties.Resources.String_Plunin_Description;
        }

        private string UnicodeDecode(string orig)
        {
            // Maps each distinct reference to its converted character, so a repeated reference
            // such as "&#65;&#65;" is converted once and replaced everywhere.
            Hashtable allUs = new Hashtable();
            // This matches decimal numeric character references such as "&#233;". Hexadecimal
            // forms like "&#xE9;" are not matched.
            string str = @"(&#[\d]+;)";
            string ret = orig;
            MatchCollection mc = Regex.Matches(orig, str);
            foreach (Match m in mc)
            {
                if (!allUs.ContainsKey(m.Value))
                {
                    // The substring drops the leading "&#" and trailing ";", so "&#233;" passes
                    // "233" to UnicodeConvert.
                    allUs.Add(m.Value, UnicodeConvert(m.Value.Substring(2, m.Value.Length - 3)));
                }
            }
            if (allUs.Count != 0)
            {
                foreach (string key in allUs.Keys)
                {
                    // References that failed to convert map to an empty string and are left in the
                    // text as they were.
                    if (allUs[key] != string.Empty)
                    {
                        // The key is used as a regex pattern; it holds only "&", "#", digits and
                        // ";", none of which have special meaning here, so it matches literally.
                        ret = Regex.Replace(ret, key, (string)allUs[key]);
                    }
                }
                return ret;
            }
            else
            {
                return orig;
            }
        }
        private string UnicodeConvert(string unicode)
        {
            try
            {
                // Convert.ToChar(int) accepts 0 to 65535, so a larger value such as 128512 throws
                // and yields an empty string, as do digit strings too long for Int32.
                char replaceUnicode = Convert.ToChar((Convert.ToInt32(unicode)));
                return replaceUnicode.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
