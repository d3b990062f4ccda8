/*
 * Connects a digital-frame host to Flickr through the FlickrNet client. For each channel it checks
 * the account, token or keyword, builds a list of albums, lists each album's photos and downloads
 * each photo as a JPEG scaled to fit 800x480. Data moves in a chain: RetrieveAlbumList produces
 * AlbumInfo entries. RetrievePhotoList narrows a channel to one of those albums and yields
 * PhotoInfo entries. RetrievePhoto or SavePhoto then fetches the pixels, and ProcessPhoto rotates
 * and rescales the bytes RetrievePhoto stored in Bmp. All service calls go through the one
 * `flickr` field. GetAlbumList, CheckAuthAccount and startAuthenticate replace that field, so
 * every later call uses whichever client was built last. startAuthenticate must run before
 * CheckAuthAccount's token-less path, because that path spends the frob it leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Web;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;

using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;

using FlickrNet;

using PhotoInfo = DigitalFrame.StructureDefine.PhotoInfo;

namespace FlickrPlugin
{
    /// <summary>
    /// Implements the host's DFPlugin contract. One instance owns one shared Flickr client, one
    /// JPEG encoder setting and the state of the sign-in steps.
    /// </summary>
    class PlugIn : DFPlugin
    {
        /// <summary>
        /// RetrieveAlbumList and RetrievePhotoList pass the value stored here to
        /// Host.ReplyChannelError as the plugin that reports a channel error.
        /// </summary>
        public DFPlugin customer
        {
            get { return m_Plugin; }
            set { m_Plugin = value; }
        }
        //variable
        private ChannelInfo m_ChannelInfo = new ChannelInfo();
        private Hashtable m_customizeddata = new Hashtable();

        //property
        public string DllName
        {
            get { return m_strName; }
        }
        public DFPluginHost Host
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


        // CheckValid's results under the names keyword_input's switch gives them (the DFPlugin
        // interface cannot hold constants).
        public const int DFP_CONTINUE = ERRORCODE.SUCCESS;
        /// <summary>
        /// A keyword search that finds zero photos ends here, because GetPhotoCount returns
        /// NOTFOUND_ERROR for it.
        /// </summary>
        public const int DFP_KEYWORD_INVALID = ERRORCODE.NOTFOUND_ERROR;
        /// <summary>
        /// A keyword search that throws ends here, because GetPhotoCount maps any exception to
        /// ERROR_GENERAL.
        /// </summary>
        public const int DFP_SERVER_NA = ERRORCODE.ERROR_GENERAL;

        /// <summary>
        /// Page size for photo-set and search requests. It is also the photo count used for keyword
        /// channels whose DownloadLimit is 0, and the divisor for the page-count cap in the keyword
        /// search.
        /// </summary>
        private int MaxNumberPerPage = 500;
        string m_strName;
        DFPluginHost m_Host;
        DFPlugin m_Plugin;
        string pluginguid;
        string m_description;
        /// <summary>
        /// Every Flickr client this class creates is built from this key and the secret below. The
        /// public GetPhotoList and GetAccountAlbumList take an apikey parameter of the same name
        /// that hides this field inside them.
        /// </summary>
        string apikey = "YOUR_FLICKR_API_KEY";
        string secret = "YOUR_FLICKR_SECRET";
        /// <summary>
        /// Filled only when CheckAuthAccount exchanges a frob successfully; getToken returns it,
        /// and it stays "" until then.
        /// </summary>
        private string token = "";
        private string curUserName = "";
        /// <summary>
        /// Set by startAuthenticate and read by CheckAuthAccount when the channel carries no stored
        /// token. Without a prior startAuthenticate the exchange gets no frob and fails.
        /// </summary>
        private string frob;

        
        /// <summary>
        /// The one client for all service calls. Methods that replace it change the client every
        /// later method works with, including the timeout set on it.
        /// </summary>
        Flickr flickr;
        /// <summary>
        /// The JPEG encoder found in the constructor. It stays null if the system lists no encoder
        /// with that MIME type.
        /// </summary>
        private System.Drawing.Imaging.ImageCodecInfo m_imagecodec;
        /// <summary>
        /// One-slot parameter set that carries JPEG quality 95 to every Save call in this class.
        /// </summary>
        private EncoderParameters m_imagequality = new EncoderParameters();

        /// <summary>
        /// Picks the JPEG encoder, fixes quality at 95, sets the fixed name, id and description,
        /// and builds an unauthenticated client. No sign-in happens here.
        /// </summary>
        public PlugIn()
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders()) 
            {
                if (codec.MimeType == "image/jpeg")
                {
                    m_imagecodec = codec;
                    break;
                }
            }

            // The parameterless EncoderParameters constructor allocates one slot, so index 0 is
            // the only entry.
            m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);

            m_strName = "Flickr";

            pluginguid = "{3CD1F777-FA1A-431b-AF18-38C37AFB7C7D}";

            m_description = "Subscribe photos in www.flickr.com.";
            // CacheDisabled is static, so turning off FlickrNet's response cache applies to every
            // client in the process, including those built later.
            Flickr.CacheDisabled = true;
            flickr = new Flickr(apikey, secret);
        }

        /// <summary>
        /// Chooses a dialog from the channel. A null channel opens MainWindow to create a
        /// subscription. Otherwise the album mode, and for ALBUMCLASS the album class, picks the
        /// matching edit dialog. Each dialog gets this plugin and the host and opens at startX,
        /// startY. ShowDialog is modal, so Show returns only after the dialog closes. An ALBUMCLASS
        /// channel whose class is neither HOT nor SEARCH opens nothing.
        /// </summary>
        public void Show(DigitalFrame.StructureDefine.ChannelInfo ch, string language, double startX, double startY)
        {
            // Set before any dialog is built so its resource strings use the requested language.
            // An unknown culture name throws here, because this call is not wrapped the way
            // GetPluginName's is.
            FlickrPlugin.Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            if (null == ch)
            {
                MainWindow dlg = new MainWindow();
                dlg.m_plugin = this;
                dlg.m_host = this.Host;
                dlg.Left = startX;
                dlg.Top = startY;
                dlg.ShowDialog();
            }
            else
            {
                if (null != ch)
                {
                    switch (ch.AlbumMode)
                    {
                        case (ALBUMMODE.MYALBUM):
                            {
                                MyAccount_Modify dlg = new MyAccount_Modify();
                                dlg.m_plugin = this;
                                dlg.m_host = this.Host;
                                dlg.SetChannelInfo(ch);
                                dlg.Left = startX;
                                dlg.Top = startY;
                                dlg.ShowDialog();
                            }break;
                        case (ALBUMMODE.GENERALACCOUNT):
                            {
                                General_Modify dlg = new General_Modify();
                                dlg.m_plugin = this;
                                dlg.m_host = this.Host;
                                // General_Modify is the one dialog that also receives the channel
                                // through MyChannel in addition to SetChannelInfo.
                                dlg.MyChannel = ch;
                                dlg.SetChannelInfo(ch);
                                dlg.Left = startX;
                                dlg.Top = startY;
                                dlg.ShowDialog();
                            }break;
                        case (ALBUMMODE.ALBUMCLASS):
                            {
                                switch (ch.AlbumClass)
                                {
                                    case (ALBUMCLASS.HOT):
                                        {
                                            Interesting_Modify dlg = new Interesting_Modify();
                                            dlg.m_plugin = this;
                                            dlg.m_host = this.Host;
                                            dlg.SetChannelInfo(ch);
                                            dlg.Left = startX;
                                            dlg.Top = startY;
                                            dlg.ShowDialog();
                                        }break;
                                    case (ALBUMCLASS.SEARCH):
                                        {
                                            Keyword_Modify dlg = new Keyword_Modify();
                                            dlg.m_plugin = this;
                                            dlg.m_host = this.Host;
                                            dlg.SetChannelInfo(ch);
                                            dlg.Left = startX;
                                            dlg.Top = startY;
                                            dlg.ShowDialog();
                                        }break;
                                }
                            }break;
                    }
                }
            }

        }



        /// <summary>
        /// Resolves a user name to a user id. Any exception, whether the name is unknown or the
        /// service fails, gives String.Empty, so callers cannot tell the two apart.
        /// </summary>
        public string GetUserId(string account)
        {
            try
            {
                FoundUser nuser = flickr.PeopleFindByUsername(account);
                return nuser.UserId;
            }
            catch (Exception err)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Resolves a user id to its user name, with String.Empty for any failure.
        /// </summary>
        public string GetUserName(string userid)
        {
            try
            {
                FlickrNet.Person nuser = flickr.PeopleGetInfo(userid);
                return nuser.UserName;
            }
            catch (Exception err)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Resolves a profile or photo URL to its user name through the URL lookup call, with
        /// String.Empty for any failure.
        /// </summary>
        public string GetUserNameByURL(string url)
        {
            try
            {
                FoundUser nuser = flickr.UrlsLookupUser(url);
                return nuser.Username;
            }
            catch (Exception err)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Runs the check that fits the album mode. ALBUMCLASS channels run a keyword search on
        /// ch.Keyword whatever their class. GENERALACCOUNT needs only a successful user lookup.
        /// MYALBUM needs a working token or a frob exchange. Any other mode passes as SUCCESS.
        /// </summary>
        public int CheckValid(ChannelInfo ch)
        {
            if (ch.AlbumMode == ALBUMMODE.ALBUMCLASS)//other
            {
                int nphotocount = 0;
                // Only the returned code counts; the photo count written to nphotocount is
                // dropped.
                return GetPhotoCount(ch, out nphotocount);
            }
            else if (ch.AlbumMode == ALBUMMODE.GENERALACCOUNT)//general account
            {
                return this.CheckAccount(ch);
            }
            else if (ch.AlbumMode == ALBUMMODE.MYALBUM)//my account
            {
                return this.CheckAuthAccount(ch);
            }

            return ERRORCODE.SUCCESS;
        }

        /// <summary>
        /// Searches ch.Keyword with 10 results per page only to read TotalPhotos. A thrown search
        /// gives ERROR_GENERAL with photocount 0. Zero hits give NOTFOUND_ERROR with photocount 0.
        /// Any positive total gives SUCCESS with that total.
        /// </summary>
        private int GetPhotoCount(ChannelInfo ch, out int photocount)
        {
            int nresult = ERRORCODE.SUCCESS;
            PhotoSearchOptions photoSearchOptions = new PhotoSearchOptions();
            photoSearchOptions.Text = ch.Keyword;
            photoSearchOptions.PerPage = 10;
            Photos photos = new Photos();
            photocount = 0;
            try
            {
                photos = flickr.PhotosSearch(photoSearchOptions);
            }
            catch (Exception)
            {
                nresult = ERRORCODE.ERROR_GENERAL;
                return nresult;
            }

            // TotalPhotos is cast to int, so the count is copied out before the zero test.
            photocount = (int)photos.TotalPhotos;
            if (0 == photos.TotalPhotos) return ERRORCODE.NOTFOUND_ERROR;

            return nresult;
        }

        /// <summary>
        /// Any non-success code goes to the host through ReplyChannelError, yet the albums gathered
        /// so far are still returned. For example, when listing the photo sets fails,
        /// GetAccountAlbumList has already added the "All Photos" entry, so the caller gets one
        /// album along with the error.
        /// </summary>
        public AlbumInfoCollection RetrieveAlbumList(ChannelInfo ch)
        {
            AlbumInfoCollection albums = new AlbumInfoCollection();

            int nresult = 0;
            nresult = GetAlbumList(ref ch, ref albums);
            
            if (CHECKERROR(nresult)) 
                m_Host.ReplyChannelError(m_Plugin, nresult);

            return albums;
        }

        /// <summary>
        /// Narrows the channel to the single given album: both AlbumAccount and AlbumId end up
        /// holding one entry. The account-mode loop in GetAllPhotos therefore runs once and reads
        /// index 0 of both lists. A null ch is replaced by a fresh ChannelInfo.
        /// </summary>
        public PhotoInfoCollection RetrievePhotoList(ChannelInfo ch, AlbumInfo album)
        {
            PhotoInfoCollection photos = new PhotoInfoCollection();

            int nresult = ERRORCODE.SUCCESS;

            ChannelInfo nch = new ChannelInfo();
            if (null != ch) nch = ch.Clone();
            nch.AlbumAccount.Clear();
            nch.AlbumAccount.Add(album.Account);
            nch.AlbumId.Clear();
            nch.AlbumId.Add(album.Id);
            nresult = GetAllPhotos(nch, ref photos);

            // As in RetrieveAlbumList, an error is reported to the host, but the photos collected
            // before it are still returned.
            if (CHECKERROR(nresult))
                m_Host.ReplyChannelError(m_Plugin, nresult);

            return photos;
        }

        /// <summary>
        /// Downloads one photo and stores it in Bmp as a JPEG that fits 800x480. When the
        /// description is empty, it also fills in the description and the date taken. A photo with
        /// no WebPath, or whose three download attempts all fail, comes back with Bmp untouched.
        /// </summary>
        public PhotoInfo RetrievePhoto(ChannelInfo ch, PhotoInfo photo)
        {
            string webpath = photo.WebPath;
            string savepath = photo.SavePath;
            Stream stream = null;
            // Both null and "" count as missing, and the photo is returned without any network
            // call.
            if (null == photo.WebPath || photo.WebPath == string.Empty)
                return photo;

            // The 20 second timeout stays on the shared client after this call, so later requests
            // through the same client use it as well.
            flickr.HttpTimeout = 20000;
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    Sizes sizes = flickr.PhotosGetSizes(photo.Id);
                    // A larger source is used only when the size list has exactly five entries and
                    // the fifth fits within 1024 by 1024. For example, five sizes with the fifth
                    // at 1024x768 switch to that URL. Six sizes, or a fifth at 1600x1200, keep the
                    // medium URL from WebPath.
                    if (sizes.SizeCollection.Length == 5 && sizes.SizeCollection[4].Width <= 1024 && sizes.SizeCollection[4].Height <= 1024)
                    {
                        webpath = sizes.SizeCollection[4].Source;
                    }

                    stream = flickr.DownloadPicture(webpath);
                    break;
                }
                catch (Exception)
                {
                }
                // A successful attempt breaks out before this test, so it is reached only after a
                // failure. On the third failure (i == 2) the photo is returned as it came in.
                if (2 == i)
                    return photo;
            }

            Image image = null;
            try
            {
            image = Image.FromStream(stream, false, false);
            // The == test matches only "". A null Description is not equal to string.Empty, so it
            // skips the info lookup and stays null.
            if(string.Empty == photo.Description)
            {
                FlickrNet.PhotoInfo pinfo = new FlickrNet.PhotoInfo();
                // If the info call throws, pinfo stays a default instance, so the description
                // comes out empty and the title fallback uses that default's Title.
                try { pinfo = flickr.PhotosGetInfo(photo.Id);}
                catch(Exception) { }
                photo.Description = pinfo.Description ?? string.Empty;
                // The non-greedy pattern drops every tag, across line breaks too, before entities
                // are decoded; decoding first would turn an escaped "&lt;b&gt;" into a tag that
                // then got removed.
                photo.Description = Regex.Replace(photo.Description, @"<(.|\n)*?>", string.Empty);
                photo.Description = HttpUtility.HtmlDecode(photo.Description);
                if (photo.Description == string.Empty)
                {
                    // A description that is empty after stripping tags and decoding falls back to
                    // the photo title.
                    photo.Description = pinfo.Title;
                }
                // The taken date is stored as text through formatDateTime, in the fixed en-US
                // short date and time form.
                if (null != pinfo.Dates) photo.DateTime = formatDateTime(pinfo.Dates.TakenDate);
            }
            
            using (MemoryStream memorystream = new MemoryStream())
            {
                // ScaleImagedown2 returns the decoded image itself when it already fits 800x480.
                // That is why disposal below checks scaled != image, so the same object is not
                // disposed twice.
                Image scaled = ScaleImagedown2(image, new System.Windows.Size(800, 480));
                // Copies each metadata item from the source onto the rescaled bitmap one at a
                // time. An item the new bitmap rejects is skipped without stopping the rest.
                foreach (PropertyItem prop in image.PropertyItems)
                    try { scaled.SetPropertyItem(prop); } catch (Exception) { }

                if (null != scaled.PropertyItems && 0 < scaled.PropertyItems.Length)
                { try { scaled.SetPropertyItem(scaled.PropertyItems[0]); } catch (Exception) { } }

                // Saving falls back in stages. The first attempt keeps all metadata. If it fails
                // and there are more than 40 items, the items at index 40 and above are removed
                // and the save is retried. With 40 or fewer items, all of them are removed
                // instead. If the trimmed retry throws, the outer catch removes everything and
                // tries once more. For example, 55 items lose indexes 54 down to 40 and keep 40.
                // Removing from the end keeps the lower indexes pointing at the same items.
                // SetLength(0) discards partial output from a failed attempt.
                try { scaled.Save(memorystream, m_imagecodec, m_imagequality); }
                catch (Exception)
                {
                    try
                    {
                        if (null != scaled.PropertyItems && 40 < scaled.PropertyItems.Length)
                        {
                            for (int i = scaled.PropertyItems.Length - 1; 40 <= i; i--) 
                                try { scaled.RemovePropertyItem(scaled.PropertyIdList[i]); } catch (Exception) { }
                            scaled.SetPropertyItem(scaled.PropertyItems[0]);
                            memorystream.SetLength(0);
                            scaled.Save(memorystream, m_imagecodec, m_imagequality);
                        }
                        else
                        {
                            if(null != scaled.PropertyItems)
                                for (int i = scaled.PropertyItems.Length - 1; 0 <= i; i--)
                                    try { scaled.RemovePropertyItem(scaled.PropertyIdList[i]); } catch (Exception) { }
                            memorystream.SetLength(0);
                            try { scaled.Save(memorystream, m_imagecodec, m_imagequality); } catch (Exception) { }
                        }
                    }
                    catch (Exception)
                    {
                        if (null != scaled.PropertyItems)
                            for (int i = scaled.PropertyItems.Length - 1; 0 <= i; i--)
                                try { scaled.RemovePropertyItem(scaled.PropertyIdList[i]); } catch (Exception) { }
                        memorystream.SetLength(0);
                        try { scaled.Save(memorystream, m_imagecodec, m_imagequality); } catch (Exception) { }
                    }
                }

                // Bmp receives whatever the last save attempt left in the memory stream.
                photo.Bmp = memorystream.ToArray();
                if (scaled != image) scaled.Dispose();
            }
            }
            finally
            {
                // The decoded image is disposed only after encoding has finished. GDI+ reads from
                // the source stream for as long as the image is alive, so the stream is closed
                // after the image.
                if (null != image) image.Dispose();
                stream.Close();
            }
            return photo;
        }

        /// <summary>
        /// Fits the image inside the box while keeping its aspect ratio, and returns the same
        /// object when it already fits. Example with an 800x480 box: 1600x1200 gives 1200*800/1600
        /// = 600 &gt; 480, so the width becomes 1600*480/1200 = 640 and the result is 640x480. A
        /// 2000x500 image gives 200, which is not above 480, then 1920 &gt; 800, so the height
        /// becomes 500*800/2000 = 200 and the result is 800x200. The second test and both new sizes
        /// use integer division, which truncates.
        /// </summary>
        public System.Drawing.Image ScaleImagedown2(System.Drawing.Image image, System.Windows.Size size)
        {
            if (image.Height <= size.Height && image.Width <= size.Width)
            {
                return image;
            }
            int newWidth = (int)size.Width;
            int newHeight = (int)size.Height;
            if (image.Height * size.Width / image.Width > size.Height)
            {
                newWidth = image.Width * (int)size.Height / image.Height;
            }
            else if (image.Width * size.Height / image.Height > size.Width)
            {
                newHeight = image.Height * (int)size.Width / image.Width;
            }
            // The new bitmap is separate from the input; the caller owns it and must dispose it
            // when it is not the input.
            Bitmap result = new Bitmap(newWidth, newHeight);
            Graphics g = System.Drawing.Graphics.FromImage(result);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.DrawImage(image, 0, 0, newWidth, newHeight);
            g.Dispose();

            return result;
        }

        /// <summary>
        /// Rotates, then scales to width x height, keeping aspect ratio, and re-encodes as JPEG at
        /// quality 95. Bmp must hold a decodable image; if the clone is null or rotating fails, the
        /// original bytes come back untouched (a clone that throws falls back to the decoded image).
        /// </summary>
        public byte[] ProcessPhoto(ChannelInfo ch, int angle, int width, int height, PhotoInfo photo)
        {
            // The stream stays open through the using block until the result is built, because
            // GDI+ may read from the source stream for as long as the decoded image is alive.
            using (MemoryStream memorystream = new MemoryStream(photo.Bmp))
            {
                System.Windows.Size newsize = new System.Windows.Size(width, height);
                Image image = Image.FromStream(memorystream, false, false);

                Image newImage = null;
                // Rotation works on a copy, so the unrotated image can still supply the metadata
                // items copied further down. If cloning throws, the original is rotated in place.
                try { newImage = (System.Drawing.Image)image.Clone(); }
                catch (Exception) { newImage = image; }
                if (null == newImage) return photo.Bmp;

                // If rotating throws, both images are disposed and the original bytes are
                // returned. The newImage != image test keeps a shared object from being disposed
                // twice.
                try { newImage.RotateFlip(ConvertIntAngle(angle)); } catch (Exception) { if (newImage != image) newImage.Dispose(); image.Dispose(); return photo.Bmp; }
                Image rotated = newImage;
                // Uses the static ScaleImagedown. A width or height of 0 there returns the rotated
                // image unscaled, so a zero size means "rotate only".
                newImage = ScaleImagedown(newImage, newsize);
                // Disposes the rotated copy only when scaling produced a new bitmap and that copy
                // is not the original image itself.
                if (rotated != newImage && rotated != image) rotated.Dispose();
                // Metadata is taken from the image as it was before rotation and copied item by
                // item onto the final bitmap. Items it rejects are skipped.
                foreach (PropertyItem prop in image.PropertyItems)
                    try { newImage.SetPropertyItem(prop); } catch (Exception) { }
                using (MemoryStream stream = new MemoryStream())
                {
                    if (null != newImage.PropertyItems && 0 < newImage.PropertyItems.Length) 
                    { try { newImage.SetPropertyItem(newImage.PropertyItems[0]); } catch (Exception) { } }

                    // The same staged fallback as in RetrievePhoto: full metadata first, then
                    // trimming to the first 40 items or dropping all of them, with SetLength(0)
                    // clearing any partial output before each retry.
                    try { newImage.Save(stream, m_imagecodec, m_imagequality); }
                    catch (Exception)
                    {
                        try
                        {
                            if (null != newImage.PropertyItems && 40 < newImage.PropertyItems.Length)
                            {
                                for (int i = newImage.PropertyItems.Length - 1; 40 <= i; i--)
                                    try { newImage.RemovePropertyItem(newImage.PropertyIdList[i]); } catch (Exception) { }
                                newImage.SetPropertyItem(newImage.PropertyItems[0]);
                                stream.SetLength(0);
                                newImage.Save(stream, m_imagecodec, m_imagequality);
                            }
                            else
                            {
                                if (null != newImage.PropertyItems)
                                    for (int i = newImage.PropertyItems.Length - 1; 0 <= i; i--)
                                        try { newImage.RemovePropertyItem(newImage.PropertyIdList[i]); } catch (Exception) { }
                                stream.SetLength(0);
                                try { newImage.Save(stream, m_imagecodec, m_imagequality); } catch (Exception) { }
                            }
                        }
                        catch (Exception)
                        {
                            if (null != newImage.PropertyItems)
                                for (int i = newImage.PropertyItems.Length - 1; 0 <= i; i--)
                                    try { newImage.RemovePropertyItem(newImage.PropertyIdList[i]); } catch (Exception) { }
                            stream.SetLength(0);
                            try { newImage.Save(stream, m_imagecodec, m_imagequality); } catch (Exception) { }
                        }
                    }
                    // The returned bytes are whatever the last save left in the stream. Both
                    // images are disposed before returning, and the shared-object test protects
                    // the case where no new bitmap was made.
                    byte[] result = stream.ToArray();
                    if (newImage != image) newImage.Dispose();
                    image.Dispose();
                    return result;
                }
            }
        }

        /// <summary>
        /// Always reports MYALBUM, whatever the channel or SetModeNumber has done.
        /// </summary>
        public int getModeNumber()
        {
            return (int)ALBUMMODE.MYALBUM;
        }
        /// <summary>
        /// Always reports GENERALACCOUNT as the mode number.
        /// </summary>
        public int ChangeModeNumber()
        {
            return (int)ALBUMMODE.GENERALACCOUNT;
        }

        /// <summary>
        /// Uses the same aspect-ratio arithmetic as ScaleImagedown2, plus an early return of the
        /// input when either target side is 0. ProcessPhoto relies on that early return when it
        /// gets a zero width or height.
        /// </summary>
        public static System.Drawing.Image ScaleImagedown(System.Drawing.Image image, System.Windows.Size size)
        {
            if ((image.Height <= size.Height && image.Width <= size.Width) || 0 == size.Height || 0 == size.Width)
            {
                return image;
            }
            int newWidth = (int)size.Width;
            int newHeight = (int)size.Height;
            if (image.Height * size.Width / image.Width > size.Height)
            {
                newWidth = image.Width * (int)size.Height / image.Height;
            }
            else if (image.Width * size.Height / image.Height > size.Width)
            {
                newHeight = image.Height * (int)size.Width / image.Width;
            }
            Bitmap result = new Bitmap(newWidth, newHeight);
            Graphics g = System.Drawing.Graphics.FromImage(result);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.DrawImage(image, 0, 0, newWidth, newHeight);
            g.Dispose();

            return result;
        }

        /// <summary>
        /// Maps the host's four ANGLE values to GDI+ rotations. R is 90, D is 180 and L is 270
        /// degrees, each clockwise in RotateFlipType's convention. U, and any value outside the
        /// four, means no rotation.
        /// </summary>
        private System.Drawing.RotateFlipType ConvertIntAngle(int angle)
        {
            if (angle == (int)ANGLE.U)
            {
                return System.Drawing.RotateFlipType.RotateNoneFlipNone;
            }
            else if (angle == (int)ANGLE.R)
            {
                return System.Drawing.RotateFlipType.Rotate90FlipNone;
            }
            else if (angle == (int)ANGLE.D)
            {
                return System.Drawing.RotateFlipType.Rotate180FlipNone;
            }
            else if (angle == (int)ANGLE.L)
            {
                return System.Drawing.RotateFlipType.Rotate270FlipNone;
            }
            return System.Drawing.RotateFlipType.RotateNoneFlipNone;
        }
        /// <summary>
        /// Copies the listed ChannelInfo members into m_ChannelInfo one by one. A member that is
        /// not named here is not carried over.
        /// </summary>
        public void SetChannelData(DigitalFrame.StructureDefine.ChannelInfo ch)
        {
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
        /// Takes a mode number and changes no state, so getModeNumber keeps returning MYALBUM.
        /// </summary>
        public void SetModeNumber(int modenumber)
        {
            
        }

        /// <summary>
        /// Returns true for any code other than SUCCESS, so callers read true as "stop and report".
        /// </summary>
        private bool CHECKERROR(int result)
        {
            bool bRet = false;
            if (result != DigitalFrame.PluginInterface.ERRORCODE.SUCCESS) bRet = true;
            return bRet;

        }


        /// <summary>
        /// Every call builds a new unauthenticated client first, so a signed-in client left by an
        /// earlier call is dropped unless the MYALBUM branch below replaces it again.
        /// </summary>
        public int GetAlbumList(ref ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            // The pseudo-album built here is added only for HOT and SEARCH channels. Its id
            // matches the AlbumId that the private GetPhotoList stamps on their photos.
            int nresult = ERRORCODE.SUCCESS;
            AlbumInfo allphoto = new AlbumInfo();
            allphoto.Title = "Untitled";
            allphoto.Id = "DORMETRO-Untitled-Album";
            allphoto.AlbumGUID = "DORMETRO-Untitled-Album";
            // A null channel returns NOTFOUND_ERROR before the shared client is replaced.
            if (null == channel)
            {
                return ERRORCODE.NOTFOUND_ERROR;
            }

            // Resets the shared client to an unauthenticated one, so GENERALACCOUNT and ALBUMCLASS
            // listings never use a token left by an earlier sign-in.
            flickr = new Flickr(apikey, secret);
            switch (channel.AlbumMode)
            {
                case (ALBUMMODE.MYALBUM):
                    {
                        // Signs in with the stored token only when "hideAllPrivate" holds exactly
                        // "no". Any other value keeps the unauthenticated client built just above.
                        if ((string)channel.CustomizedData["hideAllPrivate"] == "no")
                        {

                            flickr = new Flickr(apikey, secret, (string)channel.CustomizedData["token"]);

                            try
                            {
                                flickr.TestLogin();
                            }
                            catch (Exception ex)
                            {
                                // A failed token check returns 33030, the same code the
                                // user-lookup paths return, and no albums are listed.
                                nresult = 33030;
                                return nresult;
                            }
                        }

                        // Account channels list albums by the channel's user name and then filter
                        // them with ProcessAlbum. A listing error returns before filtering.
                        nresult = GetAccountAlbumList(channel.Resource, apikey, channel.Account, ref albums);
                        if (CHECKERROR(nresult)) return nresult;

                        nresult = ProcessAlbum(ref channel, ref albums);
                        if (CHECKERROR(nresult)) return nresult;
                        break;
                    }
                case (ALBUMMODE.GENERALACCOUNT):
                    {
                        nresult = GetAccountAlbumList(channel.Resource, apikey, channel.Account, ref albums);
                        if (CHECKERROR(nresult)) return nresult;

                        nresult = ProcessAlbum(ref channel, ref albums);
                        if (CHECKERROR(nresult)) return nresult;
                        break;
                    }
                case (ALBUMMODE.ALBUMCLASS):
                    {
                        switch (channel.AlbumClass)
                        {
                            // HOT and SEARCH each get the single pseudo-album, with the channel
                            // URL as its address. Other classes get no album and SUCCESS.
                            case (ALBUMCLASS.HOT):
                            case (ALBUMCLASS.SEARCH):
                                {
                                    allphoto.AlbumURL = channel.ChannelURL;
                                    albums.Add(allphoto);
                                    break;
                                }
                        }
                        break;
                    }
            }
            return nresult;
        }

        /// <summary>
        /// The list starts with an "All Photos" pseudo-album carrying the special id that
        /// GetPhotoList recognises. One entry follows for each of the user's photo sets. The type
        /// parameter is not read here.
        /// </summary>
        public int GetAccountAlbumList(PhotoResource type, string apikey, string account, ref AlbumInfoCollection albums)
        {
            int nresult = ERRORCODE.SUCCESS;
            AlbumInfo allphoto = new AlbumInfo();
            allphoto.Title = "All Photos";
            allphoto.Account = account;
            allphoto.Id = "DORMETRO-All-Photos";
            allphoto.IsPublic = true;
            // GetUserId makes its own lookup; if it fails, the URL simply ends with an empty id
            // and the code goes on.
            allphoto.AlbumURL = "http://www.flickr.com/photos/" + GetUserId(account);

            double totalcount = 0;
            FoundUser nuser = null;
            try
            {
                nuser = flickr.PeopleFindByUsername(account);
            }
            catch (Exception err)
            {
                // A failed user lookup returns 33030 before anything is added to albums.
                return 33030;
            }

            PhotoSearchOptions photoSearchOptions = new PhotoSearchOptions(nuser.UserId);
            // One result per page is enough here, because only TotalPhotos is read as the album's
            // photo count.
            photoSearchOptions.PerPage = 1;
            photoSearchOptions.Page = 1;
            Photos photos = new Photos();
            try
            {
                photos = flickr.PhotosSearch(photoSearchOptions);
            }
            catch (Exception)
            {
                nresult = ERRORCODE.ERROR_GENERAL;
                return nresult;
            }
            PhotoCollection shots = photos.PhotoCollection;

            allphoto.PhotoCount = photos.TotalPhotos;
            // "All Photos" is added before the sets are requested, so a failure in the set listing
            // below still leaves it in albums.
            albums.Add(allphoto);

            Photosets nalbums = null;
            try
            {
                nalbums = flickr.PhotosetsGetList(nuser.UserId);
            }
            
            catch (Exception)
            {
                nresult = ERRORCODE.ERROR_GENERAL;
                return nresult;
            }
            if (null == nalbums) 
                return ERRORCODE.NOTFOUND_ERROR;

            Photoset[] albumslist = nalbums.PhotosetCollection;
            // Each photo set becomes an album with its own photo count. The set's Secret goes into
            // Password, and its URL is built from the user id and the set id.
            for (int i = 0; i < albumslist.Length; i++)
            {
                AlbumInfo spalbum = new AlbumInfo();
                spalbum.IsPublic = true;
                spalbum.Id = albumslist[i].PhotosetId;
                spalbum.Account = account;
                spalbum.Description = albumslist[i].Description;
                spalbum.PhotoCount = albumslist[i].NumberOfPhotos;
                totalcount = totalcount + spalbum.PhotoCount;
                spalbum.Title = albumslist[i].Title;
                spalbum.Password = albumslist[i].Secret;
                spalbum.AlbumURL = "http://www.flickr.com/photos/" + nuser.UserId + "/sets/" + spalbum.Id;
                albums.Add(spalbum);
            }
            return nresult;
        }

        public int GetAllPhotos(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int nresult = ERRORCODE.SUCCESS;
            switch (channel.AlbumMode)
            {
                case (ALBUMMODE.MYALBUM):
                case (ALBUMMODE.GENERALACCOUNT):
                    {
                        // Fetches each listed album in turn and appends its photos. Empty ids are
                        // skipped. AlbumAccount must have an entry at every index that AlbumId
                        // has. Only the last album's result code survives the loop. ProcessPhoto
                        // runs after each album, so in RANDOM mode the whole list gathered so far
                        // is reshuffled every time.
                        for (int i = 0; i < channel.AlbumId.Count; i++)
                        {
                            if (channel.AlbumId[i] == "") continue;
                            nresult = GetPhotoList(channel.Resource, apikey, channel.AlbumAccount[i], channel.AlbumId[i], ref photos);
                            ProcessPhoto(channel, ref photos);
                        }
                        // With no album ids, GetPhotoList gets a null id. Null matches neither
                        // branch there, so no photos are added and SUCCESS comes back.
                        if (channel.AlbumId.Count == 0)
                        {
                            nresult = GetPhotoList(channel.Resource, apikey, channel.Account, null, ref photos);
                        }
                        break;
                    }
                case (ALBUMMODE.ALBUMCLASS):
                    {
                        switch (channel.AlbumClass)
                        {
                            case (ALBUMCLASS.HOT):
                            case (ALBUMCLASS.SEARCH):
                                {
                                    // HOT and SEARCH use the private overload, which reads its
                                    // settings from the channel instead of an album id.
                                    nresult = GetPhotoList(channel, ref photos);
                                    break;
                                }
                        }
                        break;
                    }
            }

            return nresult;
        }
        
        /// <summary>
        /// id selects one photo set; the special "DORMETRO-All-Photos" id instead fetches every
        /// public photo of the account across all search pages.
        /// </summary>
        public int GetPhotoList(PhotoResource type, string apikey, string account, string id, ref PhotoInfoCollection photos)
        {
            // A null id matches neither branch below, so the method returns SUCCESS without adding
            // anything.
            int nresult = ERRORCODE.SUCCESS;

            AlbumInfo allphoto = new AlbumInfo();
            allphoto.Id = "DORMETRO-All-Photos";

            flickr.HttpTimeout = 20000;
            Photoset albuminfo = null;
            Photoset spalbum = null;
            if (id != null && id != allphoto.Id)
            {
                // Fetches the set's info and its first page together, up to three times. A throw
                // from either call retries both. After the third failure ERROR_GENERAL is
                // returned.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        albuminfo = flickr.PhotosetsGetInfo(id);
                        spalbum = flickr.PhotosetsGetPhotos(id, 1, MaxNumberPerPage);
                        break;
                    }
                    catch (Exception err)
                    {
                    }
                    if (i == 2) { nresult = ERRORCODE.ERROR_GENERAL; return nresult; }
                }
                // A null first page returns SUCCESS and adds no photos.
                if (null == spalbum) return nresult;

                PhotoCollection shots = new PhotoCollection();
                shots.AddRange(spalbum.PhotoCollection);
                // Fetches further pages only when the set holds more than one page. For example,
                // 1200 photos at 500 per page come back as page 1 with 500, page 2 bringing 1000
                // and page 3 bringing 1200, which ends the loop.
                if (albuminfo.NumberOfPhotos > MaxNumberPerPage)
                {
                    int page = 2;
                    // The loop ends when the count is reached or a page adds no photos; any failed
                    // page returns NOTFOUND_ERROR at once.
                    while (shots.Count < albuminfo.NumberOfPhotos)
                    {
                        Photoset pagePhotos = null;
                        try
                        {
                            pagePhotos = flickr.PhotosetsGetPhotos(id, page, MaxNumberPerPage);
                        }
                        catch (Exception err)
                        {
                            nresult = ERRORCODE.NOTFOUND_ERROR;
                            return nresult;
                        }
                        int before = shots.Count;
                        if (null != pagePhotos) shots.AddRange(pagePhotos.PhotoCollection);
                        if (shots.Count == before) break;
                        page += 1;
                    }
                }
                // A snapshot of the incoming list lets the loop remove entries from photos while
                // it iterates. An earlier entry with the same WebPath is dropped before the new
                // one is added, so a photo already present is replaced rather than duplicated.
                PhotoInfoCollection oldphotos = new PhotoInfoCollection();
                photos.CopyTo(oldphotos);

                foreach (Photo shot in shots)
                {
                    PhotoInfo photoInfo = new PhotoInfo();

                    photoInfo.Id = shot.PhotoId;
                    photoInfo.WebPath = shot.MediumUrl;
                    photoInfo.Title = shot.Title;
                    photoInfo.Description = string.Empty;
                    // The local save path is a fixed folder plus the photo id, without an
                    // extension. SavePhoto writes to this path after CheckDirectory creates the
                    // folder.
                    photoInfo.SavePath = "C:\\DORMETRO_DigitalFrame\\" + shot.PhotoId;
                    photoInfo.AlbumAccount = account;
                    photoInfo.AlbumId = id;
                    photoInfo.Ext = ".jpg";
                    photoInfo.PhotoURL = shot.WebUrl;
                    // Every new shot is compared against the whole snapshot, so the cost grows
                    // with the size of both lists.
                    foreach (PhotoInfo old in oldphotos)
                    {
                        if (old.WebPath == photoInfo.WebPath)
                            photos.Remove(old);
                    }

                    photos.Add(photoInfo);
                }
            }
            else if (id == allphoto.Id)
            {
                // "All Photos" lists the account's photos through paged searches by user id
                // instead of through a photo set.
                FoundUser nuser = null;
                try
                {
                    nuser = flickr.PeopleFindByUsername(account);
                }
                catch (Exception err)
                {
                    nresult = ERRORCODE.NOTFOUND_ERROR;
                    return nresult;
                }
                // A lookup that returns no user, instead of throwing, gives 33030.
                if (null == nuser) return 33030;

                PhotoSearchOptions photoSearchOptions = new PhotoSearchOptions(nuser.UserId);
                photoSearchOptions.PerPage = MaxNumberPerPage;
                photoSearchOptions.Page = 1;
                Photos photos1 = new Photos();
                try
                {
                    photos1 = flickr.PhotosSearch(photoSearchOptions);
                }
                catch (Exception)
                {
                    nresult = ERRORCODE.ERROR_GENERAL;
                    return nresult;
                }
                PhotoCollection shots = photos1.PhotoCollection;
                // Requests pages 2 up to TotalPages. A page that throws is skipped silently, so
                // the list can lack that page's photos while the result is still SUCCESS. For
                // example, 1234 photos at 500 per page give 3 pages.
                for (int i = 2; i <= photos1.TotalPages; ++i)
                {
                    photoSearchOptions.Page = i;
                    photoSearchOptions.PerPage = MaxNumberPerPage;
                    Photos pagePhotos = null;
                    try
                    {
                        pagePhotos = flickr.PhotosSearch(photoSearchOptions);
                    }
                    catch (Exception err)
                    {
                    }
                    if(null != pagePhotos) shots.AddRange(pagePhotos.PhotoCollection);
                }

                foreach (Photo shot in shots)
                {
                    PhotoInfo photoInfo = new PhotoInfo();
                    photoInfo.AlbumAccount = account;
                    photoInfo.Id = shot.PhotoId;
                    photoInfo.WebPath = shot.MediumUrl;
                    photoInfo.Title = shot.Title;
                    photoInfo.Description = "";
                    photoInfo.AlbumId = allphoto.Id;
                    photoInfo.SavePath = "C:\\DORMETRO_DigitalFrame\\" + shot.PhotoId;
                    photoInfo.Ext = ".jpg";
                    photoInfo.PhotoURL = shot.WebUrl;
                    // Unlike the photo-set branch, this branch removes no duplicates against
                    // photos already in the list.
                    photos.Add(photoInfo);
                }
            }

            return nresult;
        }

        /// <summary>
        /// Builds photo lists for channels that have no albums. HOT takes the first interestingness
        /// page. SEARCH picks a random run of keyword-search pages up to the channel's download
        /// limit. Both tag their photos with the pseudo-album id used in GetAlbumList.
        /// </summary>
        private int GetPhotoList(ChannelInfo ch, ref PhotoInfoCollection photos)
        {
            int nresult = ERRORCODE.SUCCESS;

            AlbumInfo allphoto = new AlbumInfo();
            allphoto.Id = "DORMETRO-Untitled-Album";
            allphoto.AlbumGUID = "DORMETRO-Untitled-Album";
            flickr.HttpTimeout = 20000;
            switch (ch.AlbumClass)
            {
                case (ALBUMCLASS.HOT):
                    {
                        FlickrNet.Photos photos1 = new Photos();

                        for (int i = 0; i < 3; i++)
                        {
                            try
                            {
                                // Up to three attempts at the first interestingness page, with up
                                // to MaxNumberPerPage photos and all extras. The third failure
                                // returns ERROR_GENERAL.
                                photos1 = flickr.InterestingnessGetList(PhotoSearchExtras.All, MaxNumberPerPage, 1);
                                break;
                            }
                            catch (Exception err)
                            {
                            }
                            if (i == 2) { nresult = ERRORCODE.ERROR_GENERAL; return nresult; }
                        }
                        // photos1 starts as a new Photos, so this test only catches a null
                        // returned by the call itself.
                        if (null == photos1) return nresult;

                        PhotoCollection shots = new PhotoCollection();
                        shots.AddRange(photos1.PhotoCollection);

                        foreach (Photo shot in shots)
                        {
                            PhotoInfo photoInfo = new PhotoInfo();
                            photoInfo.Id = shot.PhotoId;

                            photoInfo.WebPath = shot.MediumUrl;
                            photoInfo.Title = shot.Title;
                            photoInfo.Description = "";
                            photoInfo.SavePath = "C:\\DORMETRO_DigitalFrame\\" + shot.PhotoId;
                            photoInfo.Ext = ".jpg";
                            photoInfo.PhotoURL = shot.WebUrl;
                            photoInfo.AlbumId = allphoto.Id;
                            photos.Add(photoInfo);
                        }

                        break;
                    }
                case (ALBUMCLASS.SEARCH):
                    {
                        int nphotocount = 0;
                        // The number of photos to collect, with 0 meaning MaxNumberPerPage.
                        int nshowphotocount = ch.DownloadLimit;
                        if (nshowphotocount == 0) nshowphotocount = MaxNumberPerPage;
                        Random randomNum = new Random(new System.Security.Cryptography.RNGCryptoServiceProvider().GetHashCode() 
                                                 + DateTime.Now.Millisecond);
                        PhotoSearchOptions options = new PhotoSearchOptions();
                        options.Text = ch.Keyword;
                        // The first request asks for one result only to learn TotalPhotos. The
                        // results are then fetched with the real page size.
                        options.PerPage = 1;
                        // The "type" value picks the sort order, matched exactly as "relevence",
                        // "latest" or "interestingness". Any other value leaves the service's
                        // default order.
                        if ((string)ch.CustomizedData["type"] == "relevence")
                        {
                            options.SortOrder = PhotoSearchSortOrder.Relevance;
                        }
                        else if ((string)ch.CustomizedData["type"] == "latest")
                        {
                            options.SortOrder = PhotoSearchSortOrder.DatePostedDescending;
                        }
                        else if ((string)ch.CustomizedData["type"] == "interestingness")
                        {
                            options.SortOrder = PhotoSearchSortOrder.InterestingnessDescending;
                        }

                        FlickrNet.Photos photos1 = new Photos();
                        for (int i = 0; i < 3; i++)
                        {
                            try { photos1 = flickr.PhotosSearch(options); break; }
                            catch (Exception err)
                            {
                            }
                            if(i == 2){ nresult = ERRORCODE.ERROR_GENERAL; return nresult; }
                        }
                        if(null == photos1) return nresult;
                        // The page size is the target count capped at MaxNumberPerPage.
                        if (nshowphotocount > MaxNumberPerPage) options.PerPage = MaxNumberPerPage;
                        else options.PerPage = nshowphotocount;

                        // Zero hits return SUCCESS with nothing added.
                        if (0 == photos1.TotalPhotos) return nresult;
                        double pagenum = (double)photos1.TotalPhotos / (double)(options.PerPage);
                        int totalpage = (int)Math.Ceiling(pagenum);

                        // The page count is capped so that pages never reach past the first 4000
                        // results. For example, DownloadLimit 100 and 10000 hits give a page size
                        // of 100, 100 pages in all, and a cap of 4000/100 = 40, so nphotocount is
                        // 40.
                        nphotocount = totalpage > (4000 / options.PerPage) ? (4000 / options.PerPage) : totalpage;

                        // A search with fewer hits than DownloadLimit lowers the target to the hit
                        // count. A DownloadLimit of 0 never triggers this, so the target stays
                        // 500.
                        if(photos1.TotalPhotos < ch.DownloadLimit)
                        {
                            nshowphotocount = (int)photos1.TotalPhotos;
                        }

                        // Random.Next excludes its upper bound and returns 1 when both bounds are
                        // 1. With nphotocount 40 the start page falls between 1 and 39.
                        int randomPage = randomNum.Next(1, nphotocount);
                        int initpage = 1;
                        int perpagenum = MaxNumberPerPage;
                        List<string> addedIds = new List<string>();
                        // A target above one page reads target/500+1 consecutive pages from a
                        // random start. For example, 1200 with nphotocount 8 gives initpage 3, a
                        // start between 1 and 4, and three pages of 500 that stop at 1200. A
                        // smaller target reads two pages of target size, and the second fills gaps
                        // left by duplicates or a short page.
                        if (nshowphotocount > MaxNumberPerPage)
                        {
                            initpage = nshowphotocount / MaxNumberPerPage + 1;
                            randomPage = nphotocount <= initpage ? 1 : randomNum.Next(1, nphotocount - initpage);
                            perpagenum = MaxNumberPerPage;
                        }
                        else
                        {
                            initpage = 2;
                            perpagenum = nshowphotocount;
                        }
                        for (int page = randomPage; page < randomPage + initpage; page++)
                        {
                            // The count includes any entries photos already held when the method
                            // was called, not only the ones added here.
                            if (photos.Count == nshowphotocount)
                                break;

                            options.Page = page;
                            options.PerPage = perpagenum;
                            FlickrNet.Photos pagePhotos = new Photos();
                            for (int i = 0; i < 3; i++)
                            {
                                try{ pagePhotos = flickr.PhotosSearch(options); break; }
                                catch (Exception err)
                                { 
                                }
                                // Each page gets three attempts. If the third fails, the method
                                // returns ERROR_GENERAL and keeps the photos already added.
                                if (i == 2) { nresult = ERRORCODE.ERROR_GENERAL; return nresult; }
                            }

                            PhotoCollection shots = new PhotoCollection();
                            shots.AddRange(pagePhotos.PhotoCollection);
                            foreach (Photo shot in shots)
                            {
                                if (photos.Count == nshowphotocount) break;
                                // Ids already taken from an earlier page are skipped, because
                                // results can shift between requests and repeat across pages.
                                if (!addedIds.Contains(shot.PhotoId))
                                {
                                    PhotoInfo photoInfo = new PhotoInfo();
                                    photoInfo.Id = shot.PhotoId;
                                    photoInfo.WebPath = shot.MediumUrl;
                                    photoInfo.Title = shot.Title;
                                    photoInfo.Description = "";
                                    photoInfo.SavePath = "C:\\DORMETRO_DigitalFrame\\" + shot.PhotoId;
                                    photoInfo.Ext = ".jpg";
                                    photoInfo.PhotoURL = shot.WebUrl;
                                    photoInfo.AlbumId = allphoto.Id;
                                    addedIds.Add(photoInfo.Id);

                                    photos.Add(photoInfo);
                                }
                            }
                        }

                        break;
                    }
            }
            return nresult;
        }

        /// <summary>
        /// Writes one photo to its SavePath as a JPEG that fits 800x480. Nothing is downloaded when
        /// the channel is null or the file already exists.
        /// </summary>
        public int SavePhoto(ChannelInfo channel, PhotoInfo photo)
        {
            int nresult = ERRORCODE.SUCCESS;

            // Makes sure the fixed folder used by every SavePath exists. If it cannot be created,
            // that error code is returned.
            nresult = this.CheckDirectory("C:\\DORMETRO_DigitalFrame\\");
            if (nresult != ERRORCODE.SUCCESS) return nresult;

            // The folder check comes first, so even a null channel creates the folder before
            // returning SUCCESS.
            if (null == channel) return nresult;

            // If DFGeneralFunction.CheckImageExist reports the file is there, the method returns
            // SUCCESS without any network call.
            if (DFGeneralFunction.CheckImageExist(photo.SavePath)) return ERRORCODE.SUCCESS;
            
            string webpath = photo.WebPath;
            string savepath = photo.SavePath;
            Stream stream = null;
            try
            {
                stream = flickr.DownloadPicture(webpath);
            }
            catch (Exception err)
            {
                // A failed download maps to NOTFOUND_ERROR and writes no file.
                return ERRORCODE.NOTFOUND_ERROR;
            }
            Image image = Image.FromStream(stream, false, false);
            Image newimg = ScaleImagedown2(image, new System.Windows.Size(800, 480));
            foreach (PropertyItem prop in image.PropertyItems)
                try { newimg.SetPropertyItem(prop); }
                catch (Exception) { }
            if (null != newimg.PropertyItems && 0 < newimg.PropertyItems.Length)
            { try { newimg.SetPropertyItem(newimg.PropertyItems[0]); } catch (Exception) { } }

            // The same staged metadata fallback as RetrievePhoto, except that every attempt writes
            // to the same path and the next one overwrites the file.
            try { newimg.Save(savepath, m_imagecodec, m_imagequality); }
            catch (Exception)
            {
                try
                {
                    if (null != newimg.PropertyItems && 40 < newimg.PropertyItems.Length)
                    {
                        for (int i = newimg.PropertyItems.Length - 1; 40 <= i; i--)
                            try { newimg.RemovePropertyItem(newimg.PropertyIdList[i]); }
                            catch (Exception) { }
                        newimg.SetPropertyItem(newimg.PropertyItems[0]);
                        newimg.Save(savepath, m_imagecodec, m_imagequality);
                    }
                    else
                    {
                        if (null != newimg.PropertyItems)
                            for (int i = newimg.PropertyItems.Length - 1; 0 <= i; i--)
                                try { newimg.RemovePropertyItem(newimg.PropertyIdList[i]); }
                                catch (Exception) { }
                        try { newimg.Save(savepath, m_imagecodec, m_imagequality); }
                        catch (Exception) { }
                    }
                }
                catch (Exception)
                {
                    if (null != newimg.PropertyItems)
                        for (int i = newimg.PropertyItems.Length - 1; 0 <= i; i--)
                            try { newimg.RemovePropertyItem(newimg.PropertyIdList[i]); }
                            catch (Exception) { }
                    try { newimg.Save(savepath, m_imagecodec, m_imagequality); }
                    catch (Exception) { }
                }
            }
            if (newimg != image) newimg.Dispose();
            image.Dispose();
            stream.Close();
            return nresult;
        }

        /// <summary>
        /// The only check is that the user name can be looked up. The result is discarded, and a
        /// throw gives 33030.
        /// </summary>
        public int CheckAccount(ChannelInfo channel)
        {
            int nresult = ERRORCODE.SUCCESS;

            try
            {
                flickr.PeopleFindByUsername(channel.Account);
            }
            catch (Exception err)
            {
                return 33030;
            }
            return nresult;
        }
        /// <summary>
        /// With a stored token, the shared client is rebuilt with that token and TestLogin must
        /// succeed. Without one, the frob from startAuthenticate is exchanged for a token, and the
        /// user name and token are kept for getCurUserName and getToken. Either path leaves the
        /// rebuilt client in place for later calls.
        /// </summary>
        public int CheckAuthAccount(ChannelInfo channel)
        {
            int nresult = ERRORCODE.SUCCESS;

            // A null or empty CustomizedData, or one without a "token" key, takes the frob path.
            if (channel.CustomizedData != null && channel.CustomizedData.Count > 0 && channel.CustomizedData.ContainsKey("token"))
            {
                flickr = new Flickr(apikey, secret, (string)channel.CustomizedData["token"]);
                try
                {
                    flickr.TestLogin();
                }
                catch (System.Exception ex)
                {
                    nresult = 33030;
                    return nresult;
                }
            }
            else
            {
                flickr = new Flickr(apikey, secret);
                Auth auth;
                try
                {
                    auth = flickr.AuthGetToken(frob);
                    curUserName = auth.User.Username;
                    token = auth.Token;
                }
                catch (FlickrException ex)
                {
                    nresult = 33030;
                    return nresult;
                }
            }

            return nresult;
        }

        /// <summary>
        /// Returns "" until a frob exchange in CheckAuthAccount has succeeded.
        /// </summary>
        public string getCurUserName()
        {
            return curUserName;
        }

        public string getToken()
        {
            return token;
        }

        /// <summary>
        /// Creates the folder when it is missing and returns ERROR_NOACCESS if the returned
        /// DirectoryInfo says it still does not exist.
        /// </summary>
        private int CheckDirectory(string path)
        {
            int nresult = ERRORCODE.SUCCESS;
            if (!System.IO.Directory.Exists(path))
            {
                DirectoryInfo dinfo = System.IO.Directory.CreateDirectory(path);
                if (!dinfo.Exists)
                    nresult = ERRORCODE.ERROR_NOACCESS;
            }

            return nresult;
        }

        /// <summary>
        /// Reorders photos for the channel's play style, working in place on the collection passed
        /// by ref.
        /// </summary>
        private int ProcessPhoto(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int nresult = ERRORCODE.SUCCESS;
            // Only RANDOM changes the order; the other styles keep the service's order.
            switch (channel.PlayStyle)
            {
                case (PLAYSTYLE.RANDOM):
                    {
                        PhotoInfoCollection processphotos = new PhotoInfoCollection();
                        // The list is copied before it is cleared, and then rebuilt by taking the
                        // copy's entry at each index in the order RandomShuffle returns them.
                        photos.CopyTo(processphotos);
                        photos.Clear();
                        List<int> randomList = DFGeneralFunction.RandomShuffle(processphotos.Count);
                        for (int i = 0; i < randomList.Count; i++)
                        {
                            photos.Add(processphotos[randomList[i]]);
                        }
                        break;
                    }
                case (PLAYSTYLE.SEQUENCE):
                    {
                        break;
                    }
                case (PLAYSTYLE.LATEST):
                    {
                        break;
                    }
            }

            return nresult;
        }

        /// <summary>
        /// When PlayAll is off and album ids are set, keeps only the albums whose Id is listed, in
        /// the order of AlbumId. Ids with no match are dropped silently. An id listed twice adds
        /// its album twice. "All Photos" survives only if its special id is listed.
        /// </summary>
        private int ProcessAlbum(ref ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            int nresult = ERRORCODE.SUCCESS;

            if (!channel.PlayAll && channel.AlbumId.Count != 0)
            {
                AlbumInfoCollection processalbums = new AlbumInfoCollection();
                processalbums.Clear();
                albums.CopyTo(processalbums);
                albums.Clear();
                foreach (string id in channel.AlbumId)
                {
                    foreach (AlbumInfo info in processalbums)
                    {
                        if (info.Id == id)
                        {
                            albums.Add(info);
                        }
                    }
                }
            }


            return nresult;
        }

        /// <summary>
        /// Starts the browser sign-in. It gets a fresh frob, builds the write-level approval URL
        /// and opens it with the system's default handler. Each step returns quietly on failure. If
        /// AuthGetFrob throws, the frob field keeps its previous value.
        /// </summary>
        public void startAuthenticate()
        {
            // Replaces the shared client with an unauthenticated one before asking for a frob.
            flickr = new Flickr(apikey, secret);
            try
            {
                frob = flickr.AuthGetFrob();
            }
            catch (Exception err)
            {
                return;
            }
            String url = string.Empty;
            try
            {
                url = flickr.AuthCalcUrl(frob, AuthLevel.Write);
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                Process.Start(url);
            }
            catch (Exception) { } 
        }

        /// <summary>
        /// An invalid language name is ignored and the previous Culture stays in effect. Culture is
        /// static on the resource class, so this also changes the language Show and the dialogs
        /// use.
        /// </summary>
        public string GetPluginName(string language)
        {
            try
            {
                FlickrPlugin.Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            }
            catch { }
            return FlickrPlugin.Properties.Resources.String_Plugin_Name;
        }

        /// <summary>
        /// Same culture handling as GetPluginName, returning the localized description string.
        /// </summary>
        public string GetPluginDescription(string language)
        {
            try
            {
                FlickrPlugin.Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            }
            catch { }
            return FlickrPlugin.Properties.Resources.String_Plunin_Description;
        }

        /// <summary>
        /// Formats with the en-US short date and short time patterns, M/d/yyyy and h:mm tt joined
        /// by a space, whatever the system culture is.
        /// </summary>
        private string formatDateTime(DateTime date)
        {
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            string str = string.Empty;
            str = date.ToString("d", ci) + " " + date.ToString("t", ci);
            return str;
        }

    }
}
