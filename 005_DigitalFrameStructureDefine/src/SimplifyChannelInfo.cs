/*
 * Holds a subset of channel data: identity, status, source, play style, a selection table and sync
 * and download progress, with a Clone that copies it. Fields are all declared at the top and
 * exposed through plain properties. Compared with ChannelInfo it adds OrgId, IsChecked, IsSyncAll,
 * TotalDownloadPhoto and TotalDownloadSize, and types two values differently: PwdFail is an int
 * and ModeNumber a string, so moving values between the two classes needs a conversion.
 */
using System;
using System.Collections;

namespace DigitalFrame.StructureDefine
{
    public class SimplifyChannelInfo
    {
        private int id = 0;
        private string name = string.Empty;
        private string description = string.Empty;
        /// <summary>
        /// OrgId is a separate integer from Id; nothing in this class relates the two.
        /// </summary>
        private int orgid = 0;
        private bool status = false;
        private PhotoResource resource;
        private string source = string.Empty;
        private PLAYSTYLE playstyle = PLAYSTYLE.PLAY_BROWSE;
        /// <summary>
        /// PwdFail is an int here, starting at 0, where ChannelInfo uses a bool.
        /// </summary>
        private int pwdfail = 0;
        private Hashtable choosed = new Hashtable();
        private string pluginguid = string.Empty;
        private byte[] cover = new byte[0];
        private bool downloaded = false;
        private string chGUID = string.Empty;
        /// <summary>
        /// ischecked and isSyncToDevice default to true, while the other flags start false.
        /// </summary>
        private bool ischecked = true;
        private string size = string.Empty;
        private bool isSyncToDevice = true;
        private string currentalbumid = string.Empty;
        private int downloadcurrentphoto = 0;
        private int totaldownloadphoto = 0;
        private bool isSyncAll = false;
        /// <summary>
        /// TotalDownloadSize and Size are strings, so no unit or numeric format is enforced here.
        /// </summary>
        private string totaldownloadsize = string.Empty;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public int OrgId
        {
            get { return orgid; }
            set { orgid = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public bool Status
        {
            get { return status; }
            set { status = value; }
        }
        public PhotoResource Resource
        {
            get { return resource; }
            set { resource = value; }
        }
        public string Source
        {
            get { return source; }
            set { source = value; }
        }
        public PLAYSTYLE PlayStyle
        {
            get { return playstyle; }
            set { playstyle = value; }
        }
        public int PwdFail
        {
            get { return pwdfail; }
            set { pwdfail = value; }
        }
        public Hashtable Choosed
        {
            get { return choosed; }
            set { choosed = value; }
        } 
        public string PluginGUID
        {
            get { return pluginguid; }
            set { pluginguid = value; }
        }
        public Boolean Downloaded
        {
            get { return downloaded; }
            set { downloaded = value; }
        }
        public string CHGUID
        {
            get { return chGUID; }
            set { chGUID = value; }
        }
        public Boolean IsChecked
        {
            get { return ischecked; }
            set { ischecked = value; }
        }
        public string Size
        {
            get { return size; }
            set { size = value; }
        }
        public bool IsSyncToDevice
        {
            get { return isSyncToDevice; }
            set { isSyncToDevice = value; }
        }
        public string CurrentAlbumId
        {
            get { return currentalbumid; }
            set { currentalbumid = value; }
        }

        public int DownloadCurrentPhoto
        {
            get { return downloadcurrentphoto; }
            set { downloadcurrentphoto = value; }
        }
        public int TotalDownloadPhoto
        {
            get { return totaldownloadphoto; }
            set { totaldownloadphoto = value; }
        }
        public string TotalDownloadSize 
        {
            get { return totaldownloadsize; }
            set { totaldownloadsize = value; }
        }
        public bool IsSyncAll
        {
            get { return isSyncAll; }
            set { isSyncAll = value; }
        }
        private string modenumber = string.Empty;
        public string ModeNumber
        {
            get { return modenumber; }
            set { modenumber = value; }
        }
        /// <summary>
        /// Recreates the Choosed table so a new instance starts with an empty, non-null one.
        /// </summary>
        public SimplifyChannelInfo()
        {
            choosed = new Hashtable();
        }
        /// <summary>
        /// Create a new object that is a copy of the current instance.
        /// </summary>
        public SimplifyChannelInfo Clone()
        {
            // Fields with a null check keep the constructor default when the source value is null,
            // so a null Name or ModeNumber becomes string.Empty in the copy.
            SimplifyChannelInfo c = new SimplifyChannelInfo();
            c.Id = this.Id;
            c.OrgId = this.OrgId;
            if(this.Name != null)
            c.Name = this.Name;
            if(this.Description != null)
            c.Description = this.Description;
            c.Status = this.Status;
            // Resource and Choosed below are assigned by reference: the copy and the source share
            // the same Hashtable, so entries added through one show in the other.
            c.Resource = this.Resource;
            if(this.Source != null)
            c.Source = this.Source;
            c.PlayStyle = this.PlayStyle;
            c.PwdFail = this.PwdFail;
            if(this.Choosed != null)
            c.Choosed = this.Choosed;
            if(this.PluginGUID != null)
            c.PluginGUID = this.PluginGUID;
            c.Downloaded = this.Downloaded;
            if(this.CHGUID != null)
            c.CHGUID = this.CHGUID;
            c.IsChecked = this.IsChecked;
            if(this.Size != null)
            c.Size = this.Size;
            c.IsSyncToDevice = this.IsSyncToDevice;
            if(this.CurrentAlbumId != null)
            c.CurrentAlbumId = this.CurrentAlbumId;
            // Progress counters are copied as values; later updates to DownloadCurrentPhoto on one
            // object do not change the other.
            c.DownloadCurrentPhoto = this.DownloadCurrentPhoto;
            c.TotalDownloadPhoto = this.TotalDownloadPhoto;
            if(this.TotalDownloadSize != null)
            c.TotalDownloadSize = this.TotalDownloadSize;
            c.IsSyncAll = this.IsSyncAll;
            if(this.ModeNumber != null)
            c.ModeNumber = this.ModeNumber;
            return c;
        }
    }
}
