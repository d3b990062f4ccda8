/*
 * Holds the channel, album and photo ids parsed from a device file listing; ls_albumid runs
 * parallel to albumlist, so equal indexes name the same album.
 */
using System.Collections.Generic;

namespace DigitalFrameServer
{
    public class channellevel
    {
        public string channelid = "";
        public List<string> ls_albumid = new List<string>();
        /// <summary>
        /// AlbumId and photoid info.
        /// </summary>
        public List<albumlevel> albumlist = new List<albumlevel>();
    }
    public class albumlevel
    {
        public string albumid = "";
        public List<string> photoid = new List<string>();
    }
}
