/*
 * Carries one photo's metadata and image data: ids tying it to an album and account, text fields,
 * web and save paths, EXIF text, two raw byte arrays and an optional System.Drawing Image. All
 * string fields start empty, except Orientation, which the constructor sets to "0". Clone produces
 * a copy whose byte arrays and Image are separate copies, while strings, being immutable, are
 * simply assigned.
 */
using System;
using System.Drawing;

namespace DigitalFrame.StructureDefine
{
    public class PhotoInfo
    {
        private string id = string.Empty;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private string title = string.Empty;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        private string description = string.Empty;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private int size = 0;

        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        private string ext = string.Empty;
        public string Ext
        {
            get { return ext; }
            set { ext = value; }
        }

        private string webpath = string.Empty;
        public string WebPath
        {
            get { return webpath; }
            set { webpath = value; }
        }

        private string savepath = string.Empty;
        public string SavePath
        {
            get { return savepath; }
            set { savepath = value; }
        }
        private string albumaccount = string.Empty;
        public string AlbumAccount
        {
            get { return albumaccount; }
            set { albumaccount = value; }
        }
        private string albumid = string.Empty;
        public string AlbumId
        {
            get { return albumid; }
            set { albumid = value; }
        }
        private string tag = string.Empty;
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        private double clicked = 0;
        public double Clicked
        {
            get { return clicked; }
            set { clicked = value; }
        }

        /// <summary>
        /// DateTime and ExifDateTime are kept as strings, not DateTime values, so no parsing or
        /// format check happens here.
        /// </summary>
        private string datetime = string.Empty;
        public string DateTime
        {
            get { return datetime; }
            set { datetime = value; }
        }

        private string exifdatetime = string.Empty;
        public string ExifDateTime
        {
            get { return exifdatetime; }
            set { exifdatetime = value; }
        }

        private string albumguid = string.Empty;
        public string AlbumGUID
        {
            get { return albumguid; }
            set { albumguid = value; }
        }
        private string photoindicator = string.Empty;
        public string PhotoIndicator
        {
            get { return photoindicator; }
            set { photoindicator = value; }
        }
        private string orientation = string.Empty;
        public string Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
        /// <summary>
        /// Bmp and AssistBmp are public fields, not properties, and start as null; Clone copies
        /// each only when it is set.
        /// </summary>
        public byte[] Bmp;
        public byte[] AssistBmp;

        /// <summary>
        /// PhotoInfo has no Dispose of its own, so releasing this Image is left to the code that
        /// uses it.
        /// </summary>
        private Image image;
        public Image Image
        {
            get { return image; }
            set { image = value; }
        }

        private string photourl = string.Empty;
        public string PhotoURL
        {
            get { return photourl; }
            set { photourl = value; }
        }

        private string exifdata = string.Empty;
        public string ExifData
        {
            get { return exifdata; }
            set { exifdata = value; }
        }

        /// <summary>
        /// Orientation begins as the text "0" rather than empty; every other string keeps its empty
        /// default.
        /// </summary>
        public PhotoInfo()
        {
            orientation = "0";
        }

        /// <summary>
        /// Create a new object that is a copy of the current instance.
        /// </summary>
        public PhotoInfo Clone()
        {
            // Starts from constructor defaults, so a null string in the source leaves the copy's
            // default: string.Empty for most fields and "0" for Orientation.
            PhotoInfo c = new PhotoInfo();
            if(this.AlbumAccount != null)
            c.AlbumAccount = this.AlbumAccount;
            if(this.AlbumGUID != null)
            c.AlbumGUID = this.AlbumGUID;
            if(this.AlbumId != null)
            c.AlbumId = this.AlbumId;
            // Array.Clone on a byte array copies the bytes into a new array, so editing the copy's
            // Bmp leaves the source's untouched; the same holds for AssistBmp.
            if(this.Bmp != null)
            c.Bmp = (Byte[])this.Bmp.Clone();
            if (this.AssistBmp != null)
                c.AssistBmp = (Byte[])this.AssistBmp.Clone();
            c.Clicked = this.Clicked;
            if(this.DateTime != null)
            c.DateTime = this.DateTime;
            if(this.Description != null)
            c.Description = this.Description;
            if(this.ExifData != null)
            c.ExifData = this.ExifData;
            if(this.Ext != null)
            c.Ext = this.Ext;
            if(this.Id != null)
            c.Id = this.Id;
            // Image.Clone makes a separate Image object, which the copy owns. If it throws, the
            // exception is swallowed and the copy's Image stays null while the remaining fields
            // are still copied.
            if (this.Image != null)
            {
                try
                {
                    c.Image = (Image)this.Image.Clone();
                }
                catch (Exception) { }
            }
            if(this.Orientation != null)
            c.Orientation = this.Orientation;
            if(this.PhotoURL != null)
            c.PhotoURL = this.PhotoURL;
            if(this.SavePath != null)
            c.SavePath = this.SavePath;
            c.Size = this.Size;
            if(this.Tag != null)
            c.Tag = this.Tag;
            if(this.Title != null)
            c.Title = this.Title;
            if(this.WebPath != null)
            c.WebPath = this.WebPath;
            if(this.PhotoIndicator != null)
            c.PhotoIndicator = this.PhotoIndicator;
            // The check reads the exifdatetime field and the copy goes through the ExifDateTime
            // property; both refer to the same value.
            if(this.exifdatetime != null)
            c.ExifDateTime = this.ExifDateTime;
            return c;
        }
    }
}
