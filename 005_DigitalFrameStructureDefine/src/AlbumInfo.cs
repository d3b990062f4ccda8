/*
 * Holds one album's data as plain get/set properties with no logic: identity strings, counts,
 * cover path, URL, visibility flag and a timestamp. Every string starts as string.Empty rather
 * than null, counts start at zero and IsPublic at false, so a freshly built instance can be read
 * without null checks. Nothing validates or links the values; whatever code fills an instance
 * keeps them consistent.
 */
using System;

namespace DigitalFrame.StructureDefine
{
    public class AlbumInfo
    {
        private string id = string.Empty;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// AlbumCount, PhotoCount and Clicked are doubles while CurrentDownloadCount is an int, so
        /// callers comparing or summing them mix floating and integer arithmetic.
        /// </summary>
        private double albumcount = 0;
        public double AlbumCount
        {
            get { return albumcount; }
            set { albumcount = value; }
        }
        private double photocount = 0;
        public double PhotoCount
        {
            get { return photocount; }
            set { photocount = value; }
        }
        private string account = string.Empty;
        public string Account
        {
            get { return account; }
            set { account = value; }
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
        private string coverpath = string.Empty;
        public string Coverpath
        {
            get { return coverpath; }
            set { coverpath = value; }
        }
        private string password = string.Empty;
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        private string albumclass = string.Empty;
        public string AlbumClass
        {
            get { return albumclass; }
            set { albumclass = value; }
        }
        private double clicked = 0;
        public double Clicked
        {
            get { return clicked; }
            set { clicked = value; }
        }
        /// <summary>
        /// new DateTime() is default(DateTime), the smallest DateTime value, which stays until a
        /// setter assigns a real time.
        /// </summary>
        private DateTime datetime = new DateTime();
        public DateTime DateTime
        {
            get { return datetime; }
            set { datetime = value; }
        }

        private string albumGUID = string.Empty;
        public string AlbumGUID
        {
            get { return albumGUID; }
            set { albumGUID = value; }
        }

        private int currentdownloadcount = 0;
        public int CurrentDownloadCount
        {
            get { return currentdownloadcount; }
            set { currentdownloadcount = value; }
        }

        private string albumurl = string.Empty;
        public string AlbumURL
        {
            get { return albumurl; }
            set { albumurl = value; }
        }
        private bool isPublic = false;
        public bool IsPublic
        {
            get { return isPublic; }
            set { isPublic = value; }
        }
        /// <summary>
        /// The constructor does nothing; all defaults come from the field initializers above.
        /// </summary>
        public AlbumInfo()
        {
        }      
    }
}
