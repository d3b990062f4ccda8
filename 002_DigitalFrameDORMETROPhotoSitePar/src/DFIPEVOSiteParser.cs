/*
 * Builds album and photo lists for a digital frame channel and downloads images to disk.
 * GetClassAlbumList adds one fixed album, but only for the my-event class. GetPhotoList runs a
 * UserListParser for an account and turns each parsed photo into a PhotoInfo whose local save path
 * comes from its web URL. SaveDORMETRO fetches a URL over HTTP and streams the body into a file,
 * using request and response fields that it resets on each call.
 */
using System;
using DigitalFrame.StructureDefine;
using System.Net;
using System.IO;
using DORMETRO.UtilityLibrary.InstantPictureWeb;
using PhotoInfo = DigitalFrame.StructureDefine.PhotoInfo;

namespace DigitalFrame.DORMETRO.PhotoSiteParser
{
    public class DFIPEVOSiteParser
    {
        /// <summary>
        /// Hold the request and response of the latest SaveDORMETRO call; both are set to null when
        /// it starts.
        /// </summary>
        HttpWebRequest req;
        HttpWebResponse res;

        public int GetClassAlbumList(ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            int result = 33024;
            ALBUMCLASS album_type = channel.AlbumClass;

            // Only CLASS_MY_EVENT adds an album; every other class leaves albums unchanged and
            // returns the same code.
            switch (album_type)
            {
                case ALBUMCLASS.CLASS_MY_EVENT:
                    AlbumInfo album = new AlbumInfo();
                    album.Account = "demo_user";
                    album.Id = "unset";
                    album.Title = "示範相簿";
                    album.Description = "假的相簿";
                    album.PhotoCount = 10;
                    albums.Add(album);
                    break;
                default: break;
            }
          
            return result;
        }


        public int GetPhotoList(string account, string id, ref PhotoInfoCollection photos)
        {
            int result = 33024;
            PhotoInfo eachPhoto = new PhotoInfo();
            UserListParser parser = new UserListParser();
            parser.Uid = "demo_user";
            parser.Uid = account;
            // Parse fills parser.Photos for the Uid set just before it, and the loop then reads
            // that list in order.
            parser.Parse();

            for (int i=0; i< parser.Photos.Count; i++)
            {
                PhotoInfo info = new PhotoInfo();
                info.Id = parser.Photos[i].id;
                info.Title = parser.Photos[i].title;
                info.WebPath =parser.Photos[i].ImageUri.AbsoluteUri;
                info.Clicked = parser.Photos[i].viewCount;
                String path = info.WebPath;
                path = path.Replace("/", "");
                path = path.Replace(":", "");
                path = path.Replace("?", "");
                path = path.Replace(".", "");
                path += ".jpg";
                info.SavePath = "C:\\DORMETRO_DigitalFrame\\" + path;
                photos.Add(info);
            }

            return result;
        }

        public int SaveDORMETRO(string url, string filepath)
        {

            int errorCode = 1;
            req = null;
            res = null;


            req = (HttpWebRequest)WebRequest.Create(url);
            // Waits up to 30 seconds, opens no persistent connection and sends the URL itself as
            // referer.
            req.Timeout = 30000;
            req.KeepAlive = false;
            req.Referer = url;
            try
            {
                res = (HttpWebResponse)req.GetResponse();
            }
            catch (WebException)
            {
                // A WebException, such as a timeout or an error status, aborts the request and
                // returns before any file is touched.
                req.Abort();
                return errorCode;
            }

            // With a null filepath the response is neither read nor written.
            if (filepath != null) //Write the response to a file
            {

                int bufferLen = 256;

                byte[] buf = new byte[bufferLen];

                int len = 0;
                System.IO.FileStream fs = null;
                System.IO.BinaryWriter bw = null;
                System.IO.BinaryReader br = new System.IO.BinaryReader(res.GetResponseStream());
                // The first read decides: an empty body creates no file, so any existing file at
                // filepath is left as it is.
                len = br.Read(buf, 0, bufferLen);
                if (len > 0)
                {
                    try
                    {
                        // FileMode.Create replaces an existing file; if opening fails, the reader
                        // is closed and the method returns.
                        fs = new System.IO.FileStream(filepath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);

                    }
                    catch (Exception)
                    {
                        br.Close();
                        return errorCode;
                    }
                    bw = new System.IO.BinaryWriter(fs);
                    // Copies the body in 256-byte chunks until Read returns 0.
                    while (len > 0)
                    {
                        bw.Write(buf, 0, len);
                        len = br.Read(buf, 0, bufferLen);
                    }
                    bw.Close();
                    fs.Close();
                }
                br.Close();
            }
            return errorCode;
        }
    }
}
