/*
 * Exposes folders on the local disk as photo albums to the DigitalFrame host through the DFPlugin
 * interface. RetrieveAlbumList turns each visible subfolder of the channel's ImagePath into an
 * AlbumInfo whose Id is the URL-encoded folder path, and adds the root folder as one more album
 * when it holds images. RetrievePhotoList decodes that Id, collects image files (recursively
 * through SearchFile and LoopSearchFile, or from the root alone through SearchCurrentDirectory)
 * and may shuffle them. RetrievePhoto loads one file, shrinks it to fit 1600x960, builds a text
 * summary from its EXIF property items and re-encodes it as JPEG with the encoder and quality
 * chosen in the constructor, while the public ProcessPhoto rotates and resizes such bytes again.
 * SearchFile and LoopSearchFile share the AllFileList field, and the static resource culture set
 * by Show and the Get* methods stays in force for later resource lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using System.Globalization;

using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;

using System.Security.Cryptography;
using System.Drawing;
using System.Drawing.Imaging;

namespace HDPlugin
{
    /// <summary>
    /// Implements DFPlugin: the host object and the customer plugin are plain settable properties,
    /// Show opens the setting dialogs, and the Retrieve* methods supply albums, photo lists and
    /// photo bytes. One JPEG encoder and one quality setting are reused by every re-encoding in the
    /// class.
    /// </summary>
    class PlugIn : DFPlugin
    {
        #region Constructor
        // Constructor
        public PlugIn()
        {
            // Picks the first installed encoder whose MIME type is image/jpeg; every Save call in
            // the class passes m_imagecodec together with m_imagequality, so output is always
            // requested as JPEG.
            foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
            {
                if (info.MimeType == "image/jpeg")
                {
                    m_imagecodec = info;
                    break;
                }
            }

            // m_imagequality was created with one slot by its field initializer, which runs before
            // this constructor body, so Param[0] already exists here; 95 is the JPEG quality
            // passed to every Save.
            m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);

            // m_strName is what DllName returns; PluginGUID and Description return the next two
            // fields.
            m_strName = "HD";
            pluginguid = "{9059739F-3004-4262-9BD0-33BC4B10D1B5}";
            m_description = "Subscribe photos in local harddisk.";
        }
        #endregion

        #region Class variablies
        private string m_strName;
        /// <summary>
        /// Host object assigned through the Host property and handed to the dialogs opened by Show.
        /// </summary>
        private DFPluginHost m_Host;
        private DigitalFrame.PluginInterface.DFPlugin m_Plugin;
        private string pluginguid;
        private string m_description;
        /// <summary>
        /// Encoder found in the constructor and passed to every Save in RetrievePhoto and
        /// ProcessPhoto.
        /// </summary>
        private System.Drawing.Imaging.ImageCodecInfo m_imagecodec;

        #endregion

        #region Properties
        // Propertys
        public DFPlugin customer
        {
            get { return m_Plugin; }
            set { m_Plugin = value; }
        }
        public string DllName
        {
            get
            {
                return m_strName;
            }
        }
        public DFPluginHost Host
        {
            get
            {
                return m_Host;
            }
            set
            {
                m_Host = value;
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
        /// 插件自己维护频道数据结构生成一个可直接引用的频道资讯结构
        /// </summary>
        private ChannelInfo m_ChannelInfo = new ChannelInfo();

        /// <summary>
        /// 客户化用哈希表
        /// </summary>
        private Hashtable m_customizeddata = new Hashtable();

        /// <summary>
        /// 图档画质设定
        /// </summary>
        private EncoderParameters m_imagequality = new EncoderParameters(1);
        #endregion


        #region Show Plugin setting
        /// <summary>
        /// Opens one modal dialog at (startX, startY): a null channel means a new channel is being
        /// created with Window1, otherwise Modify is loaded with the existing channel. Both dialogs
        /// get this plugin and the host so they can call back. The resource culture is set first so
        /// the dialogs load strings in the requested language; it is a static setting and stays in
        /// force for later lookups.
        /// </summary>
        public void Show(ChannelInfo ch, string language, double startX, double startY)
        {
            //set the language
            HDPlugin.Properties.Resources.Culture = new CultureInfo(language);

            //create channel
            if (ch == null)
            {
                Window1 form = new Window1();
                //pass the delegate for callback to use
                form.m_plugin = this;
                form.m_host = this.Host;

                //set locate
                form.Left = startX;
                form.Top = startY;
                // ShowDialog blocks until the user closes the window, so Show returns only after
                // the dialog is done.
                form.ShowDialog();
                
            }
            //modify channel
            else if (ch != null)
            {
                Modify form = new Modify();
                // Loads the channel's current values into the dialog before it is shown.
                form.setChannlInfo(ch);
                //pass the delegate for callback to use
                form.m_plugin = this;
                form.m_host = this.Host;

                //set locate
                form.Left = startX;
                form.Top = startY;
                form.ShowDialog();             
            }
        }

        #endregion

        #region Plugin Interface Implement
        /// <summary>
        /// 读取相簿列表
        /// </summary>
        /// <param name="ch">频道资讯</param>
        /// <returns>我们内建的相簿列表结构</returns>
        public AlbumInfoCollection RetrieveAlbumList(ChannelInfo ch)
        {
            // A null channel, an empty path or a missing folder each give an empty collection
            // rather than an error.
            if (ch == null)
            {
                return new AlbumInfoCollection();
            }
            AlbumInfoCollection albums = new AlbumInfoCollection();

            // The sentinel value stands for the user's Pictures folder; the channel object passed
            // in is rewritten in place, so the caller's ChannelInfo keeps the real path afterwards
            // and this branch runs only once for that object.
            if (ch.ImagePath == "DefaultMyPicturesChannel")
            {
                #region Read the picture from "MyPicture"
                ch.ImagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                ch.ChannelURL = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                #endregion
            }

            if (ch.ImagePath == string.Empty)
            {
                return new AlbumInfoCollection();
            }

            DirectoryInfo di = new DirectoryInfo(ch.ImagePath);

            if (!di.Exists)
            {
                return new AlbumInfoCollection();
            }

            // Only the immediate subfolders become albums; each album's PhotoCount still includes
            // images in all its visible nested folders, counted through SearchFile.
            DirectoryInfo[] dis = di.GetDirectories();

            foreach (DirectoryInfo d in dis)
            {
                // Hidden and system folders are skipped, the same test LoopSearchFile applies
                // during the recursive search.
                if (((d.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) && ((d.Attributes & FileAttributes.System) != FileAttributes.System))
                {
                    AlbumInfo album = new AlbumInfo();
                    album.Title = d.Name;

                    // The Id is the URL-encoded full path; RetrievePhotoList decodes it to find
                    // the folder again, so it must stay reversible. Example: a backslash becomes
                    // %5c and a space becomes '+', and HttpUtility.UrlDecode turns both back.
                    album.Id = HttpUtility.UrlEncode(d.FullName);
                    // A new GUID is made on every call, so the same folder gets a different
                    // AlbumGUID each time the list is read.
                    album.AlbumGUID = Guid.NewGuid().ToString();
                    album.PhotoCount = SearchFile(d.FullName).Count;
                    album.AlbumURL = d.FullName;
                    albums.Add(album);
                }

            }

            //我们必须考虑放在根目录下的照片,因此可制作成"本地相簿"的相簿
            AlbumInfo a = new AlbumInfo();
            // The root folder itself becomes one more album with the channel path as its Id;
            // RetrievePhotoList recognises this Id by comparing it with the channel path and then
            // lists only the root's own files.
            a.Id = HttpUtility.UrlEncode(ch.ImagePath);
            a.Title = di.Name;

            // Counts only files directly in the root that carry an accepted extension; files in
            // nested folders already belong to the subfolder albums.
            double c = 0;
            FileInfo[] fls = di.GetFiles();
            for (int i = 0; i < fls.Length; i++)
            {
                if (IsWantedFileExtension(fls[i].Extension))
                {
                    c++;
                }
            }
            // The root album is added only when it holds at least one such image, so a root with
            // nothing but subfolders yields just the subfolder albums. Its URL is the channel URL,
            // whereas a subfolder album's URL is its own path.
            if (c != 0)
            {
                a.PhotoCount = c;
                a.AlbumURL = ch.ChannelURL;
                albums.Add(a);
            }

            return albums;
        }

        /// <summary>
        /// 读取照片列表
        /// </summary>
        /// <param name="ch">频道资讯</param>
        /// <param name="album">相簿资讯</param>
        /// <returns></returns>
        public PhotoInfoCollection RetrievePhotoList(ChannelInfo ch, AlbumInfo album)
        {
            PhotoInfoCollection photos = new PhotoInfoCollection();
            // Same sentinel substitution as in RetrieveAlbumList, so a photo list can be read for
            // a channel that has not first gone through the album call.
            if (ch.ImagePath == "DefaultMyPicturesChannel")
            {
                #region Read the picture from "MyPicture"
                ch.ImagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                ch.ChannelURL = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                #endregion
            }

            // The later steps read the channel path and the play style from this clone rather than
            // from ch.
            ChannelInfo channel = new ChannelInfo();
            if (ch != null)
            {
                channel = ch.Clone();
            }

            List<FileInfo> fis = new List<FileInfo>();

            // An Id that decodes to the channel's own path is the root album, whose photos are
            // only the files directly in that folder; any other Id names a subfolder that is
            // searched recursively.
            if (HttpUtility.UrlDecode(album.Id) == channel.ImagePath)
            {
                fis.AddRange(SearchCurrentDirectory(HttpUtility.UrlDecode(album.Id)).ToArray());
            }
            else
            {
                fis = SearchFile(HttpUtility.UrlDecode(album.Id));
            }

            // A null result means the decoded folder is gone; the empty collection is returned
            // without shuffling.
            if (fis == null)
            {
                return photos;
            }


            foreach (FileInfo fi in fis)
            {
                DigitalFrame.StructureDefine.PhotoInfo photo = new DigitalFrame.StructureDefine.PhotoInfo();
                // The photo Id is the MD5 of the file's full path in UTF-8, written as 32
                // uppercase hex digits once the dashes from BitConverter.ToString are removed, so
                // the same path always yields the same Id across calls.
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] buff = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(fi.FullName));
                
                string path = BitConverter.ToString(buff);

                path = path.Replace("-", "");

                photo.Id = path;
                // WebPath holds the local file path; RetrievePhoto opens the file from it.
                photo.WebPath = fi.FullName;
                photo.SavePath = "C:\\DORMETRO_DigitalFrame\\" + photo.Id + fi.Extension;
                // Ext is fixed to .jpg whatever the source format, matching the JPEG that
                // RetrievePhoto encodes, while SavePath keeps the source file's extension.
                photo.Ext = ".jpg";
                photo.Title = fi.Name;
                // The album's Id, GUID and URL are copied onto each photo so it can be traced back
                // to its album.
                photo.AlbumId = album.Id;
                photo.AlbumGUID = album.AlbumGUID;
                photo.PhotoURL = album.AlbumURL;
                photo.ExifData = "";
                photos.Add(photo);
            }

            //掷骰子方式秀出照片
            ProcessPhoto(channel, ref photos);

            return photos;
        }

        /// <summary>
        /// 读取照片
        /// </summary>
        /// <param name="ch">我们内建的频道资讯结构</param>
        /// <param name="photo">照片资讯</param>
        /// <returns></returns>
        public PhotoInfo RetrievePhoto(ChannelInfo ch, PhotoInfo photo)
        {
            // The stream stays open until near the end of the method because GDI+ needs the source
            // stream for the whole life of an Image loaded from it.
            FileStream fsStreamFile = new FileStream(photo.WebPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            // Loads without embedded color management and without full validation of the image
            // data.
            Image oBitMapImage = Image.FromStream(fsStreamFile, false, false);
            FileInfo fi = new FileInfo(photo.WebPath);
            // The file length only sets the starting capacity of the output buffer; the stream
            // grows if the JPEG is larger.
            MemoryStream ms = new MemoryStream((int)fi.Length);
            Image final = null;

            try
            {
                // Shrinks to fit inside 1600x960 keeping the aspect ratio; an image already inside
                // that box comes back as the same object. If scaling throws, the photo is returned
                // without Bmp being set here.
                final = ScaleImagedown2(oBitMapImage, new System.Windows.Size(1600, 960));
            }
            catch (System.Exception ex)
            {
               

                return photo;
            }

            // A Bitmap drawn by the scaler starts with no metadata, so each property item of the
            // source is copied over, skipping one by one any item GDI+ refuses. When no scaling
            // happened, final is the source itself and the items are written back onto it.
            foreach (PropertyItem propertyItem in oBitMapImage.PropertyItems)
            {
                try
                {
                    final.SetPropertyItem(propertyItem);
                }
                catch (System.Exception ex)
                {
                }
                
            }

            //output metadata
            string camerabrand = "";
            string camera = "";
            string exposure = "";
            string aperture = "";
            string iso = "";
            string focallength = "";
            string exposurebias = "";
            string cameraLine = "";
            string resolutionLine = "";
            uint pixelx = 0;
            uint pixely = 0;

            // Each item is matched by type and tag id. Type 2 holds ASCII text, trimmed of
            // trailing NULs; type 5 holds an unsigned rational as two little-endian 32-bit values,
            // numerator in bytes 0 to 3 and denominator in bytes 4 to 7; type 3 holds a
            // little-endian 16-bit value and type 4 a 32-bit one. Rational items whose value is
            // not exactly 8 bytes are skipped with continue.
            foreach (PropertyItem propertyItem in final.PropertyItems)
            {
                // Text of this tag becomes camerabrand; the next tag's text becomes camera, the
                // model text shown later in the summary.
                if (propertyItem.Type == 2 && propertyItem.Id == 0x010F)
                {
                    string brand = System.Text.Encoding.ASCII.GetString(propertyItem.Value);
                    brand = brand.Trim('\0');
                    camerabrand = brand;
                }
                else if (propertyItem.Type == 2 && propertyItem.Id == 0x0110)
                {
                    string camname = System.Text.Encoding.ASCII.GetString(propertyItem.Value);
                    camname = camname.Trim('\0');
                    camera = camname; // --camera
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x9201)
                {//exposure speed
                    // The rational n is used as a power of two: x = 2^n and the exposure time is
                    // 1/x. Example: v1=8, v2=1 gives x=256 and a time of 0.0039 s, shown as
                    // 'Exposure: 1/256 s'; n=0 gives 'Exposure: 1 s'.
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;

                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    double n = (double)v1 / (double)v2;
                    double x = Math.Pow(2, n);
                    double speedX = 1 / x;
                    if (speedX >= 1)
                    {
                        exposure = "Exposure: " + (int)speedX + " s\n";
                    }
                    else
                    {
                        exposure = "Exposure: 1/" + (int)Math.Round(x) + " s\n";
                    }
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x829A)
                {//exposure speed
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;

                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    // Here the rational is the time itself. Example: v1=1, v2=250 takes the else
                    // branch and shows 'Exposure: 1/250 s' from v2/v1; v1=2, v2=1 shows 'Exposure:
                    // 2 s'. When this tag and the previous one are both present, whichever comes
                    // later in the item list sets exposure.
                    double speedX = v1 / v2;


                    if (speedX >= 1)
                    {
                        exposure = "Exposure: " + (int)speedX + " s\n";
                    }
                    else
                    {

                        exposure = "Exposure: 1/" + (int)Math.Round((double)v2 / (double)v1) + " s\n";
                    }

                }

                else if (propertyItem.Type == 5 && propertyItem.Id == 0x829D)
                {//aperture number

                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;

                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    // The rational is the F-number itself, rounded to one decimal: v1=28, v2=10
                    // gives 'Aperture: F2.8'.
                    double letterNum = (double)v1 / (double)v2;
                    letterNum = Math.Round(letterNum, 1);
                    aperture = "Aperture: F" + letterNum + "\n";
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x9202 && aperture.IndexOf("Aperture: F") == -1)
                {//aperture number

                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;

                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    // This branch runs only while no aperture line exists yet, and converts the
                    // value as F = 2^(v/2). Example: v1=4, v2=1 gives 2^2, shown as F4; v1=3, v2=1
                    // gives 2.83, shown as F2.8. A later item with the direct F-number tag still
                    // overwrites the result.
                    double letterNum = (double)v1 / (double)v2;
                    letterNum = System.Math.Pow(2, letterNum / 2);
                    letterNum = Math.Round(letterNum, 1);
                    aperture = "Aperture: F" + letterNum + "\n";
                }
                else if (propertyItem.Type == 3 && propertyItem.Id == 0x8827)
                {
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 2)
                    {
                        continue;
                    }
                    UInt16 Iso = 0;
                    // Low byte first: bytes 0x90 and 0x01 give 0x0190 = 400, shown as 'ISO: 400'.
                    // Values that are not exactly two bytes long are skipped.
                    Iso = System.Convert.ToUInt16(value[1] << 8 | value[0]);
                    string ISOstring = Iso.ToString();
                    iso = "ISO: " + ISOstring + "\n";
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x9204)
                {
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;

                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);

                    // Kept as the raw fraction text, so v1=1, v2=3 gives 'Exposure Bias: 1/3'.
                    string stringBias = v1.ToString() + "/" + v2.ToString();
                    exposurebias = "Exposure Bias: " + stringBias + "\n";
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x920A)
                {
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;
                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    // Also kept as the unreduced fraction: v1=50, v2=1 gives 'Focal Length: 50/1'.
                    string stringfocal = v1.ToString() + "/" + v2.ToString();
                    focallength = "Focal Length: " + stringfocal + "\n";
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x9206)
                {
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;
                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    string stringdistance = v1.ToString() + "/" + v2.ToString();
                    string stringsubject = "Subject: " + stringdistance + "\n";
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x829D)
                {
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;
                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);
                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);

                    float f = (float)v1 / (float)v2;
                    string stringfnumber = "F-Number: " + f.ToString() + "\n";
                }
                else if (propertyItem.Type == 5 && propertyItem.Id == 0x9203)
                {
                    byte[] value = propertyItem.Value;
                    if (propertyItem.Value.Length != 8)
                    {
                        continue;
                    }

                    uint v1 = 0, v2 = 0;
                    v2 = System.Convert.ToUInt32(value[7] << 24 | value[6] << 16 | value[5] << 8 | value[4]);

                    v1 = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);

                    float f = (float)v1 / (float)v2;
                    string stringbrightness = "Brightness: " + f.ToString() + "\n";
                }

                if (propertyItem.Type == 2 && propertyItem.Id == 0x8298)
                {
                    string copyright = System.Text.Encoding.ASCII.GetString(propertyItem.Value);
                    copyright = copyright.Trim('\0');
                    string stringcopyr = "Copyright: " + copyright + "\n";

                }
                if (propertyItem.Type == 2 && propertyItem.Id == 0x0131)
                {
                    string software = System.Text.Encoding.ASCII.GetString(propertyItem.Value);
                    software = software.Trim('\0');
                    string stringsoftware = "Software: " + software + "\n";
                }
                if (propertyItem.Type == 2 && propertyItem.Id == 0x0007)
                {
                    string firmware = System.Text.Encoding.ASCII.GetString(propertyItem.Value);
                    firmware = firmware.Trim('\0');
                    string stringfirmware = "Firmware: v" + firmware + "\n";

                }


                if (propertyItem.Id == 0x0112 && propertyItem.Type == 3)
                {
                    byte[] orientation = propertyItem.Value;
                    uint o = System.Convert.ToUInt32(orientation[1] << 8 | orientation[0]);
                    if (o == 1 || o == 2 || o == 3 || o == 4 || o == 5 || o == 6 || o == 7)
                    {

                    }
                }

                // The two tags set pixelx and pixely. The line is rebuilt after each one, so once
                // both are read it shows, for example, 'Res: 4000x3000'; if only one is present,
                // the other stays 0 in the text.
                if (propertyItem.Type == 4)
                {
                    if (propertyItem.Id == 0xA002)
                    {
                        byte[] value = propertyItem.Value;
                        pixelx = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    }
                    else if (propertyItem.Id == 0xA003)
                    {
                        byte[] value = propertyItem.Value;
                        pixely = System.Convert.ToUInt32(value[3] << 24 | value[2] << 16 | value[1] << 8 | value[0]);
                    }

                    if (pixelx != 0 || pixely != 0)
                    {
                        resolutionLine = "Res: " + pixelx.ToString() + "x" + pixely.ToString() + "\n";
                    }
                }
            }

            // A camera line is built whenever either the maker text or the model text is
            // non-empty; the line itself shows the model text alone after a line break and a
            // space.
            if (camerabrand.Length > 0 || camera.Length > 0)
            {
                string camname = camerabrand;
                camname = camname + " ";

                Regex regex = new Regex(@"(.*?) (.*?)");
                MatchCollection mc = regex.Matches(camerabrand);

                foreach (Match m in mc)
                {
                    string name = m.Groups[1].Value.TrimEnd(' ');
                    if (camera.IndexOf(name) != -1)
                    {
                        break;
                    }

                }
                cameraLine = "Camera:\n " + camera + "\n";
            }
            else
            {
                cameraLine = "Camera: N/A\n";
            }

            // Every field left empty gets an 'N/A' value, so each label always carries text.
            if (resolutionLine.Length == 0)
            {
                resolutionLine = "Res: N/A\n";
            }
            if (exposure.Length == 0)
            {
                exposure = "Exposure: N/A\n";
            }
            if (aperture.Length == 0)
            {
                aperture = "Aperture: N/A\n";
            }

            if (focallength.Length == 0)
            {
                focallength = "Focal Length: N/A\n";
            }
            if (iso.Length == 0)
            {
                iso = "ISO: N/A\n";
            }

            if (exposurebias.Length == 0)
            {
                exposurebias = "Exposure Bias: N/A\n";
            }

            if (photo.Description == "" || photo.Description == null)
            {
                photo.Description = " ";
            }
            // The summary is the file name followed by the camera, resolution, exposure, aperture
            // and ISO lines, each ending in a newline.
            photo.ExifData = fi.Name + "\n" + cameraLine + resolutionLine + exposure + aperture + iso;


            //get the title of the photo
            photo.Description = fi.Name;
            if (final.PropertyItems != null && final.PropertyItems.Length > 0)
            {
                try
                {
                    final.SetPropertyItem(final.PropertyItems[0]);
                }
                catch (System.Exception ex)
                {
                }
            }
            
            
            try
            {


                // First attempt encodes with every property item still attached.
                final.Save(ms, m_imagecodec, m_imagequality);

            }
            catch (System.Exception ex)
            {
                // When that fails, the metadata is cut down and the encode retried: with more than
                // 40 items, those from index 40 upward are removed, the first item is written
                // again and a second save runs; otherwise all items are removed before saving. If
                // that retry itself throws, the outer handler removes all items and saves once
                // more, and errors from that last attempt are swallowed.
                try
                {

                    if (final.PropertyItems != null && final.PropertyItems.Length > 40)
                    {
                        // Walks backwards so removing an id does not shift the indexes still to be
                        // visited; PropertyIdList is read again on each pass and reflects the
                        // removals already made.
                        for (int i = final.PropertyItems.Length - 1; i >= 40; --i)
                        {
                            try
                            {
                                final.RemovePropertyItem(final.PropertyIdList[i]);
                            }
                            catch (System.Exception exx)
                            {
                            }
                            
                        }
                        final.SetPropertyItem(final.PropertyItems[0]);
                        // SetLength(0) drops whatever the failed save wrote, so the buffer holds
                        // only the output of this attempt.
                        ms.SetLength(0);
                        final.Save(ms, m_imagecodec, m_imagequality);

                    }
                    else
                    {
                        if (final.PropertyItems != null)
                        {
                            for (int i = final.PropertyItems.Length - 1; i >= 0; --i)
                            {
                                try
                                {
                                    final.RemovePropertyItem(final.PropertyIdList[i]);
                                }
                                catch (System.Exception exx)
                                {
                                }
                                
                            }

                        }
                        try
                        {
                            ms.SetLength(0);
                            final.Save(ms, m_imagecodec, m_imagequality);
                        }
                        catch (System.Exception exx)
                        {
                        }
                        
                    }
                }
                catch (System.Exception exx)
                {
                    if (final.PropertyItems != null)
                    {
                        for (int i = final.PropertyItems.Length - 1; i >= 0; --i)
                        {
                            try
                            {
                                final.RemovePropertyItem(final.PropertyIdList[i]);
                            }
                            catch (System.Exception exxx)
                            {
                            }
                            
                        }
                    }
                    try
                    {
                        ms.SetLength(0);
                        final.Save(ms, m_imagecodec, m_imagequality);
                    }
                    catch (System.Exception exxx)
                    {
                    }
                   
                }
            }
            
            // The source stream is released only now, after the last use of oBitMapImage.
            fsStreamFile.Dispose();
            oBitMapImage.Dispose();
            final.Dispose();

            // Bmp receives the bytes of the last save that ran; if every attempt failed, it holds
            // whatever was left in the buffer.
            photo.Bmp = ms.ToArray();
            ms.Dispose();
            return photo;
        }



        /// <summary>
        /// Shrinks an image to fit inside size keeping its aspect ratio, returning a new Bitmap, or
        /// the same object when it already fits. Example, 4000x3000 into 1600x960: 3000*1600/4000 =
        /// 1200 exceeds 960, so height is the limit and width becomes 4000*960/3000 = 1280, giving
        /// 1280x960. For 2000x500 the first test gives 400, the second 3840 &gt; 1600, so height
        /// becomes 500*1600/2000 = 400, giving 1600x400.
        /// </summary>
        public Image ScaleImagedown2(Image image, System.Windows.Size size)
        {
            Image tmp = image;

            // Checked first so images already inside the box are never enlarged; a caller can
            // compare the result with the input to tell whether a new image was made.
            if ((tmp.Height <= size.Height) && (tmp.Width <= size.Width))
                return tmp;

            int NewWid = (int)size.Width;
            int NewHei = (int)size.Height;

            if ((tmp.Height * size.Width / tmp.Width) > size.Height)
                NewWid = tmp.Width * (int)size.Height / tmp.Height;
            else if ((tmp.Width * size.Height / tmp.Height) > size.Width)
                NewHei = tmp.Height * (int)size.Width / tmp.Width;

            // The new Bitmap carries no property items; callers copy them over from the source.
            Bitmap map = new Bitmap(NewWid, NewHei);
            Graphics graphics = Graphics.FromImage(map);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.DrawImage(tmp, 0, 0, NewWid, NewHei);
            graphics.Dispose();

            return map;
        }




        /// <summary>
        /// 设定频道资讯
        /// </summary>
        /// <param name="ch"></param>
        public void SetChannelData(ChannelInfo ch)
        {
            #region Keep the channel data in the plugin's local variable, if you want to modify the channel, just update the "m_ChannelInfo"
            // Copies the listed properties one by one into m_ChannelInfo, which is created once
            // with the plugin, so each call overwrites the earlier values while any property not
            // listed here keeps what it had.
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
            #endregion
        }

        public void SetModeNumber(int modenumber)
        {

        }
        #endregion

        #region Searching Functions

        /// <summary>
        /// 依路径搜寻档案
        /// </summary>
        /// <param name="Path"></param>
        /// <returns></returns>
        public List<System.IO.FileInfo> SearchFile(string Path)
        {
            // Returns null for a missing directory. RetrieveAlbumList reads .Count on the result,
            // so it throws in that case.
            if (!Directory.Exists(Path))
            {
                return null;
            }
            List<System.IO.FileInfo> filelist = new List<FileInfo>();
            DirectoryInfo di = new DirectoryInfo(Path);


            // AllFileList is shared with LoopSearchFile and is reset before each search so files
            // from an earlier search are not returned again. A fresh list is assigned rather than
            // the old one cleared, so a list handed out by an earlier call stays intact.
            AllFileList = new List<FileInfo>();
            filelist = LoopSearchFile(di);
            return filelist;
        }

        /// <summary>
        /// Accumulator filled by LoopSearchFile across its recursive calls.
        /// </summary>
        List<FileInfo> AllFileList = new List<FileInfo>();
        /// <summary>
        /// Depth-first walk: adds the visible image files of Path with an accepted extension, then
        /// recurses into each visible subfolder, so a folder's own files come before those of its
        /// children. Every call returns the shared AllFileList; the recursive calls' return values
        /// are not needed because they append to the same list.
        /// </summary>
        private List<FileInfo> LoopSearchFile(DirectoryInfo Path)
        {
            if (((Path.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) && ((Path.Attributes & FileAttributes.System) != FileAttributes.System))
            {
                // An exception while listing one folder, for example when access is denied, drops
                // that folder's files and its subfolders but keeps what was gathered elsewhere,
                // and the search carries on.
                try
                {
                    FileInfo[] files = Path.GetFiles();
                    DirectoryInfo[] DirList = Path.GetDirectories();
                    List<FileInfo> LoopList = new List<FileInfo>();

                    foreach (FileInfo file in files)
                    {
                        if (((file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) && ((file.Attributes & FileAttributes.System) != FileAttributes.System) && IsWantedFileExtension(file.Extension))
                        { AllFileList.Add(file); }
                    }
                    foreach (DirectoryInfo d in DirList)
                    {
                        if (((d.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) && ((d.Attributes & FileAttributes.System) != FileAttributes.System))
                        {
                            LoopSearchFile(d);
                        }
                    }
                }
                catch (Exception ex)
                {
                   
                }
               
            }

            return AllFileList;
        }

        /// <summary>
        /// Compares the upper-cased extension with a fixed set, so '.Jpg' is accepted while '.jpeg'
        /// or '.tif' is not.
        /// </summary>
        private bool IsWantedFileExtension(string type)
        {
            type = type.ToUpper();
            if (type == ".JPG" || type == ".BMP" || type == ".PNG" || type == ".GIF" || type == ".DIB")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the file exists, is non-empty and GDI+ can open it as an image;
        /// any exception, such as a bad path or unreadable data, gives false.
        /// </summary>
        public bool CheckImageExist(string path)
        {
            try
            {
                FileInfo f = new FileInfo(path);
                if (f.Exists && f.Length != 0)
                {
                    FileStream fsStreamFile = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    Image oBitMapImage = Image.FromStream(fsStreamFile, false, false);
                    fsStreamFile.Dispose();
                    oBitMapImage.Dispose();
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (System.Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// 把图档依特定条件前置处理
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="angle"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="photo"></param>
        /// <returns></returns>
        public byte[] ProcessPhoto(ChannelInfo ch, int angle, int width, int height, PhotoInfo photo)
        {
            // Decodes photo.Bmp, rotates it by angle, shrinks it to fit width x height (a zero
            // width or height leaves the size unchanged) and re-encodes it as JPEG with the
            // source's property items. When rotation fails, the original bytes are returned
            // unchanged.
            using (MemoryStream m = new MemoryStream(photo.Bmp))
            {
                System.Windows.Size s = new System.Windows.Size(width, height);
                Image oBitMapImage = Image.FromStream(m, false, false);
                Image final = null;
                try
                {
                    // A clone lets the rotation run without touching the decoded source, whose
                    // property items are copied later; if cloning throws, the source itself is
                    // rotated.
                    final = (Image)oBitMapImage.Clone();
                }
                catch (System.Exception ex)
                {
                    final = oBitMapImage;
                }


                if (final == null)
                {
                    return photo.Bmp;
                }
                try
                {
                    // Angles other than 0, 90, 180 and 270 map to no rotation in ConvertIntAngle,
                    // so 45 leaves the image as it is.
                    final.RotateFlip(ConvertIntAngle(angle));
                }
                catch (System.Exception ex)
                {
                    //下一张
                    return photo.Bmp;
                }
                Image unscaled = final;
                final = ScaleImagedown(final, s);
                // The rotated image is released only when scaling made a new one and it is not the
                // decoded source; when the image already fit, unscaled and final are the same
                // object and must stay alive.
                if (unscaled != final && unscaled != oBitMapImage) unscaled.Dispose();

                #region Get the property data from original bitmap
                // Property items are read from the unrotated source, so they describe the original
                // file.
                foreach (PropertyItem propertyItem in oBitMapImage.PropertyItems)
                {
                    try { final.SetPropertyItem(propertyItem); }
                    catch (System.Exception ex)
                    {
                    }
                    
                }
                #endregion


                using (MemoryStream ms = new MemoryStream())
                {
                    try
                    {
                        // Same encode-and-retry sequence as in RetrievePhoto: full metadata first,
                        // then at most 40 items, then none.
                        if (final.PropertyItems != null && final.PropertyItems.Length > 0)
                        {
                            try
                            {
                                final.SetPropertyItem(final.PropertyItems[0]);
                            }
                            catch (System.Exception ex)
                            {
                            }
                        }
                        try
                        {
                            final.Save(ms, m_imagecodec, m_imagequality);
                        }
                        catch (System.Exception ex)
                        {
                            try
                            {
                                if (final.PropertyItems != null && final.PropertyItems.Length > 40)
                                {
                                    for (int i = final.PropertyItems.Length - 1; i >= 40; --i)
                                    {
                                        try
                                        {
                                            final.RemovePropertyItem(final.PropertyIdList[i]);
                                        }
                                        catch (System.Exception exx)
                                        {
                                        }

                                    }
                                    final.SetPropertyItem(final.PropertyItems[0]);
                                    ms.SetLength(0);
                                    final.Save(ms, m_imagecodec, m_imagequality);

                                }
                                else
                                {
                                    if (final.PropertyItems != null)
                                    {
                                        for (int i = final.PropertyItems.Length - 1; i >= 0; --i)
                                        {
                                            try
                                            {
                                                final.RemovePropertyItem(final.PropertyIdList[i]);
                                            }
                                            catch (System.Exception exx)
                                            {
                                            }

                                        }

                                    }
                                    try
                                    {
                                        ms.SetLength(0);
                                        final.Save(ms, m_imagecodec, m_imagequality);
                                    }
                                    catch (System.Exception exx)
                                    {
                                    }

                                }
                            }
                            catch (System.Exception exx)
                            {
                                if (final.PropertyItems != null)
                                {
                                    for (int i = final.PropertyItems.Length - 1; i >= 0; --i)
                                    {
                                        try
                                        {
                                            final.RemovePropertyItem(final.PropertyIdList[i]);
                                        }
                                        catch (System.Exception exxx)
                                        {
                                        }

                                    }
                                }
                                try
                                {
                                    ms.SetLength(0);
                                    final.Save(ms, m_imagecodec, m_imagequality);
                                }
                                catch (System.Exception exxx)
                                {
                                }

                            }
                        }
                        
                        // ToArray copies the bytes out before the finally block disposes the
                        // buffer and the images.
                        return ms.ToArray();
                    }
                    finally
                    {
                        if (ms != null)
                            ms.Dispose();
                        // final is disposed on its own only when it is a different object from the
                        // decoded source, which covers the case where cloning failed and scaling
                        // kept the same image.
                        if (final != oBitMapImage) final.Dispose();
                        oBitMapImage.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 目前在维护方式的哪上面
        /// </summary>
        /// <returns></returns>
        public int getModeNumber()
        {
            // Always reports mode 0.
            return 0;
        }

        /// <summary>
        /// 把维护方式往下一个挪
        /// </summary>
        /// <returns></returns>
        public int ChangeModeNumber()
        {
            // Always returns 1; no mode value is stored.
            return 1;
        }

        /// <summary>
        /// 只搜寻目录下的照可
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private List<FileInfo> SearchCurrentDirectory(string path)
        {
            // Lists only files directly in path that carry an accepted extension, in the order
            // GetFiles returns them; a missing folder gives an empty list rather than null.
            DirectoryInfo di = new DirectoryInfo(path);
            if (!di.Exists)
            {
                return new List<FileInfo>();
            }
            List<FileInfo> fis = new List<FileInfo>();

            FileInfo[] fis1 = di.GetFiles();

            foreach (var file in fis1)
            {
                if (IsWantedFileExtension(file.Extension))
                {
                    fis.Add(file);
                }
            }

            return fis;
        }

        /// <summary>
        /// 把角度数值转成照相机认得的旋转方式
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private RotateFlipType ConvertIntAngle(int angle)
        {
            // Only the four right angles are recognised; every other value, including negatives
            // and 360, becomes no rotation.
            if (angle == 0)
                return RotateFlipType.RotateNoneFlipNone;
            else if (angle == 90)
                return RotateFlipType.Rotate90FlipNone;
            else if (angle == 180)
                return RotateFlipType.Rotate180FlipNone;
            else if (angle == 270)
                return RotateFlipType.Rotate270FlipNone;
            else
                return RotateFlipType.RotateNoneFlipNone;
        }

        /// <summary>
        /// 等比例缩小图档
        /// </summary>
        /// <param name="image"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static Image ScaleImagedown(Image image, System.Windows.Size size)
        {
            // Same fit-inside-the-box rule as ScaleImagedown2, plus a zero width or height
            // returning the image untouched. Example: 1000x2000 into 800x600 gives 2000*800/1000 =
            // 1600 > 600, so width = 1000*600/2000 = 300 and the result is 300x600.
            Image tmp = image;

            if (((tmp.Height <= size.Height) && (tmp.Width <= size.Width)) || (size.Height == 0 || size.Width == 0))
                return tmp;

            int NewWid = (int)size.Width;
            int NewHei = (int)size.Height;

            if ((tmp.Height * size.Width / tmp.Width) > size.Height)
                NewWid = tmp.Width * (int)size.Height / tmp.Height;
            else if ((tmp.Width * size.Height / tmp.Height) > size.Width)
                NewHei = tmp.Height * (int)size.Width / tmp.Width;

            Bitmap map = new Bitmap(NewWid, NewHei);
            Graphics graphics = Graphics.FromImage(map);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.DrawImage(tmp, 0, 0, NewWid, NewHei);
            graphics.Dispose();

            return map;
        }

        /// <summary>
        /// Reorders photos in place according to the channel's PlayStyle; only RANDOM changes
        /// anything. The returned number is the fixed value held in result.
        /// </summary>
        private int ProcessPhoto(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int result = 33024;
            switch (channel.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:

                    #region Random All Photos
                    // The photos are copied out, the list emptied and then refilled by taking
                    // oldphotos at each index in the list DFGeneralFunction.RandomShuffle returns
                    // for the count, so the new order follows that index list.
                    PhotoInfoCollection oldphotos = new PhotoInfoCollection();
                    photos.CopyTo(oldphotos);
                    photos.Clear();
                    List<int> random = DFGeneralFunction.RandomShuffle(oldphotos.Count);

                    for (int i = 0; i < random.Count; i++)
                        photos.Add(oldphotos[random[i]]);
                    #endregion
                    break;

                // SEQUENCE and FIXED leave the list as it was built: subfolder files in
                // depth-first order, root files in GetFiles order.
                case PLAYSTYLE.SEQUENCE:
                    break;
                case PLAYSTYLE.FIXED:
                    break;
                default:
                    break;
            }
            return result;
        }

        #endregion


        #region Translate
        /// <summary>
        /// A culture name that CultureInfo rejects is ignored and the previously set culture stays
        /// in effect; the name is then read from resources under whichever culture is current.
        /// </summary>
        public string GetPluginName(string language)
        {
            try
            {
                HDPlugin.Properties.Resources.Culture = new CultureInfo(language);
            }
            catch
            {
            }
            return HDPlugin.Properties.Resources.String_Plugin_Name;
        }

        /// <summary>
        /// Same culture handling as GetPluginName, then returns the localized description string.
        /// </summary>
        public string GetPluginDescription(string language)
        {
            try
            {
                HDPlugin.Properties.Resources.Culture = new CultureInfo(language);
            }
            catch
            {
            }
            return HDPlugin.Properties.Resources.String_Plunin_Description;
        }
        #endregion
    }
}
