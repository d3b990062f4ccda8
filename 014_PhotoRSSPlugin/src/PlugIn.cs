/*
 * Wraps a photo RSS feed as a digital-frame plugin that lists, downloads, rotates and scales
 * photos. The host's calls go from RetrieveAlbumList, which yields one placeholder album, to
 * RetrievePhotoList, which parses the feed into one PhotoInfo per image path. RetrievePhoto then
 * fetches each photo's bytes, and ProcessPhoto rotates and shrinks them into JPEG. Status codes
 * are plain ints, and 33024 is the only value CHECKERROR does not flag. Failures from the two
 * Retrieve*List methods go to the host through m_Host and m_Plugin, so both must be set before
 * those calls. The album and photo lists are instance fields that each call clears and refills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Windows;

using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using RSS.Structure;

namespace PhotoRSSPlugin
{
    class PlugIn : DFPlugin
    {
        /// <summary>
        /// Both accessors work on m_Plugin, the object handed to the host's ReplyChannelError when
        /// a list retrieval returns a flagged code.
        /// </summary>
        public DFPlugin customer
        {
            set { m_Plugin = value; }
            get { return m_Plugin; }
        }

        private string m_strName;
        public string DllName
        {
            get { return this.m_strName; }
        }

        private DFPluginHost m_Host;
        /// <summary>
        /// Must be set before RetrieveAlbumList or RetrievePhotoList report an error, since they
        /// call m_Host without a null check; Show also passes it to the windows it opens.
        /// </summary>
        public DFPluginHost Host
        {
            set { m_Host = value; }
            get { return m_Host; }
        }

        private DFPlugin m_Plugin;

        private string pluginguid;
        public string PluginGUID
        {
            get
            {
                return this.pluginguid;
            }
        }

        private string m_description;
        public string Description
        {
            get
            {
                return this.m_description;
            }
        }

        #region Channel Parameter
        /// <summary>
        /// Filled property by property in SetChannelData.
        /// </summary>
        private ChannelInfo m_ChannelInfo = new ChannelInfo();
        private Hashtable m_customizeddata = new Hashtable();
        #endregion

        #region Member
        /// <summary>
        /// The same collection instances are returned by every retrieval, so a caller's earlier
        /// result is emptied and refilled by the next call.
        /// </summary>
        private AlbumInfoCollection m_albumcollection = new AlbumInfoCollection();
        private PhotoInfoCollection m_photocollection = new PhotoInfoCollection();
        #endregion

        #region Return Value
        private string m_channelTitle;
        #endregion

        #region RSS
        /// <summary>
        /// Replaced by a new parser on each GetPhotoList and SavePhoto call; it keeps only the most
        /// recent feed.
        /// </summary>
        RSSParser.RSSParser rss;
        #endregion

        public PlugIn()
        {
            this.m_strName = "Photo RSS feed";
            this.pluginguid = "{C26045D0-4767-401a-A40A-5CB7DC414AE9}";
            this.m_description = "Subscribe Photo RSS feed.";
        }

        /// <summary>
        /// A null channel opens Window1 to create a new subscription; any other channel opens
        /// PhotoRss_Modify loaded with it. Both are modal, so this returns only after the window
        /// closes.
        /// </summary>
        public void Show(ChannelInfo ch, string language, double startX, double startY)
        {
            Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            if (ch == null)
            {
                Window1 rssWin = new Window1 { m_plugin = this, m_host = Host, Left = startX, Top = startY };

                rssWin.ShowDialog();
            }
            else if (ch != null)
            {
                PhotoRss_Modify modifyWin = new PhotoRss_Modify();
                modifyWin.setChannel(ch);
                modifyWin.m_plugin = this;
                modifyWin.m_host = Host;
                modifyWin.Left = startX;
                modifyWin.Top = startY;
                modifyWin.ShowDialog();
            }
        }

        #region New DF Plugin Function
        /// <summary>
        /// Clears the shared list, fills it through GetAlbumList and reports any code other than
        /// 33024 to the host, but returns the collection either way.
        /// </summary>
        public AlbumInfoCollection RetrieveAlbumList(ChannelInfo ch)
        {
            this.m_albumcollection.Clear();

            int result = GetAlbumList(ref ch, ref this.m_albumcollection);

            if (CHECKERROR(result))
            {
                m_Host.ReplyChannelError(m_Plugin, result);
            }

            return this.m_albumcollection;
        }

        public PhotoInfoCollection RetrievePhotoList(ChannelInfo ch, AlbumInfo album)
        {
            this.m_photocollection.Clear();

            // A null channel becomes an empty ChannelInfo, so GetAllPhotos reads its default
            // Resource and ImagePath. A given channel is cloned first.
            ChannelInfo temp_channel = new ChannelInfo();
            if (ch != null)
            {
                temp_channel = ch.Clone();
            }

            int result = GetAllPhotos(temp_channel, ref this.m_photocollection);

            if (CHECKERROR(result))
            {
                m_Host.ReplyChannelError(m_Plugin, result);
            }

            return this.m_photocollection;
        }

        /// <summary>
        /// Returns the same PhotoInfo, with Bmp filled on success; a null WebPath or three failed
        /// requests leave Bmp as it was.
        /// </summary>
        public PhotoInfo RetrievePhoto(ChannelInfo ch, PhotoInfo photo)
        {
            System.Net.HttpWebRequest webrequest = null;
            System.Net.HttpWebResponse webresponse = null;
            if (photo.WebPath == null)
            {
                return photo;
            }
            // Feed paths may carry HTML entities, e.g. "a.jpg?x=1&amp;y=2" becomes "a.jpg?x=1&y=2"
            // before the request.
            string photoUrl = HttpUtility.HtmlDecode(photo.WebPath);

            // Up to three tries: an exception aborts the request and retries, and a response ends
            // the loop at the break.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // Create request.
                    webrequest = (HttpWebRequest)System.Net.WebRequest.Create(photoUrl);
                    webrequest.Timeout = 20 * 1000; //Timeout 20 seconds.
                    webrequest.KeepAlive = false;
                    webrequest.Referer = photoUrl;

                    // Get a server response.
                    webresponse = (HttpWebResponse)webrequest.GetResponse();
                }
                catch (System.Exception ex)
                {
                    if (webrequest != null)
                    {
                        webrequest.Abort();
                    }
                    webresponse = null;
                    continue;
                }
                break;
            }

            // Null only when all three tries threw, because each catch resets it before
            // continuing.
            if (webresponse != null)
            {
                using (System.IO.MemoryStream memstream = new System.IO.MemoryStream())
                {
                    int readCount;
                    byte[] readBuff = new byte[4096];
                    while ((readCount = webresponse.GetResponseStream().Read(readBuff, 0, readBuff.Length)) > 0)
                    {
                        memstream.Write(readBuff, 0, readCount);
                    }
                    memstream.Flush();
                    memstream.Position = 0;

                    photo.Bmp = memstream.ToArray();
                    Array.Resize<byte>(ref readBuff, 0);
                    webresponse.Close();
                }
            }
            return photo;
        }

        /// <summary>
        /// Rotates by the ANGLE code, fits the image inside width by height, and returns it as JPEG
        /// bytes. A zero width or height skips scaling, so only rotation and re-encoding happen.
        /// </summary>
        public byte[] ProcessPhoto(ChannelInfo ch, int angle, int width, int height, PhotoInfo photo)
        {
            using (System.IO.MemoryStream imgstream = new System.IO.MemoryStream(photo.Bmp))
            {
                // Get size.
                Size newSize;
                newSize = new Size(width, height);


                // The two false arguments turn off embedded colour management and full validation
                // of the image data while loading.
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(imgstream, false, false))
                {
                    try
                    {
                        image.RotateFlip(ConvertIntAngle(angle));
                    }
                    catch (System.Exception)
                    {
                        // If rotation throws, the untouched input bytes come back instead of a
                        // JPEG.
                        return photo.Bmp;
                    }

                    using (System.Drawing.Image scaled = ScaleImagedown(image, newSize))
                    using (System.IO.MemoryStream outstream = new System.IO.MemoryStream())
                    {
                        scaled.Save(outstream, System.Drawing.Imaging.ImageFormat.Jpeg);

                        return outstream.ToArray();
                    }
                }
            }
        }

        public int getModeNumber()
        {
            return 0;
        }

        public int ChangeModeNumber()
        {
            return 1;
        }

        /// <summary>
        /// Copies each listed property of ch onto the stored m_ChannelInfo, one property at a time.
        /// </summary>
        public void SetChannelData(ChannelInfo ch)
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
        }

        public void SetModeNumber(int modenumber)
        {
        }
        #endregion

        #region Main Functions
        /// <summary>
        /// True for every result except 33024, e.g. 33025 from GetPhotoList or 33029 from
        /// CheckDirectory.
        /// </summary>
        private bool CHECKERROR(int result)
        {
            bool iserror = false;

            if (result != 33024)
                iserror = true;

            return iserror;
        }

        /// <summary>
        /// Adds one fixed placeholder album whose id matches the AlbumId that GetPhotoList gives
        /// every photo. A null channel leaves AlbumURL unset. The return is always 33024.
        /// </summary>
        public int GetAlbumList(ref ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            int re = 33024;

            AlbumInfo album = new AlbumInfo();
            album.Title = "Untitled";
            album.Id = "DORMETRO-Untitled-Album";
            album.AlbumGUID = "DORMETRO-Untitled-Album";
            if (channel != null)
            {
                album.AlbumURL = channel.ChannelURL;
            }
            albums.Add(album);

            return re;
        }

        /// <summary>
        /// Passes the channel's ImagePath as the feed address, with null for the key and id
        /// arguments.
        /// </summary>
        public int GetAllPhotos(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int re = 33024;

            re = GetPhotoList(channel.Resource, null, channel.ImagePath, null, ref photos);

            return re;
        }

        /// <summary>
        /// The account argument is the feed URL. The method returns 33025 when parsing yields null
        /// and 33024 otherwise. New photos are appended to the caller's list, so their ids continue
        /// from its current count.
        /// </summary>
        public int GetPhotoList(PhotoResource type, string apikey, string account, string id, ref PhotoInfoCollection photos)
        {
            int re = 33024;

            // For get photo.
            AlbumInfo album = new AlbumInfo();
            album.Id = "DORMETRO-Untitled-Album";
            album.AlbumGUID= "DORMETRO-Untitled-Album";

            // From to simple photostreaming album only.
            #region RSS
            rss = new RSSParser.RSSParser(account);
            // Get RSS
            PhotoCollection items = rss.RetrieveAndParse();
            if (items == null)
            {
                return 33025;
            }
            foreach (RSS.Structure.Photo item in items)
            {                
                string desc = "";
                // All description fragments of an item are joined with no separator.
                foreach (string str in item.Desc)
                {
                    desc = desc + str;
                }                
                // An item with several image paths yields one PhotoInfo per path, each sharing the
                // item's title, description and link.
                foreach(string path in item.WebPath){
                    PhotoInfo photo = new PhotoInfo();
                    // HtmlDecode runs first, so double-encoded text also resolves: "&amp;#233;"
                    // becomes "&#233;" and then "é".
                    photo.Title = UnicodeDecode(HttpUtility.HtmlDecode(item.Title));
                    photo.WebPath = path;
                    photo.Description = UnicodeDecode(HttpUtility.HtmlDecode(desc));
                    photo.Tag = item.Link;
                    photo.PhotoURL = item.Link;
                    photo.AlbumId = album.Id;
                    photo.Ext = ".jpg";
                    string fileName = path.Replace("/", "");
                    fileName = fileName.Replace(":", "");
                    fileName = fileName.Replace(".", "");
                    fileName = fileName.Replace("?", "");
                    photo.SavePath = "C:\\DORMETRO_DigitalFrame\\" + fileName + ".jpg";
                    // The count prefix is added only after SavePath is set, so it affects the
                    // hashed Id and not the file path.
                    fileName = photos.Count.ToString() + fileName;//add if has the same file name
                    System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] firstHash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(fileName));
                    String result = BitConverter.ToString(firstHash);
                    result = result.Replace("-", "");
                    // With three photos already in the list, Id is "0003_" followed by the 32 hex
                    // digits of the MD5 of "3" plus the stripped path.
                    photo.Id = String.Format("{0:d4}", photos.Count) +"_" + result;
                    photos.Add(photo);
                }
            }
            #endregion

            return re;
        }

        /// <summary>
        /// Returns CheckDirectory's code when the save folder cannot be made. A null channel or a
        /// file already at SavePath skips the download. Otherwise the parser saves WebPath to
        /// SavePath, and 33024 is returned whatever SaveRSS does.
        /// </summary>
        public int SavePhoto(ChannelInfo channel, PhotoInfo photo)
        {
            int re = 33024;
            // Check directory is exist and read-write
            re = CheckDirectory("C:\\DORMETRO_DigitalFrame\\");
            if (re != 33024 || channel == null)
            {
                return re;
            }
            if (DigitalFrame.GeneralFunction.DFGeneralFunction.CheckImageExist(photo.SavePath))
            {
                return re;
            }

            rss = new RSSParser.RSSParser(channel.ImagePath);
            rss.SaveRSS(photo.WebPath, photo.SavePath);
            return re;
        }

        /// <summary>
        /// Creates the folder if it is absent and returns 33029 when the new DirectoryInfo does not
        /// report it as existing; an existing folder gives 33024.
        /// </summary>
        private int CheckDirectory(string path)
        {
            int re = 33024;

            if (!Directory.Exists(path))
            {
                DirectoryInfo dirinfo = Directory.CreateDirectory(path);
                if (!(dirinfo.Exists))
                {
                    re = 33029;
                }
            }

            return re;
        }

        /// <summary>
        /// Reorders the list in place for RANDOM, placing temp_photos[i] for each index i that
        /// RandomShuffle returns. Every other play style leaves the order unchanged.
        /// </summary>
        private int ProcessPhoto(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int re = 33024;

            switch (channel.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:
                    // Get list.
                    PhotoInfoCollection temp_photos = new PhotoInfoCollection();
                    photos.CopyTo(temp_photos);
                    photos.Clear();
                    // Copy to target list.
                    List<int> cuShuffle = DigitalFrame.GeneralFunction.DFGeneralFunction.RandomShuffle(temp_photos.Count);
                    for (int i = 0; i < cuShuffle.Count; i++)
                    {
                        photos.Add(temp_photos[cuShuffle[i]]);
                    }
                    break;
                case PLAYSTYLE.SEQUENCE:
                    break;
                default:
                    break;
            }

            return re;
        }

        /// <summary>
        /// AlbumId is cleared, and then each album's id and account are appended in collection
        /// order; AlbumAccount is not cleared first.
        /// </summary>
        private int ProcessAlbum(ref ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            int re = 33024;

            channel.AlbumId.Clear();
            foreach (AlbumInfo album in albums)
            {
                channel.AlbumId.Add(album.Id);
                channel.AlbumAccount.Add(album.Account);
            }

            return re;
        }

        private int GetPrivateAlbumList(ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            int re = 33024;

            return re;
        }

        /// <summary>
        /// Tag holds the feed item's link, set in GetPhotoList.
        /// </summary>
        public int GetPhotoURL(ChannelInfo channel, PhotoInfo photo, ref string url)
        {
            int re = 33024;
            url = photo.Tag;
            return re;
        }

        /// <summary>
        /// U, R, D and L map to 0, 90, 180 and 270 degrees of clockwise rotation; any other value
        /// means no rotation.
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
            else
            {
                return System.Drawing.RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// Returns the input image itself when it already fits or either target side is zero;
        /// otherwise it returns a new bitmap that keeps the aspect ratio within the bounds.
        /// </summary>
        public static System.Drawing.Image ScaleImagedown(System.Drawing.Image image, Size size)
        {
            if ((image.Height <= size.Height && image.Width <= size.Width) || (size.Height == 0 || size.Width == 0))
            {
                return image;
            }

            int newWidth = (int)size.Width;
            int newHeight = (int)size.Height;
            // For a 4000x3000 image and an 800x800 box, 3000*800/4000 = 600 is not above 800, but
            // 4000*800/3000 = 1066 is, so newHeight becomes 3000*800/4000 = 600, giving 800x600.
            if (image.Height * size.Width / image.Width > size.Height)
            {
                newWidth = image.Width * (int)size.Height / image.Height;
            }
            else if (image.Width * size.Height / image.Height > size.Width)
            {
                newHeight = image.Height * (int)size.Width / image.Width;
            }

            System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(newWidth, newHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newImage);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            g.DrawImage(image, 0, 0, newWidth, newHeight);
            g.Dispose();
            return newImage;
        }

        #region RSS Sreach
        /// <summary>
        /// Returns the first channel entry's title, stored also in m_channelTitle, or an empty
        /// string when nothing is found. Window1 takes an empty result to mean the feed is invalid.
        /// </summary>
        public string getChannelTitle(string url)
        {
            RSSParser.RSSParser temp = new RSSParser.RSSParser(url);
            PhotoCollection result = temp.GetChannelsInfo();
            if (result == null || result.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                this.m_channelTitle = result[0].Title;
                return result[0].Title;
            }
        }
        #endregion

        /// <summary>
        /// An invalid language name is ignored, so the name comes from whatever culture the
        /// resources already had.
        /// </summary>
        public string GetPluginName(string language)
        {
            try
            {
                Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            }
            catch { }
            return Properties.Resources.String_Plugin_Name;
        }

        public string GetPluginDescription(string language)
        {
            try
            {
                Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
            }
            catch { }
            return Properties.Resources.String_Plunin_Description;
        }

        /// <summary>
        /// Decode Unicode
        /// </summary>
        private string UnicodeDecode(string orig)
        {
            Hashtable hashUni = new Hashtable();
            // Matches decimal references only, e.g. "&#233;". The hex form "&#xE9;" is not
            // matched.
            string pattern = @"(&#[\d]+;)";
            string replaceto = orig;

            // Each match is the whole reference with its delimiters, which serves as the
            // dictionary key.
            MatchCollection myMatch = Regex.Matches(orig, pattern);
            foreach (Match match in myMatch)
            {
                if (!hashUni.ContainsKey(match.Value))
                {
                    // Strips "&#" and ";", so "&#233;" becomes "233". The Hashtable converts each
                    // distinct reference once.
                    hashUni.Add(match.Value, UnicodeConvert(match.Value.Substring(2, match.Value.Length - 3)));
                }
            }
            if (hashUni.Count != 0)
            {
                foreach (string key in hashUni.Keys)
                {
                    // An empty conversion leaves the reference as it stands, e.g. "&#128512;"
                    // exceeds the range of Convert.ToChar.
                    if (hashUni[key] != string.Empty)
                    {
                        // The key is used as a regex pattern; "&", "#", digits and ";" have no
                        // special meaning, so it matches literally.
                        replaceto = Regex.Replace(replaceto, key, (string)hashUni[key]);
                    }
                }
                return replaceto;
            }
            else
            {
                return orig;
            }
        }

        /// <summary>
        /// Digits above 65535, or too many for an Int32, throw, and the method returns an empty
        /// string.
        /// </summary>
        private string UnicodeConvert(string unicode)
        {
            try
            {
                char cs = Convert.ToChar(Convert.ToInt32(unicode));
                return cs.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
