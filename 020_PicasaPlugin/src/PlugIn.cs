/*
 * Connects a Picasa Web Albums account or keyword search to the DigitalFrame plugin interface. The
 * host calls Show to open a channel editor, RetrieveAlbumList and RetrievePhotoList to build
 * listings, RetrievePhoto to download raw bytes over HTTP, and ProcessPhoto to rotate, downscale
 * and re-encode those bytes as JPEG. Listing requests go through GetAlbumList or GetAllPhotos,
 * which branch on the channel's AlbumMode and call the account or search overloads of
 * GetPhotoList. ProcessAlbum then filters the albums and the private ProcessPhoto overload
 * reorders the photos. Feed queries and SavePhoto downloads share the picasaservice field, which
 * GetAlbumList, GetPhotoCount and CheckAccount each replace with a new instance; only the MYALBUM
 * branch of GetAlbumList attaches a login token, so later photo queries carry credentials only if
 * that branch ran last and succeeded. Failures are reported as DFPLUGININFOR codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using DigitalFrame.StructureDefine;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using DigitalFrame.GeneralFunction;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Extensions.MediaRss;
using Google.GData.Photos;
using System.Drawing.Imaging;
using PicasaPlugin.Properties;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PicasaPlugin
{
    class PlugIn : DigitalFrame.PluginInterface.DFPlugin
    {
        /// <summary>
        /// Filled field by field in SetChannelData; no other method in this class reads it back.
        /// </summary>
        private DigitalFrame.StructureDefine.ChannelInfo m_ChannelInfo = new ChannelInfo();
        private String m_strName;
        private DigitalFrame.PluginInterface.DFPluginHost m_Host;
        private DigitalFrame.PluginInterface.DFPlugin m_Plugin;
        private string pluginguid;
        private string m_description;
        private Hashtable m_customizeddata = new Hashtable();
        /// <summary>
        /// Shared Picasa client for all feed queries and SavePhoto downloads. GetAlbumList,
        /// GetPhotoCount and CheckAccount each overwrite it with a fresh, unauthenticated instance,
        /// so whichever of them ran last decides whether later GetPhotoList calls are logged in.
        /// </summary>
        PicasaService picasaservice = new PicasaService("2ndWnd");
        /// <summary>
        /// Largest page requested from a keyword search, and also the default photo limit when a
        /// channel's DownloadLimit is zero.
        /// </summary>
        private int MaxNumberPerPage = 500;

        /// <summary>
        /// Encoder settings that every re-encode in ProcessPhoto uses; the constructor fills both.
        /// </summary>
        private EncoderParameters m_imagequality = new EncoderParameters();
        private ImageCodecInfo m_imagecodec ;
        public PlugIn()
        {
            // Picks the first installed encoder whose MIME type is JPEG. If none matches,
            // m_imagecodec stays null and the Save calls in ProcessPhoto fall into their exception
            // paths.
            foreach (ImageCodecInfo encodec in ImageCodecInfo.GetImageEncoders())
            {
                if (encodec.MimeType == "image/jpeg")
                {
                    m_imagecodec = encodec;
                    break;
                }
            }
            // The parameterless EncoderParameters constructor makes exactly one slot, so index 0
            // is valid here; it sets JPEG quality to 95 out of 100.
            m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);

            m_strName = "Picasa";
            pluginguid = "{66BAA56A-6EB2-4895-8236-02A04691B6DA}";
            m_description = "Subscribe photos in picasaweb.google.com.";
        }

        #region implements IPlugin Members
        public DigitalFrame.PluginInterface.DFPlugin customer
        {
            get
            {
                return m_Plugin;
            }
            set
            {
                m_Plugin = value;
            }
        }

        public string DllName
        {
            get
            {
                return m_strName;
            }
        }

        public DigitalFrame.PluginInterface.DFPluginHost Host
        {
            set
            {
                m_Host = value;
            }
            get
            {
                return m_Host;
            }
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
        /// Call by Digital Frame to show GUI
        /// </summary>
        public void Show(DigitalFrame.StructureDefine.ChannelInfo ch, string language, double startX, double startY)
        {
            // Sets the culture for localized window text. An unknown language name makes the
            // CultureInfo constructor throw out of Show, unlike GetPluginName, which swallows that
            // error.
            Resources.Culture = new CultureInfo(language);
            //New Channel
            if (ch == null)
            {
                // A null channel means the user is creating a channel, so the general setup window
                // opens. ShowDialog is modal, so Show returns only after the window closes.
                MainWindow m_mainwindow = new MainWindow();
                m_mainwindow.m_plugin = this;
                m_mainwindow.m_host = this.Host;
                m_mainwindow.Left = startX;
                m_mainwindow.Top = startY;
                m_mainwindow.ShowDialog();
                return;
            }
            
            //Modify Channel
            if (ch != null)
            {
                // An existing channel is edited in the window that matches how it was created: own
                // account, another user's public account, or keyword search.
                switch (ch.AlbumMode)
                {
                    case ALBUMMODE.MYALBUM:
                        My_Modify modify = new My_Modify();
                        modify.MyChannel = ch;
                        modify.m_plugin = this;
                        modify.m_host = this.Host;
                        modify.Left = startX;
                        modify.Top = startY;
                        modify.ShowDialog();
                        break;
                    case ALBUMMODE.GENERALACCOUNT:
                        General_Modify modify1 = new General_Modify();
                        modify1.MyChannel = ch;
                        modify1.m_plugin = this;
                        modify1.m_host = this.Host;
                        modify1.Left = startX;
                        modify1.Top = startY;
                        modify1.ShowDialog();
                        break;
                    case ALBUMMODE.ALBUMCLASS:
                        Keyword_Modify modify2 = new Keyword_Modify();
                        modify2.MyChannel = ch;
                        modify2.m_plugin = this;
                        modify2.m_host = this.Host;
                        modify2.Left = startX;
                        modify2.Top = startY;
                        modify2.ShowDialog();
                        break;
                    // Any other album mode opens no window.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Call by Digital Frame to retrieve album info
        /// </summary>
        public DigitalFrame.StructureDefine.AlbumInfoCollection RetrieveAlbumList(DigitalFrame.StructureDefine.ChannelInfo ch)
        {
            DigitalFrame.StructureDefine.AlbumInfoCollection clist = new AlbumInfoCollection();
            // The channel is passed by ref because GetAlbumList can set PwdFail on it after a
            // failed login. The collection is returned even when an error code is reported, so the
            // host may receive a partial or empty list.
            int result = GetAlbumList(ref ch,ref clist);
            if (CHECKERROR(result))
            {
                m_Host.ReplyChannelError(m_Plugin, result);
            }
            return clist;
        }

        /// <summary>
        /// Call by Digital Frame to retrieve photo info
        /// </summary>
        public DigitalFrame.StructureDefine.PhotoInfoCollection RetrievePhotoList(DigitalFrame.StructureDefine.ChannelInfo ch, DigitalFrame.StructureDefine.AlbumInfo album)
        {
            DigitalFrame.StructureDefine.PhotoInfoCollection photolist = new PhotoInfoCollection();
            int result = 0;
            // Works on a copy when a channel is given, so narrowing the album lists below leaves
            // the caller's channel untouched.
            ChannelInfo info = new ChannelInfo();
            if (ch != null)
            {
                info = ch.Clone();
            }

            // Reduces the channel to the single requested album. GetAllPhotos then loops once, for
            // example only over album.Account and album.Id.
            info.AlbumAccount.Clear();
            info.AlbumAccount.Add(album.Account);
            info.AlbumId.Clear();
            info.AlbumId.Add(album.Id);
            result = GetAllPhotos(info,ref photolist);
            if (CHECKERROR(result))
            {
                m_Host.ReplyChannelError(m_Plugin, result);
            }
            return photolist;
        }

        /// <summary>
        /// Call by DigitalFrame to check account data
        /// </summary>
        public int CheckValid(DigitalFrame.StructureDefine.ChannelInfo ch)
        {
            // A keyword-search channel has no account to verify, so validity means that a test
            // search returns at least one photo; all other modes check the account itself.
            if (ch.AlbumMode == ALBUMMODE.ALBUMCLASS)
            {
                int a;
                return GetPhotoCount(ch, out a);
            }
            else
            {
                return CheckAccount(ch);
            }
        }

        /// <summary>
        /// Call by DigitalFrame to retrieve photo RAW DATA
        /// </summary>
        public DigitalFrame.StructureDefine.PhotoInfo RetrievePhoto(DigitalFrame.StructureDefine.ChannelInfo ch, DigitalFrame.StructureDefine.PhotoInfo photo)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            string strUrl = photo.WebPath;
            // A photo without a web path is returned unchanged, with no Bmp data.
            if (null == strUrl || string.Empty == strUrl)
            {
                return photo;
            }

            // Makes up to three connection attempts. A success breaks out with a response; each
            // failure aborts the request and retries, and after the third failure the photo is
            // returned without Bmp data.
            for (int n = 0; n < 3; n++)
            {
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(strUrl);
                    // Each attempt waits up to 20 seconds, does not reuse the connection, and
                    // sends the image URL itself as the Referer header.
                    request.Timeout = 20000;
                    request.KeepAlive = false;
                    request.Referer = strUrl;
                    response = (HttpWebResponse)request.GetResponse();
                    break;
                }
                catch (Exception e)
                {
                    if (request != null)
                        request.Abort();
                }
                if (n == 2) return photo;	//the url is not available, break
            }

            if (response != null)
            {
                try
                {
                // Reads the whole response body into memory in 4 KB chunks, so Bmp holds the
                // complete file bytes. A read error is swallowed and leaves Bmp as it was before
                // the call.
                using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
                {
                    int bytesize = 0;
                    byte[] downBuffer = new byte[4096];
                    while ((bytesize = response.GetResponseStream().Read(downBuffer, 0, downBuffer.Length)) > 0)
                    {
                        memStream.Write(downBuffer, 0, bytesize);
                    }
                    memStream.Flush();
                    memStream.Position = 0;
                    photo.Bmp = memStream.ToArray();
                    Array.Resize(ref downBuffer, 0);
                    response.Close();
                }
                }
                catch (Exception)
                {
                }
                finally
                {
                    response.Close();
                }
            }
            return photo;
        }

        /// <summary>
        /// get the process photo
        /// </summary>
        public Byte[] ProcessPhoto(ChannelInfo ch, int angle, int width, int height, PhotoInfo photo)
        {
            // Decodes photo.Bmp, rotates it by the host's angle code, shrinks it to fit width by
            // height, copies the original's metadata back onto the result and re-encodes it as
            // quality-95 JPEG. If cloning or rotating fails, the input bytes are returned as they
            // are.
            using(MemoryStream memStream = new MemoryStream(photo.Bmp))
            {
                Size size = new Size(width,height);
                System.Drawing.Image image = System.Drawing.Image.FromStream(memStream, false, false);
                System.Drawing.Image copyimage = null;
                try
                {
                // Works on a clone so that the decoded original keeps its property items for the
                // copy loop below; if cloning throws, the original itself is rotated instead.
                try
                {
                    copyimage = (System.Drawing.Image)image.Clone();
                }
                catch (System.Exception expt)
                {
                    copyimage = image;
                }
                if (copyimage == null) return photo.Bmp;
                try
                {
                    // ConvertIntAngle maps the host's angle code to a GDI+ rotation, and unknown
                    // codes mean no rotation.
                    copyimage.RotateFlip(ConvertIntAngle(angle));
                }
                catch (System.Exception expt)
                {
                    return photo.Bmp;
                }
                // ScaleImagedown returns the same object when no shrinking is needed and a new
                // bitmap otherwise. The intermediate image is disposed only when it is neither the
                // result nor the decoded original, which the finally block disposes itself.
                System.Drawing.Image unscaled = copyimage;
                copyimage = ScaleImagedown(copyimage, size);
                if ((unscaled != copyimage) && (unscaled != image)) unscaled.Dispose();
                // Copies every metadata item of the decoded original onto the scaled bitmap,
                // because a newly drawn bitmap has none. Items the target rejects are skipped one
                // by one.
                foreach (System.Drawing.Imaging.PropertyItem propertyItem in image.PropertyItems)
                {
                    try
                    {
                        copyimage.SetPropertyItem(propertyItem);
                    }
                    catch (System.Exception expt)
                    {
                    }
                }

                using (MemoryStream tmpMemStream = new MemoryStream())
                {
                    try
                    {
                        if ((copyimage.PropertyItems != null) && (copyimage.PropertyItems.Length > 0))
                        {
                            try
                            {
                                copyimage.SetPropertyItem(copyimage.PropertyItems[0]);
                            }
                            catch (System.Exception expt)
                            {
                            }
                        }
                        
                        // Save strategy: try the full metadata first. On failure, if there are
                        // more than 40 property items, drop items from the end down to index 40
                        // and retry. Otherwise, or if that retry throws, remove all items and save
                        // once more. If every attempt fails, the stream may be empty or partial,
                        // and its contents are still returned.
                        try
                        {
                            copyimage.Save(tmpMemStream, m_imagecodec, m_imagequality);
                        }
                        catch (System.Exception expt)
                        {
                            try
                            {
                                // Items are removed from the highest index downward so that
                                // earlier indexes in PropertyIdList stay valid while the list
                                // shrinks.
                                if ((copyimage.PropertyItems != null) && (copyimage.PropertyItems.Length > 40))
                                {
                                    for (int n = copyimage.PropertyItems.Length - 1; n >= 40; n--)
                                    {
                                        try
                                        {
                                            copyimage.RemovePropertyItem(copyimage.PropertyIdList[n]);
                                        }
                                        catch (System.Exception expo3)
                                        {
                                        }
                                    }
                                    copyimage.SetPropertyItem(copyimage.PropertyItems[0]);
                                    // Clears any partial output from the failed attempt before
                                    // saving again, so the returned bytes come from one complete
                                    // save.
                                    tmpMemStream.SetLength(0);
                                    copyimage.Save(tmpMemStream, m_imagecodec, m_imagequality);
                                }
                                else
                                {
                                    if (copyimage.PropertyItems != null)
                                    {
                                        for (int n = copyimage.PropertyItems.Length - 1; n >= 0; n--)
                                        {
                                            try
                                            {
                                                copyimage.RemovePropertyItem(copyimage.PropertyIdList[n]);
                                            }
                                            catch (System.Exception expo3)
                                            {
                                            }
                                        }
                                    }
                                    try
                                    {
                                        tmpMemStream.SetLength(0);
                                        copyimage.Save(tmpMemStream, m_imagecodec, m_imagequality);
                                    }
                                    catch (System.Exception expo1)
                                    {
                                    }
                                }
                            }
                            catch (System.Exception exp)
                            {
                                // Last fallback, reached when the trimming path itself throws:
                                // every property item is stripped and the save is tried once more.
                                if (copyimage.PropertyItems != null)
                                {
                                    for (int n = copyimage.PropertyItems.Length - 1; n >= 0; n--)
                                    {
                                        try
                                        {
                                            copyimage.RemovePropertyItem(copyimage.PropertyIdList[n]);
                                        }
                                        catch (System.Exception expo2)
                                        {
                                        }
                                    }
                                }
                                try
                                {
                                    tmpMemStream.SetLength(0);
                                    copyimage.Save(tmpMemStream, m_imagecodec, m_imagequality);
                                }
                                catch (System.Exception expo)
                                {
                                }
                            }
                        }
                        // Returns the JPEG bytes from whichever save attempt wrote the stream
                        // last.
                        return tmpMemStream.ToArray();
                    }
                    finally
                    {
                        if (tmpMemStream!=null) tmpMemStream.Dispose();
                    }
                }
                }
                finally
                {
                    // Disposes the working image only when it is a separate object; the decoded
                    // original is always disposed here.
                    if ((copyimage != null) && (copyimage != image)) copyimage.Dispose();
                    image.Dispose();
                }
            }
        }

        /// <summary>
        /// Return plugin mode number
        /// </summary>
        public int getModeNumber()
        {
            // The host reads this plugin's mode as 0; SetModeNumber ignores any change.
            return 0;
        }

        public int ChangeModeNumber()
        {
            return 1;
        }
        /// <summary>
        /// Call by DigitalFrame to set channle data
        /// </summary>
        public void SetChannelData(ChannelInfo ch)
        {
            // Copies each channel property one assignment at a time into this instance's channel
            // field.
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
            m_ChannelInfo.DownloadLimit = ch.DownloadLimit;
            m_ChannelInfo.IsDelete = ch.IsDelete;
        }

        /// <summary>
        /// Accepts the host's mode change and does nothing with it.
        /// </summary>
        public void SetModeNumber(int modenumber)
        {
        }
        #endregion

        /// <summary>
        /// Any code other than NOERROR counts as an error, including informational codes such as
        /// R_FEED_NULL.
        /// </summary>
        private bool CHECKERROR(int result)
        {
            bool isError = false;
            if (result != (int)DFPLUGININFOR.NOERROR)
            {
                isError = true;
            }
            return isError;
        }

        #region album function
        public int GetAlbumList(ref ChannelInfo channel,ref AlbumInfoCollection albums)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            AlbumInfo ainfo = new AlbumInfo();
            ainfo.Title = "Untitled";
            ainfo.Id = "DORMETRO-Untitled-Album";
            ainfo.AlbumGUID = "DORMETRO-Untitled-Album";
            // A null channel returns R_CHANNEL_NULL before any network work, leaving albums
            // untouched.
            if (channel == null) return (int)DFPLUGININFOR.R_CHANNEL_NULL;

            // Starts from a fresh, unauthenticated client, so a token from an earlier call never
            // carries over to another account.
            picasaservice = new PicasaService("2ndWnd");
			switch(channel.AlbumMode)
                {
                    case ALBUMMODE.MYALBUM:
                        // Logs in with the channel's account and password and attaches the token
                        // to the shared client, so the album query below and later GetPhotoList
                        // calls run as that user.
                        picasaservice.setUserCredentials(channel.Account, channel.Password);
						try
						{
							picasaservice.QueryAuthenticationToken();
							picasaservice.SetAuthenticationToken(picasaservice.QueryAuthenticationToken());
						}
						catch(Exception)
						{
							// A failed login marks the channel's password as failed and swaps in
							// another unauthenticated client. Listing continues without
							// credentials and does not return an error code for the login.
							channel.PwdFail = true;
							this.picasaservice = new PicasaService("2nd Window");
						}
                        // Own and public accounts are listed the same way; ProcessAlbum then keeps
                        // only the selected albums unless the channel plays all of them.
                        result = GetAccountAlbumList(channel.Resource,null,channel.Account,ref albums);
                        ProcessAlbum(ref channel, ref albums);
                        break;
                    case ALBUMMODE.GENERALACCOUNT:
                        result = GetAccountAlbumList(channel.Resource,null,channel.Account,ref albums);
                        ProcessAlbum(ref channel, ref albums);
                        break;
                    // A keyword-search channel has no real albums. Search channels get one
                    // placeholder album that carries the channel URL, and other album classes get
                    // none.
                    case ALBUMMODE.ALBUMCLASS:
                        if (channel.AlbumClass == ALBUMCLASS.SEARCH)
                        {
                            ainfo.AlbumURL =channel.ChannelURL;
                            albums.Add(ainfo);
                        }
                        break;
                    default:
                        break;
                }
			return result;
        }
        public int GetAccountAlbumList(PhotoResource type, string apikey, string account, ref AlbumInfoCollection albums)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            AlbumInfo ainfo = new AlbumInfo();
            ainfo.Title = "Untitled";
            ainfo.Account = account;
            ainfo.Id = "DORMETRO-Untitled-Album";
            ainfo.AlbumGUID = "DORMETRO-Untitled-Album";

            AlbumQuery query = new AlbumQuery();
            PicasaFeed feed = null;
            
            try
            {
                // Builds the user's album feed URI and queries it with the shared client. Any
                // exception is reported as a network problem and a null feed as R_FEED_NULL; in
                // both cases albums stays unchanged.
                query.Uri = new Uri(PicasaQuery.CreatePicasaUri(account));
                feed = picasaservice.Query(query);
                if (feed == null) return (int)DFPLUGININFOR.R_FEED_NULL;
            }
            catch (Exception ex)
            {
                return (int)DFPLUGININFOR.ERROR_NETWORK_PROBLEM;
            }

            AlbumInfo cAlbumInfo;
            
            // Maps each feed entry to one AlbumInfo and appends it. AlbumCount on every album is
            // the total number of albums in this feed.
            foreach (PicasaEntry entry in feed.Entries)
            {
                cAlbumInfo = new AlbumInfo();
                cAlbumInfo.Account = account;
                cAlbumInfo.AlbumCount = feed.Entries.Count;
                cAlbumInfo.Title = entry.Title.Text;
                // long.Parse sits outside the try block, so a non-numeric photo count in an entry
                // throws out of this method after earlier albums were already added.
                cAlbumInfo.PhotoCount = long.Parse(entry.GetPhotoExtensionValue("numphotos"));
                cAlbumInfo.Description = entry.Summary.Text;
                cAlbumInfo.Id = entry.GetPhotoExtensionValue("id");
                cAlbumInfo.Password = entry.GetPhotoExtensionValue("access");
                cAlbumInfo.IsPublic = false;
                string accesslevel = entry.GetPhotoExtensionValue("access");
                // The album is treated as public only when its access level reads "public",
                // compared without regard to case.
                if (accesslevel.ToLower() == "public") cAlbumInfo.IsPublic = true;
                cAlbumInfo.AlbumURL = entry.AlternateUri.Content;
                albums.Add(cAlbumInfo);
            }
            return result;
        }

        /// <summary>
        /// Always reports zero albums and success; nothing is queried.
        /// </summary>
        public int GetAlbumListCount(ChannelInfo channel, out double albumcount)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            albumcount = 0;
            return result;
        }
        #endregion
        #region photo function
        public int GetAllPhotos(ChannelInfo channel, ref  PhotoInfoCollection photos)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            switch (channel.AlbumMode)
            {
                case ALBUMMODE.MYALBUM:
                case ALBUMMODE.GENERALACCOUNT:
                    // AlbumAccount and AlbumId are read as parallel lists by index, so
                    // AlbumAccount needs at least as many entries as AlbumId. Each album's photos
                    // are fetched, shuffled on their own under random play, and appended in album
                    // order, so random play mixes photos within each album but not across albums.
                    for (int n = 0; n < channel.AlbumId.Count; n++)
                    {
                        PhotoInfoCollection albumPhotos = new PhotoInfoCollection();
                        // result is overwritten on each pass, so only the code of the last album
                        // is returned; errors from earlier albums are not kept.
                        result = GetPhotoList(channel.Resource,null,channel.AlbumAccount[n], channel.AlbumId[n],ref albumPhotos);
                        ProcessPhoto(channel, ref albumPhotos);
                        albumPhotos.CopyTo(photos);
                    }
                    break;
                // Search channels fetch from the keyword overload of GetPhotoList and shuffle the
                // whole result once.
                case ALBUMMODE.ALBUMCLASS:
                    if (channel.AlbumClass == ALBUMCLASS.SEARCH)
                    {
                        result = GetPhotoList(channel,ref photos);
                        ProcessPhoto(channel, ref photos);
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Lists the photos of one album in a user's account and appends them to photos, with each
        /// entry tagged by the given account and album id. The type and apikey parameters are not
        /// used.
        /// </summary>
        public int GetPhotoList( PhotoResource type, string apikey, string account, string id, ref PhotoInfoCollection photos)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            AlbumInfo albuminfo1 = new AlbumInfo();
            albuminfo1.Id = "DORMETRO-Untitled-Album";
            albuminfo1.AlbumGUID = "DORMETRO-Untitled-Album";
            PhotoQuery query = new PhotoQuery();
            // The same size parameter is sent with every photo query, and responses are requested
            // gzip-compressed.
            query.Uri = new Uri(PicasaQuery.CreatePicasaUri(account, id));
            query.ExtraParameters = "imgmax=800u";
            PicasaFeed feed = null;
            picasaservice.RequestFactory.UseGZip = true;
            int count = 0;
            // Up to three tries. An exception is retried; a null feed returns R_FEED_NULL at once
            // without retrying; a third exception returns ERROR_NETWORK_PROBLEM with photos
            // unchanged.
            for (count = 0; count < 3; count++)
            {
                try
                {
                    feed = picasaservice.Query(query);
                    if (feed == null)
                    {
						result = (int)DFPLUGININFOR.R_FEED_NULL;
						return result;
                    }
                    break;
                }
                catch (Exception e)
                {
                }
                if (count == 2)
                {
                    result = (int)DFPLUGININFOR.ERROR_NETWORK_PROBLEM;
                    return result;
                }
            }
            if (feed == null) return result;
            PhotoInfo cphotoinfo;
            foreach (PicasaEntry entry in feed.Entries)
            {
                cphotoinfo = new PhotoInfo();
                PhotoAccessor PhotoEntry = new PhotoAccessor(entry);
                cphotoinfo.AlbumAccount = account;
                cphotoinfo.AlbumId = id;
                cphotoinfo.Id = entry.GetPhotoExtensionValue("id");
                cphotoinfo.Title = entry.Title.Text;
                cphotoinfo.Description = entry.Summary.Text;
                // An empty summary falls back to the title, so Description always has text to show
                // when a title exists.
                if (cphotoinfo.Description == string.Empty) cphotoinfo.Description = entry.Title.Text;
                cphotoinfo.Ext = ".jpg";
                cphotoinfo.WebPath = (entry.Media.Content.Attributes["url"] as string);
                cphotoinfo.SavePath = @"C:\DORMETRO_DigitalFrame\"
                    + entry.GetPhotoExtensionValue("id")
                    + entry.GetPhotoExtensionValue("id")
                    + cphotoinfo.Ext;
                string authkey = entry.SelfUri.Content.ToString();
                // Tag and PhotoURL both hold the photo's web page link; GetPhotoURL later returns
                // Tag.
                cphotoinfo.PhotoURL = cphotoinfo.Tag = entry.AlternateUri.Content;
                if (authkey.Contains("authkey"))
                {
                    Regex r = new Regex("authkey=.*");
                    Match m = r.Match(authkey);
                    string AuthKey = m.ToString();
                }
                // Timestamp is in milliseconds since the Unix epoch; multiplying by 10,000 gives
                // .NET ticks, which are added to the epoch's ticks. For example, 1,000 ms becomes
                // 10,000,000 ticks, one second after the epoch. A zero timestamp leaves DateTime
                // unset.
                if (PhotoEntry.Timestamp != 0)
                {
                    DateTime dtStart = new DateTime(1970, 1, 1);
                    long lTime = (long)PhotoEntry.Timestamp * 1000L * 10L;
                    long lTime2 = lTime + dtStart.Ticks;
                    DateTime toNow = new DateTime(lTime2);
                    cphotoinfo.DateTime = formatDateTime(toNow); ;
                }
                photos.Add(cphotoinfo);
            }
            return result;
        }

        /// <summary>
        /// get all photolist belong to the albums
        /// </summary>
        int GetPhotoList(ChannelInfo ch, ref PhotoInfoCollection photos)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            AlbumInfo albuminfo1 = new AlbumInfo();
            albuminfo1.Id = "DORMETRO-Untitled-Album";
            albuminfo1.AlbumGUID = "DORMETRO-Untitled-Album";
            if (ch.AlbumClass == ALBUMCLASS.SEARCH)
            {
                // Fetches up to DownloadLimit photos, or MaxNumberPerPage when the limit is 0, for
                // the channel's keyword. It starts at a random offset so that repeated runs show
                // different photos. Other album classes return NOERROR with nothing added.
                int From = 1;
                int count = ch.DownloadLimit;
                if (count == 0) count = MaxNumberPerPage;
                int HitCount = 0;
                // The seed combines the hash code of a new crypto provider object with the current
                // millisecond, so two calls close together are unlikely to share a sequence.
                Random rnd = new Random(new RNGCryptoServiceProvider().GetHashCode()
                    + System.DateTime.Now.Millisecond);


                PhotoQuery qPhoto = new PhotoQuery("http://picasaweb.google.com/data/feed/api/all");
                qPhoto.Query = ch.Keyword;
                // This first query asks for a single entry only to learn TotalResults, the number
                // of hits, before the real pages are requested.
                qPhoto.NumberToRetrieve = 1;
                qPhoto.ExtraParameters = "imgmax=800u";
                PicasaFeed phoFeed = null;
                picasaservice.RequestFactory.UseGZip = true;
                // Same retry rule as the account overload: exceptions retry up to three times, and
                // a null feed ends the call at once with R_FEED_NULL.
                for (int n = 0; n < 3; n++)
                {
                    try
                    {
                        phoFeed = picasaservice.Query(qPhoto);
                        if (phoFeed == null)
                        {
                            result = (int)DFPLUGININFOR.R_FEED_NULL;
                            Console.WriteLine("Picasa Feed is Null after query!");
                            return result;
                        }
                        break;
                    }
                    catch (Exception e) { }
                    if (n == 2)
                    {
                        result = (int)DFPLUGININFOR.ERROR_NETWORK_PROBLEM;
                        return result;
                    }
                }
                if (phoFeed == null)
                {
                    return (int)DFPLUGININFOR.R_FEED_NULL;
                }
                if (phoFeed.Entries != null)
                {
                    HitCount = phoFeed.TotalResults;
                }
                // Chooses the 1-based start index. If count is 1000 or more, or the hits fit in
                // count, the search starts at 1. Otherwise the start falls in [1, HitCount -
                // count), or [1, 1000 - count) when hits reach 1000, so the window stays within
                // the first 1000 results. For example, count 100 with 350 hits starts somewhere
                // from 1 to 249.
                if ((count >= 1000) || (HitCount <= count)) From = 1;
                else if (HitCount < 1000) From = rnd.Next(1, HitCount - count);
                else From = rnd.Next(1, 1000 - count);
                // Splits count into pages of at most MaxNumberPerPage. For example, count 1200
                // gives 1200/500 = 2 full pages plus a remainder of 200, so three pages of 500,
                // 500 and 200. Count 1000 gives two pages of 500, and any count up to 500 gives
                // one page of count.
                int numbersearch = 1;
                int lastPageSize = count;
                if (count > MaxNumberPerPage)
                {
                    numbersearch = count / MaxNumberPerPage;
                    if ((count % MaxNumberPerPage) != 0)
                    {
                        lastPageSize = count - numbersearch * MaxNumberPerPage;
                        numbersearch++;
                    }
                    else
                    {
                        lastPageSize = MaxNumberPerPage;
                    }
                }

                for (int m = 0; m < numbersearch; m++)
                {
                    if ((m == (numbersearch - 1)) && (lastPageSize != 0))
                        qPhoto.NumberToRetrieve = lastPageSize;
                    else qPhoto.NumberToRetrieve = MaxNumberPerPage;
                    // Pages follow one another from the random start: From, From + 500, From +
                    // 1000 and so on.
                    qPhoto.StartIndex = (From + m * MaxNumberPerPage);
                    for (int n = 0; n < 3; n++)
                    {
                            try
                            {
                                phoFeed = picasaservice.Query(qPhoto);
                                if (phoFeed == null)
                                {
                                    result = (int)DFPLUGININFOR.R_FEED_NULL;
                                    Console.WriteLine("Picasa Feed is Null after query!");
                                    return result;
                                }
                                break;
                            }
                            catch (Exception e)
                            {
                            }
                            if (n == 2)
                            {
                                result = (int)DFPLUGININFOR.ERROR_NETWORK_PROBLEM;
                                return result;
                            }
                    }
                    // A page that fails after photos were already added returns early and leaves
                    // those photos in the collection.
                    if (phoFeed == null)
                    {
                        return result;
                    }
                    foreach (PicasaEntry entry in phoFeed.Entries)
                    {
                        PhotoAccessor PhotoEntry = new PhotoAccessor(entry);
                        PhotoInfo cphotoinfo = new PhotoInfo();
                        // Search results belong to no real album, so each photo gets the
                        // placeholder album id and no AlbumAccount. Tag is not set, so GetPhotoURL
                        // gives nothing useful for these photos.
                        cphotoinfo.AlbumId = albuminfo1.Id;
                        cphotoinfo.Id = entry.GetPhotoExtensionValue("id");
                        cphotoinfo.Title = entry.Title.Text;
                        cphotoinfo.Description = entry.Summary.Text;
                        if (cphotoinfo.Description == string.Empty) cphotoinfo.Description = entry.Title.Text;
                        cphotoinfo.Ext = ".jpg";
                        cphotoinfo.WebPath = (entry.Media.Content.Attributes["url"] as string);
                        cphotoinfo.SavePath = @"C:\DORMETRO_DigitalFrame\"
                            + entry.GetPhotoExtensionValue("id")
                            + cphotoinfo.Ext;
                        cphotoinfo.PhotoURL = entry.AlternateUri.Content;
                        if (PhotoEntry.Timestamp != 0)
                        {
                            DateTime dtStart = new DateTime(1970, 1, 1);
                            long lTime = (long)PhotoEntry.Timestamp * 1000L * 10L;
                            long lTime2 = lTime + dtStart.Ticks;
                            DateTime toNow = new DateTime(lTime2);
                            cphotoinfo.DateTime = formatDateTime(toNow);
                        }
                        photos.Add(cphotoinfo);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a test keyword search for up to 10 entries and reports how many came back. It also
        /// resets the shared client to an unauthenticated instance, and a non-search album class
        /// returns NOERROR with a count of 0.
        /// </summary>
        public int GetPhotoCount(ChannelInfo ch, out int photocount)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            photocount = 0;
            
            picasaservice = new PicasaService("2ndWnd");
            
            if (ch.AlbumClass == ALBUMCLASS.SEARCH)
            {
                PhotoQuery qPhoto = new PhotoQuery("http://picasaweb.google.com/data/feed/api/all");
                qPhoto.Query = ch.Keyword;
                qPhoto.NumberToRetrieve = 10;
                PicasaFeed phoFeed = null;
                try
                {
                    phoFeed = picasaservice.Query(qPhoto);
                    // A null feed is reported as a network problem here. A thrown exception is
                    // swallowed instead and ends up as a zero count, reported as R_FEED_NULL
                    // below.
                    if (phoFeed == null)
                    {
                        result = (int)DFPLUGININFOR.ERROR_NETWORK_PROBLEM;
                        return result;
                    }
                }
                catch (Exception e) { }
                photocount = 0;
                if (phoFeed != null && phoFeed.Entries != null)
                {
                    photocount = phoFeed.Entries.Count;
                }
                // Zero matches are reported as R_FEED_NULL, which CheckValid passes on to the host
                // as the channel being invalid.
                if (photocount == 0)
                {
                    result = (int)DFPLUGININFOR.R_FEED_NULL;
                }

            }
            return result;
        }
        #endregion
        #region channel function

        /// <summary>
        /// Downloads a photo to its SavePath through the shared client unless an image already
        /// exists there. Only a directory failure produces an error code; download and write
        /// failures still return NOERROR.
        /// </summary>
        public int SavePhoto(ChannelInfo channel, PhotoInfo photo)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            result = CheckDirectory(@"C:\DORMETRO_DigitalFrame\");
            if (result != (int)DFPLUGININFOR.NOERROR)
            {
                //Directory Create Error.
                return result;
            }
            // Checks the target directory first, so a null channel still creates the directory and
            // then returns without downloading.
            if (channel == null) return result;
            // An existing image file at SavePath counts as already saved and is not downloaded
            // again.
            if (!DFGeneralFunction.CheckImageExist(photo.SavePath))
            {
                FileStream fs = null;
                Stream reader = null;
                try
                {
                    // If the request or the file open fails, the method returns without writing
                    // anything.
                    reader = picasaservice.Query(new Uri(photo.WebPath));
                    fs = new FileStream(photo.SavePath, FileMode.OpenOrCreate);
                }
                catch (Exception exp)
                {
                    if (reader != null) reader.Close();
                    return result;
                }
                BinaryWriter w = new BinaryWriter(fs);

                byte[] buf = new byte[1024];
                int size = 0;
                int total = 0;
                // Copies the stream to disk in 1 KB chunks.
                try
                {
                    while ((size = reader.Read(buf, 0, 1024)) > 0)
                    {
                        w.Write(buf, 0, size);
                        total += size;
                    }
                    reader.Close();
                    w.Close();
                    fs.Close();
                }
                catch (Exception e)
                {
                    // A failure during the copy closes all streams and deletes the partial file,
                    // so a later call downloads it again instead of finding a damaged image.
                    w.Close();
                    fs.Close();
                    if (reader != null) reader.Close();
                    DFGeneralFunction.DeleteFile(photo.SavePath);
                }
            }
            return result;
        }

        /// <summary>
        /// Verifies a channel's account without listing anything. Own-account channels must log in,
        /// and public-account channels must have a readable album feed; any other mode passes. The
        /// shared client is reset as a side effect.
        /// </summary>
        public int CheckAccount(ChannelInfo channel)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            picasaservice = new PicasaService("2ndWnd");
            switch (channel.AlbumMode)
            {
                case ALBUMMODE.MYALBUM:
                    // The login test uses its own client, so the shared client stays
                    // unauthenticated after this check.
                    PicasaService tarService = new PicasaService(DateTime.Today.Millisecond.ToString());
                    tarService.setUserCredentials(channel.Account, channel.Password);
                    try
                    { tarService.SetAuthenticationToken(tarService.QueryAuthenticationToken()); }
                    catch (Exception e)
                    {
                        result = (int)DFPLUGININFOR.ERROR_LOGIN_FAILED;
                    }
                    break;
                case ALBUMMODE.GENERALACCOUNT:
                    AlbumQuery query = new AlbumQuery();
                    PicasaFeed feed = null;
                    try
                    {
                        // Waits one second before querying the account's album feed. A null feed
                        // or any exception, such as an unknown user, is reported as
                        // ERROR_LOGIN_FAILED.
                        query.Uri = new Uri(PicasaQuery.CreatePicasaUri(channel.Account));
                        Thread.Sleep(1000);
                        feed = picasaservice.Query(query);
                        if (feed == null)
                        {
                            result = (int)DFPLUGININFOR.ERROR_LOGIN_FAILED;
                        }
                    }
                    catch (Exception e)
                    {
                        result = (int)DFPLUGININFOR.ERROR_LOGIN_FAILED;
                    }
                    break;
                default:
                    //Need not to check
                    break;
            }
            return result;
        }

        /// <summary>
        /// check the directory is exist or not
        /// </summary>
        /// <param name="path">the directory name</param>
        /// <returns>result code</returns>
        private int CheckDirectory(string path)
        {
            // Creates the directory if it is missing, then reads back its Exists state; if that
            // read says false, the call returns ERROR_DIRECTORY_FAIL. Errors thrown by
            // CreateDirectory are not caught here.
            int result = (int)DFPLUGININFOR.NOERROR;
            if (!Directory.Exists(path))
            {
                DirectoryInfo info = Directory.CreateDirectory(path);
                if (!info.Exists)
                {
                    result = (int)DFPLUGININFOR.ERROR_DIRECTORY_FAIL;
                }
            }

            return result;
        }

        /// <summary>
        /// Reorders photos in place when the channel plays randomly; other play styles leave the
        /// order unchanged. It always returns NOERROR.
        /// </summary>
        private int ProcessPhoto(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            switch (channel.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:
                    PhotoInfoCollection tmplist = new PhotoInfoCollection();
                    photos.CopyTo(tmplist);
                    photos.Clear();
                    // RandomShuffle supplies a list of indexes into the copied list. Each index
                    // picks the photo for the next position, so the new order is exactly what that
                    // list holds.
                    List<int> order = DFGeneralFunction.RandomShuffle(tmplist.Count);
                    for (int i = 0; i < order.Count; i++)
                    {
                        photos.Add(tmplist[order[i]]);
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Narrows the album list to the channel's selected album ids when the channel does not
        /// play all albums. With PlayAll set or no ids selected, the list is left as it is.
        /// </summary>
        private int ProcessAlbum(ref ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            int result = (int)DFPLUGININFOR.NOERROR;

            if (!channel.PlayAll && channel.AlbumId.Count != 0)
            {
                AlbumInfoCollection tmp = new AlbumInfoCollection();
                tmp.Clear();
                albums.CopyTo(tmp);
                albums.Clear();
                // Output follows the order of channel.AlbumId, not the feed order. Ids with no
                // matching album are dropped, and an id listed twice adds its album twice.
                foreach (string selectedalbumid in channel.AlbumId)
                {
                    foreach (AlbumInfo ainfo in tmp)
                    {
                        if (ainfo.Id == selectedalbumid)
                        {
                            albums.Add(ainfo);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the link stored in Tag, which the account overload of GetPhotoList sets to the
        /// photo's web page. The result code is always NOERROR.
        /// </summary>
        public int GetPhotoURL(ChannelInfo channel, PhotoInfo photo, ref string url)
        {
            int result = (int)DFPLUGININFOR.NOERROR;
            url = photo.Tag;
            return result;
        }

        #endregion

        #region Global function
        /// <summary>
        /// Maps the host's angle codes to clockwise GDI+ rotations: U is none, R is 90, D is 180
        /// and L is 270. Any other value means no rotation.
        /// </summary>
        private System.Drawing.RotateFlipType ConvertIntAngle(int angle)
        {
            if (angle == (int)DigitalFrame.PluginInterface.ANGLE.U) return System.Drawing.RotateFlipType.RotateNoneFlipNone;
            else if (angle == (int)DigitalFrame.PluginInterface.ANGLE.R) return System.Drawing.RotateFlipType.Rotate90FlipNone;
            else if (angle == (int)DigitalFrame.PluginInterface.ANGLE.D) return System.Drawing.RotateFlipType.Rotate180FlipNone;
            else if (angle == (int)DigitalFrame.PluginInterface.ANGLE.L) return System.Drawing.RotateFlipType.Rotate270FlipNone;
            else return System.Drawing.RotateFlipType.RotateNoneFlipNone;
        }
        /// <summary>
        /// Shrinks an image to fit inside size while keeping its aspect ratio, and never enlarges
        /// it. It returns the same object when nothing changes, so callers must compare references
        /// before disposing.
        /// </summary>
        public static System.Drawing.Image ScaleImagedown(System.Drawing.Image image, Size size)
        {
            // No scaling is done when the image already fits, or when either target dimension is
            // zero, which callers use to mean no size limit.
            if (((image.Height <= size.Height) && (image.Width <= size.Width)) || ((size.Height == 0) || (size.Width == 0)))
                return image;
            int newWidth = (int)size.Width;
            int newHeight = (int)size.Height;

            // Fits the limiting side. For example, 1600x1200 into 800x800: the scaled height 600
            // does not exceed 800, but the scaled width is over 800, so the width stays 800 and
            // the height becomes 1200*800/1600 = 600, giving 800x600. A 1200x1600 image instead
            // gives 600x800.
            if ((image.Height * size.Width / image.Width) > size.Height)
            {
                newWidth = (image.Width * (int)size.Height / image.Height);
            }
            else if ((image.Width * size.Height / image.Height) > size.Width)
            {
                newHeight = (image.Height * (int)size.Width / image.Width);
            }

            // Draws onto a new bitmap with high-quality bicubic settings. The new bitmap has no
            // metadata, which is why ProcessPhoto copies the property items back afterwards.
            System.Drawing.Bitmap newBitmap = new System.Drawing.Bitmap(newWidth, newHeight);
            System.Drawing.Graphics graphics =
              System.Drawing.Graphics.FromImage(newBitmap);
            graphics.InterpolationMode =
               System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode =
               System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            graphics.DrawImage(image, 0, 0, newWidth, newHeight);

            graphics.Dispose();
            return newBitmap;
        }
        #endregion
		/// <summary>
		/// Formats a time as a short date followed by a space and a short time, always in US
		/// English, so the text does not depend on the machine's culture.
		/// </summary>
		private string formatDateTime(DateTime d)
		{

			CultureInfo provider = new CultureInfo("en-US");
			string dated = string.Empty;

			dated = d.ToString("d", provider) + " " + d.ToString("t", provider);
			return dated;
		}

        #region plugin interface function
        /// <summary>
        /// Returns the localized plugin name. An invalid language name is ignored and the previous
        /// Resources culture stays in effect.
        /// </summary>
        public string GetPluginName(string language)
        {
            try
            {
                Resources.Culture = new CultureInfo(language);
            }
            catch
            {
                ;
            }
            return Resources.String_Plugin_Name;

        }
        /// <summary>
        /// Same culture handling as GetPluginName, applied to the localized description string.
        /// </summary>
        public string GetPluginDescription(string language)
        {
            try
            {
                Resources.Culture = new CultureInfo(language);
            }
            catch
            {
                ;
            }
            return Resources.String_Plunin_Description;
        }
        #endregion
    }
}
