using System;

namespace DORMETRO.UtilityLibrary.InstantPictureWeb
{
    /// <summary>
    /// One user's photos: the hot list's reply, asked for with photo.getUserList&amp;uid= and with
    /// the photos under _user/uid/.
    /// </summary>
    public class UserListParser : HotListParser
    {
        private String uid = String.Empty;

        public String Uid
        {
            get
            {
                return uid;
            }
            set
            {
                uid = value;
            }
        }

        public UserListParser()
            : base()
        {
            imageUriSuffix = "@";
        }

        public override void Parse()
        {
            listUrl = SessionInfo.ServerIP + "_gallery/rest.php?action=photo.getUserList&uid=" + Uri.EscapeDataString(uid);
            fileUrlPrefix = SessionInfo.ServerIP + "_user/" + Uri.EscapeDataString(uid) + "/";
            base.Parse();
        }
    }
}
