/*
 * Connects a plugin host to Facebook through the DFPlugin contract. It logs in, keeps a session
 * key, lists a user's albums and photos, downloads each photo and re-encodes it as JPEG. A session
 * comes from calling startAuthenticate and then GetSession. The album and photo requests take
 * their key from the channel's CustomizedData rather than from the stored session.
 * RetrievePhotoList builds PhotoInfo entries, RetrievePhoto downloads each one's WebPath into Bmp,
 * and ProcessPhoto later rotates and scales those bytes for display. Both encoding paths share the
 * JPEG codec and quality setting prepared in the constructor.
 */
using System;
using System.IO;
using System.Windows;
using System.Net;
using System.Web;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Collections.Generic;
using DigitalFrame.PluginInterface;
using System.Net.Sockets;
using System.Globalization;
using DigitalFrame.GeneralFunction;
using DigitalFrame.StructureDefine;
using Facebook.Properties;
using Facebook.User;
using Facebook.Album;
using Facebook.Photo;
using Facebook.auth;



namespace Facebook
{
    class PlugIn : DFPlugin
    {
        #region private variables
        /// <summary>
        /// Static, so one value is shared by every PlugIn instance in the process.
        /// </summary>
        public static ChannelInfo lastChannel;
        /// <summary>
        /// Replaced wholesale by SetChannelData; the plugin keeps a reference to the caller's
        /// object, not a copy.
        /// </summary>
        private ChannelInfo m_ChannelInfo = new ChannelInfo();
        /// <summary>
        /// Supplies the session key for GetLoggedUid, GetFriendList, GetUsersInfo,
        /// UserLoginValidate and UsrEnablePermission. GetSession swaps in a new object.
        /// </summary>
        private getSession sessionInfo;
        /// <summary>
        /// Written by startAuthenticate and read by GetSession, so those two calls must run in that
        /// order.
        /// </summary>
        private string auth_token;
        private Hashtable m_customizeddata = new Hashtable();
        /// <summary>
        /// JPEG encoder chosen in the constructor. It stays null if no installed encoder reports
        /// the image/jpeg MIME type.
        /// </summary>
        private ImageCodecInfo m_imagecodec;
        /// <summary>
        /// Encoder settings passed to every Save call in this class.
        /// </summary>
        private EncoderParameters m_imagequality = new EncoderParameters();
        #endregion

        #region implement abstract class
        private string m_strName;
        private DFPluginHost m_Host;
        private DFPlugin m_Plugin;
        private string pluginguid;
        private string m_description;

        public PlugIn()
        {
            sessionInfo = new getSession();
            // Takes the first encoder whose MIME type is image/jpeg and stops searching.
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.MimeType == "image/jpeg")
                {
                    m_imagecodec = codec;
                    break;
                }
            }
            // The parameterless EncoderParameters has exactly one slot. Filling it with quality 95
            // makes every save here write high-quality JPEG.
            m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);
            m_strName = "Facebook";
            pluginguid = "{834A4451-60AD-4955-A8D7-0DD80AFBBA0E}";
            m_description = "Subscribe photos in www.facebook.com";
        }

        public DFPlugin customer
        {
            get { return m_Plugin; }
            set { m_Plugin = value; }
        }

        public string DllName
        {
            get { return m_strName; }
        }

        public DFPluginHost Host
        {
            get { return m_Host; }
            set { m_Host = value; }
        }

        /// <summary>
        /// Reads and writes through sessionInfo, so a key set here is lost once GetSession replaces
        /// that object.
        /// </summary>
        public string Sessionkey
        {
            get
            {

                return sessionInfo.session_key;
            }
            set
            {
                sessionInfo.session_key = value;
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

        #endregion

        #region //implement abstract method

        /// <summary>
        /// Asks Facebook which user owns the current session key and lets XMLHelper pull the uid
        /// out of the reply.
        /// </summary>
        public string GetLoggedUid()
        {
            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
            parameters["method"] = "facebook.Users.getLoggedInUser";
            parameters["session_key"] = this.sessionInfo.session_key;
            string resp = Web.SendCallToFacebook(parameters);
            return XMLHelper.GetLoggedUid(resp);
        }

        public System.Collections.ArrayList GetFriendList()
        {
            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
            parameters["method"] = "facebook.friends.get";
            parameters["session_key"] = this.sessionInfo.session_key;
            string response = Web.SendCallToFacebook(parameters);
            // A reply without any "uid" text, such as an error or an empty friend list, yields
            // null instead of an empty list.
            if (response.Contains("uid"))
            {
                ArrayList friends = XMLHelper.GetFriendList(response);
                return friends;
            }
            else
            {
                return null;
            }
        }

        public UserList GetUsersInfo(string userId)
        {
            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
            parameters["method"] = "facebook.users.getinfo";
            parameters["session_key"] = sessionInfo.session_key;
            parameters["uids"] = userId;
            parameters["fields"] = "name";


            string response = Web.SendCallToFacebook(parameters);
            UserList users = XMLHelper.GetInfo(response);
            return users;
        }

        public UserList GetUsersInfo(ArrayList users_to_get_arraylist)
        {
            // ToArray(typeof(string)) throws if any element is not a string.
            string[] users_uids_array = (string[])users_to_get_arraylist.ToArray(typeof(string));
            // For example, ["10", "20"] becomes "10,20", so a single getinfo call covers every
            // listed user.
            string users_to_get_string = string.Join(",", users_uids_array);

            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
            parameters["method"] = "facebook.users.getinfo";
            parameters["session_key"] = sessionInfo.session_key;
            parameters["uids"] = users_to_get_string;
            parameters["fields"] = "name";


            string response = Web.SendCallToFacebook(parameters);
            UserList users = XMLHelper.GetInfo(response);
            return users;
        }

        /// <summary>
        /// Lists the channel owner's albums. PlayAll returns all of them; otherwise it returns only
        /// the albums the channel selected.
        /// </summary>
        public AlbumInfoCollection RetrieveAlbumList(ChannelInfo ch)
        {
            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
            parameters.Add("method", "facebook.photos.getAlbums");
            // A missing or null session entry throws here, outside the try, so that exception
            // reaches the caller.
            parameters.Add("session_key", ch.CustomizedData["session_key"].ToString());
            parameters.Add("uid", ch.Account);


            string response = Web.SendCallToFacebook(parameters);
            AlbumList albums = XMLHelper.GetAlbumList(response);


            // Any failure while walking the reply, for example a null album array, ends in the
            // empty collection returned below.
            try
            {
                if (ch.PlayAll)
                {
                    AlbumInfoCollection AC = new AlbumInfoCollection();
                    for (int i = 0; i < albums.albums.Length; i++)
                    {
                        AlbumInfo AC_one = new AlbumInfo();
                        AC_one.Id = albums.albums[i].aid;
                        AC_one.Account = albums.albums[i].owner;
                        AC_one.Password = null;
                        AC_one.Title = albums.albums[i].name;
                        Console.WriteLine("all" + albums.albums[i].link);
                        AC_one.Description = albums.albums[i].description;
                        AC_one.AlbumURL = albums.albums[i].link;
                        AC.Add(AC_one);
                    }
                    return AC;
                }
                else
                {
                    AlbumInfoCollection AC = new AlbumInfoCollection();
                    // Output follows the order of ch.AlbumId. The title comes from ch.AlbumAccount
                    // at the same index, so the two lists must line up. Selected ids missing from
                    // the reply are skipped, and a repeated id is added once per repeat.
                    for (int j = 0; j < ch.AlbumId.Count; j++)
                    {
                        for (int i = 0; i < albums.albums.Length; i++)
                        {
                            if (ch.AlbumId[j] == albums.albums[i].aid)
                            {
                                AlbumInfo AC_one = new AlbumInfo();
                                AC_one.Id = ch.AlbumId[j];
                                AC_one.Title = ch.AlbumAccount[j];
                                AC_one.AlbumURL = albums.albums[i].link;
                                AC.Add(AC_one);
                            }
                        }
                    }
                    return AC;
                }
            }
            catch
            {

            }
            return new AlbumInfoCollection();
        }

        /// <summary>
        /// Fetches one album's photos, maps each to a PhotoInfo pointing at its large-size URL, and
        /// shuffles the list for the RANDOM play style.
        /// </summary>
        public PhotoInfoCollection RetrievePhotoList(ChannelInfo ch, AlbumInfo album)
        {
            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
            parameters.Add("method", "facebook.photos.get");
            parameters.Add("session_key", ch.CustomizedData["session_key"].ToString());
            parameters.Add("aid", album.Id);

            string response = Web.SendCallToFacebook(parameters);
            PhotoList photos = XMLHelper.GetPhotoList(response);


            PhotoInfoCollection PIC = new PhotoInfoCollection();
            PIC.Clear();

            // If an exception stops the loop, the photos added so far are returned unshuffled.
            try
            {
                for (int i = 0; i < photos.photos.Length; i++)
                {
                    PhotoInfo photo = new PhotoInfo();
                    // The save path is a fixed folder plus the photo id with no extension; the
                    // extension is kept separately in Ext.
                    photo.SavePath = @"C:\DORMETRO_DigitalFrame\"+ photos.photos[i].pid;
                    photo.Id = photos.photos[i].pid;
                    photo.Description = photos.photos[i].caption;
                    photo.Ext = ".jpg";
                    photo.WebPath = photos.photos[i].src_big;

                    photo.AlbumAccount = photos.photos[i].owner;
                    photo.AlbumId = photos.photos[i].aid;
                    photo.PhotoURL = photos.photos[i].src_big;
                    PIC.Add(photo);
                }

                // RandomShuffle supplies indices into the old list. For three photos an order of
                // [2, 0, 1] yields the third, the first and then the second.
                if (ch.PlayStyle == PLAYSTYLE.RANDOM)
                {
                    PhotoInfoCollection OldList = new PhotoInfoCollection();
                    PIC.CopyTo(OldList);
                    PIC.Clear();
                    List<int> ShuffleList = DFGeneralFunction.RandomShuffle(OldList.Count);
                    for (int i = 0; i < ShuffleList.Count; i++)
                        PIC.Add(OldList[ShuffleList[i]]);
                }
            }
            catch
            {
            }

            return PIC;
        }

        /// <summary>
        /// Downloads one photo, shrinks it to fit 800x480 and stores it as JPEG bytes in photo.Bmp.
        /// It returns null only when the request itself fails.
        /// </summary>
        public PhotoInfo RetrievePhoto(ChannelInfo ch, PhotoInfo photo)
        {
            HttpWebRequest request = null;
            HttpWebResponse resp = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(photo.WebPath);
                // Gives up after 15 seconds. The catch below turns a timeout or any other request
                // failure into a null result.
                request.Timeout = 15000;
                request.Referer = HttpUtility.UrlPathEncode(photo.WebPath);
                resp = (HttpWebResponse)request.GetResponse();
            }
            catch
            {
                return null;
            }

            Image img = null;
            MemoryStream ms = new MemoryStream();


            Image img2 = null;
            try
            {
                img = Image.FromStream(resp.GetResponseStream(), false, false);
                // For example, a 1600x1200 photo becomes 640x480. A photo already within 800x480
                // comes back as the same object.
                img2 = ScaleImagedown2(img, new System.Windows.Size(800, 480));

                // Copies the original metadata onto the new image. Items GDI+ refuses are skipped
                // one by one, so the rest still get copied.
                foreach (PropertyItem pi in img.PropertyItems)
                {
                    try
                    {
                        img2.SetPropertyItem(pi);
                    }
                    catch (Exception ex)
                    {
                        // ignore any unsettable property items
                    }
                }

                if (img2.PropertyItems.Length > 0)
                {
                    try
                    {
                        img2.SetPropertyItem(img2.PropertyItems[0]);
                    }
                    catch (Exception ex)
                    {
                        // ignore any unsettable property items
                    }
                }

                // Save fallback ladder. First try with all metadata, then with at most 40 items,
                // then with none.
                try
                {
                    img2.Save(ms, m_imagecodec, m_imagequality);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // With more than 40 items, items from index 40 up are removed from the end
                        // backwards and the save is retried. With 40 or fewer, the rethrow sends
                        // control to the outer catch, which strips everything.
                        if (img2.PropertyItems.Length > 40)
                        {
                            for (int i = img2.PropertyItems.Length - 1; i >= 40; i--)
                            {
                                img2.RemovePropertyItem(img2.PropertyIdList[i]);
                            }
                            img2.SetPropertyItem(img2.PropertyItems[0]);
                            ms.SetLength(0);
                            img2.Save(ms, m_imagecodec, m_imagequality);

                        }
                        else
                        {
                            throw;
                        }

                    }
                    catch (Exception ex1)
                    {
                        // Last resort: removes every property item and saves again. If that save
                        // also fails, the stream stays empty and Bmp becomes an empty array.
                        for (int i = img2.PropertyItems.Length - 1; i >= 0; i--)
                        {
                            try
                            {
                                img2.RemovePropertyItem(img2.PropertyIdList[i]);
                            }
                            catch (Exception ex2)
                            {
                                // ignore any unsettable property items
                            }
                        }
                        try
                        {
                            ms.SetLength(0);
                            img2.Save(ms, m_imagecodec, m_imagequality);
                        }
                        catch (Exception ex2)
                        {
                        }
                    }
                }

                // Bmp now holds the re-encoded JPEG, which ProcessPhoto later decodes.
                photo.Bmp = ms.ToArray();
                resp.Close();
                ms.Close();
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
                // img2 is the same object as img when no scaling was needed; this check keeps it
                // from being disposed twice.
                if (img2 != null && img2 != img)
                {
                    img2.Dispose();
                }
                if (img != null)
                {
                    img.Dispose();
                }
                resp.Close();
            }
            return photo;


        }

        /// <summary>
        /// Sets the shared Resources.Culture, which changes later resource lookups everywhere. An
        /// invalid language name is ignored, and the previous culture stays in effect.
        /// </summary>
        public string GetPluginName(string language)
        {
            try
            {
                Resources.Culture = new CultureInfo(language);
            }
            catch
            {
            }

            return Resources.String_Plugin_Name;
        }
        public string GetPluginDescription(string language)
        {
            try
            {
                Resources.Culture = new CultureInfo(language);
            }
            catch
            {
            }
            return Resources.String_Plunin_Description;
        }

        /// <summary>
        /// With no channel, it opens the dialog for a new subscription. With an existing channel,
        /// it opens the edit dialog only in MYALBUM mode; ALBUMCLASS opens nothing. Both dialogs
        /// are modal and placed at the given screen position.
        /// </summary>
        public void Show(ChannelInfo ch, string language, double startX, double startY)
        {
            if (ch == null)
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
                switch (ch.AlbumMode)
                {
                    case ALBUMMODE.MYALBUM:
                        MyAccount_Modify dlg = new MyAccount_Modify();
                        dlg.m_plugin = this;
                        dlg.m_host = this.Host;
                        dlg.SetChannelInfo(ch);
                        dlg.Left = startX;
                        dlg.Top = startY;
                        dlg.ShowDialog();
                        break;
                    case ALBUMMODE.ALBUMCLASS:
                        break;
                }
            }
        }

        /// <summary>
        /// Fixed values: ChangeModeNumber is always 1 and getModeNumber is always 0, and
        /// SetModeNumber below ignores its argument.
        /// </summary>
        public int ChangeModeNumber()
        {
            return 1;
        }

        public int getModeNumber()
        {
            return 0;
        }

        public void SetModeNumber(int modenumber)
        {

        }

        public void SetChannelData(ChannelInfo ch)
        {
            this.m_ChannelInfo = ch;
        }
        /// <summary>
        /// Shuffles the collection in place for RANDOM and leaves LATEST and SEQUENCE untouched. It
        /// always returns 33024, the value of checkSign.valid.
        /// </summary>
        private int ProcessPhoto(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int iResult = 33024;
            switch (channel.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:
                    PhotoInfoCollection OldList = new PhotoInfoCollection();
                    photos.CopyTo(OldList);
                    photos.Clear();
                    List<int> ShuffleList = DFGeneralFunction.RandomShuffle(OldList.Count);
                    for (int i = 0; i < ShuffleList.Count; i++)
                        photos.Add(OldList[ShuffleList[i]]);
                    break;
                case PLAYSTYLE.LATEST:
                    break;
                case PLAYSTYLE.SEQUENCE:
                    break;
            }

            return iResult;
        }

        /// <summary>
        /// Decodes the stored JPEG, rotates it by the given angle, and shrinks it to fit width x
        /// height. It then re-encodes it with the same metadata fallback ladder RetrievePhoto uses.
        /// A zero width or height skips scaling.
        /// </summary>
        public byte[] ProcessPhoto(ChannelInfo ch, int angle, int width, int height, PhotoInfo photo)
        {

            using (MemoryStream mOld = new MemoryStream(photo.Bmp))
            {
                System.Windows.Size size = new System.Windows.Size(width, height);

                Image imgOld = Image.FromStream(mOld, false, false);
                Image img = null;
                try
                {
                    // The clone is the one that gets rotated. If cloning fails, imgOld itself is
                    // rotated in place.
                    img = (Image)imgOld.Clone();
                }
                catch (Exception ex)
                {
                    img = imgOld;
                }

                if (img == null)
                {
                    imgOld.Dispose();
                    return photo.Bmp;
                }
                try
                {
                    // If rotating or scaling throws, img keeps whatever state it reached and is
                    // still encoded below.
                    img.RotateFlip(ConvertIntAngle(angle));
                    Image scaled = ScaleImagedown(img, size);
                    // Disposes the rotated clone once a separate scaled bitmap replaces it. The
                    // clone is kept when scaling returned it unchanged or when it is imgOld
                    // itself.
                    if (scaled != img && img != imgOld)
                    {
                        img.Dispose();
                    }
                    img = scaled;
                }
                catch (Exception ex)
                {
                }

                // Metadata comes from the undecorated original, so rotation does not alter which
                // items are copied.
                foreach (PropertyItem pi in imgOld.PropertyItems)
                {
                    try
                    {
                        img.SetPropertyItem(pi);
                    }
                    catch (Exception ex)
                    {
                        // ignore any unsettable property items
                    }
                }
                using (MemoryStream m = new MemoryStream())
                {
                    {
                        try
                        {
                            if (img.PropertyItems.Length > 0)
                            {
                                try
                                {
                                    img.SetPropertyItem(img.PropertyItems[0]);
                                }
                                catch (Exception ex)
                                {
                                    // ignore any unsettable property items
                                }
                            }
                            try
                            {
                                img.Save(m, m_imagecodec, m_imagequality);
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    // Unlike RetrievePhoto, 40 or fewer items go straight to
                                    // stripping every item here, without passing through the outer
                                    // catch.
                                    if (img.PropertyItems.Length > 40)
                                    {
                                        for (int i = img.PropertyItems.Length - 1; i >= 40; i--)
                                        {
                                            img.RemovePropertyItem(img.PropertyIdList[i]);
                                        }
                                        img.SetPropertyItem(img.PropertyItems[0]);
                                        m.SetLength(0);
                                        img.Save(m, m_imagecodec, m_imagequality);

                                    }
                                    else
                                    {
                                        for (int i = img.PropertyItems.Length - 1; i >= 0; i--)
                                        {
                                            img.RemovePropertyItem(img.PropertyIdList[i]);
                                        }
                                        try
                                        {
                                            m.SetLength(0);
                                            img.Save(m, m_imagecodec, m_imagequality);
                                        }
                                        catch (Exception ex1)
                                        {
                                        }
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    for (int i = img.PropertyItems.Length - 1; i >= 0; i--)
                                    {
                                        try
                                        {
                                            img.RemovePropertyItem(img.PropertyIdList[i]);
                                        }
                                        catch (Exception ex2)
                                        {
                                            // ignore any unsettable property items
                                        }
                                    }
                                    try
                                    {
                                        m.SetLength(0);
                                        img.Save(m, m_imagecodec, m_imagequality);
                                    }
                                    catch (Exception ex2)
                                    {
                                    }
                                }
                            }
                            // The bytes are copied out before the finally block disposes the
                            // stream and both images.
                            return m.ToArray();
                        }
                        finally
                        {
                            if (m != null)
                            {
                                m.Dispose();
                            }
                            // Disposes img only when it is a separate object from imgOld, since
                            // imgOld is disposed just below.
                            if (img != imgOld)
                            {
                                img.Dispose();
                            }
                            imgOld.Dispose();
                        }
                    }
                }
            }
        }

        #endregion

        #region // authenticate and token //

        /// <summary>
        /// The results of UserLoginValidate.
        /// </summary>
        public enum checkSign
        {
            valid = 33024,
            API_EC_INVALID_SESSION_KEY = 33030
        }

        /// <summary>
        /// First login step. Login returns an auth token, which GetSession must then exchange.
        /// </summary>
        public void startAuthenticate()
        {
            this.auth_token = Login.LoginAndGetToken();
        }

        /// <summary>
        /// Replaces sessionInfo with the session built from auth_token.
        /// </summary>
        public void GetSession()
        {
            this.sessionInfo = Login.GetSession(auth_token); ;
        }

        /// <summary>
        /// Validity is judged only from the stored key and the text of the getLoggedInUser reply.
        /// </summary>
        public int UserLoginValidate()
        {
            string response = Web.SendCallToFacebook(new SortedDictionary<string, string>() 
                {   { "method", "facebook.Users.getLoggedInUser" },
                    { "session_key", this.sessionInfo.session_key }
                });
            // Returns 33030 when the session key is empty, there is no response or it contains
            // "error", and 33024 otherwise.
            if (this.sessionInfo.session_key == "" || response == null || response.Contains("error"))
            {
                return 33030;
            }
            return 33024;
        }

        #endregion

        /// <summary>
        /// Adds the seconds to the 1970 epoch and converts to local time; ToLocalTime treats the
        /// unspecified-kind value as UTC. For example, 86400 gives one day past the epoch, shifted
        /// to the local zone.
        /// </summary>
        internal static DateTime ConvertUnixTimestampToDotNet(double unixTimeStamp)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        }

        #region // private functions

        /// <summary>
        /// Maps the ANGLE values U, R, D and L to 0, 90, 180 and 270 degree clockwise rotations.
        /// Any other value means no rotation.
        /// </summary>
        private RotateFlipType ConvertIntAngle(int angle)
        {
            if (angle == (int)ANGLE.U)
            {
                return RotateFlipType.RotateNoneFlipNone;
            }
            else if (angle == (int)ANGLE.R)
            {
                return RotateFlipType.Rotate90FlipNone;
            }
            else if (angle == (int)ANGLE.D)
            {
                return RotateFlipType.Rotate180FlipNone;
            }
            else if (angle == (int)ANGLE.L)
            {
                return RotateFlipType.Rotate270FlipNone;
            }
            else
            {
                return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// Shrinks an image to fit inside size while keeping its aspect ratio. The image is
        /// returned unchanged when it already fits or when either target dimension is zero.
        /// </summary>
        public static Image ScaleImagedown(Image image, System.Windows.Size size)
        {
            if (image.Height <= size.Height && image.Width <= size.Width || size.Height == 0 || size.Width == 0)
            {
                return image;
            }
            int width = (int)size.Width;
            int height = (int)size.Height;

            // The comparisons use double arithmetic, while the new side uses integer math that
            // truncates. For example, 1000x300 into 800x480: 300*800/1000 is 240, which is not
            // above 480, and 1000*480/300 is 1600, which is above 800, so height becomes 240 and
            // the result is 800x240.
            if (image.Height * size.Width / image.Width > size.Height)
                width = image.Width * (int)size.Height / image.Height;
            else if (image.Width * size.Height / image.Height > size.Width)
                height = image.Height * (int)size.Width / image.Width;

            Bitmap newImage = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(newImage);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.DrawImage(image, 0, 0, width, height);
            graphics.Dispose();
            return newImage;
        }

        /// <summary>
        /// Same scaling as ScaleImagedown but without the zero-size shortcut, so only an image that
        /// already fits comes back unchanged.
        /// </summary>
        public Image ScaleImagedown2(Image image, System.Windows.Size size)
        {
            if (image.Height <= size.Height && image.Width <= size.Width)
            {
                return image;
            }
            int width = (int)size.Width;
            int height = (int)size.Height;

            if (image.Height * size.Width / image.Width > size.Height)
                width = image.Width * (int)size.Height / image.Height;
            else if (image.Width * size.Height / image.Height > size.Width)
                height = image.Height * (int)size.Width / image.Width;

            Bitmap newImage = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(newImage);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.DrawImage(image, 0, 0, width, height);
            graphics.Dispose();
            return newImage;
        }


        /// <summary>
        /// Asks Facebook whether the session has the offline_access permission and returns
        /// XMLHelper's reading of the reply.
        /// </summary>
        public string UsrEnablePermission()
        {
            return XMLHelper.IsInfiniteSession(Web.SendCallToFacebook(new SortedDictionary<string, string>() 
            {   { "method", "facebook.Users.hasAppPermission" },
                    { "ext_perm", "offline_access" },
                     { "session_key", this.sessionInfo.session_key }
            }));
        }
        #endregion
    }
}
