/*
 * Steps a slideshow through photos spread over several albums, builds the matching position text,
 * and adds helpers for settings, dates and photo order. CheckCurrentAlbum turns the current index
 * and a direction into the next index. When a move wraps or crosses an album boundary, it rewrites
 * channel.CurrentAlbumId and usually posts MSG_CHANGE_NOW_CHANNEL with the photo-list and
 * image-ready codes so the album is reloaded. CheckNextPhotoIndicator reads the same shared fields
 * without changing them and produces 'position/count' or 'N/A'. An in-album position comes from
 * subtracting the counts of all albums listed before that photo's album.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DigitalFrame.StructureDefine;
using System.Drawing.Imaging;
using DigitalFrame.MessageDefine;
using DigitalFrame.GeneralFunction;
using DigitalFrame.ImageModule;
using System.IO;
using System.Reflection;
using DigitalFrame.XMLModule;
using System.Text.RegularExpressions;

namespace DigitalFrame
{
    public partial class DFControlCenter : Form
    {
        public delegate void DownloadFileDelegate(ChannelInfo ch);
        private delegate void ParamUIAction(object o);
        private delegate void UIAction();

        /// <summary>
        /// Explicit values fix each state's integer, so casting to or from int gives 0 to 3 in this
        /// order.
        /// </summary>
        private enum ThreadStatus
        {
            Normal = 0,
            Reget = 1,
            Pause = 2,
            Cancel = 3,
        }

        #region Check Photo Function

        /// <summary>
        /// Returns the photo index to move to from provencephotoid: forward == false steps ahead
        /// and forward == true steps back. Early returns that switch into an empty album hand back
        /// the index unchanged. Example: albums of 3 and 4 photos, index 2, forward false. Photos 2
        /// and 3 differ in AlbumId and the next album is not empty, so CurrentAlbumId becomes that
        /// album, the reload message is sent, and 3 comes back.
        /// </summary>
        private int CheckCurrentAlbum(bool forward, int provencephotoid)
        {
            int temp_count = pic_count;
            temp_count = provencephotoid;
            int result = provencephotoid;
            // Sum of PhotoCount over all albums; it decides cross_album and is the wrap target
            // when stepping back from the start.
            int total_photo_count = 0;
            foreach (AlbumInfo ali in albuminfocollection)
            {
                total_photo_count += (int)ali.PhotoCount;
            }

            bool cross_album = false;
            // cross_album holds only with two or more albums and an index before the last photo
            // overall. When it holds at the end of photoinfocollection, neither forward == false
            // branch runs and the final return hands back the index unchanged.
            if (albuminfocollection.Count > 1 && temp_count < (total_photo_count - 1))
            {
                cross_album = true;
            }
            else
            {
                cross_album = false;
            }
            if (forward == false)  // ←
            {
                // At or past the last loaded photo: unless the album after the current one is
                // empty, wrap to index 0 and the first album.
                if ((temp_count >= photoinfocollection.Length - 1) && cross_album == false)  // AlbumIndex = Max && currentImageIndex = Max(SlideShow end)
                {

                    int currentalbumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                    //current album is empty, switch to next;
                    if (currentalbumindex != -1)
                    {
                        // An empty following album is switched to directly, with the index left as
                        // it was.
                        if (albuminfocollection.Count > currentalbumindex + 1 && albuminfocollection[currentalbumindex + 1].PhotoCount == 0)
                        {
                            channel.CurrentAlbumId = albuminfocollection[currentalbumindex + 1].Id;
                            SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                            return result;
                        }
                    }
                    // For the wrap, the index and the start/end window are reset to 0 before the
                    // first album is reloaded.
                    result = 0;
                    end_index = start_index = 0;
                    channel.CurrentAlbumId = albuminfocollection[0].Id;
                    SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                    return result;
                }
                else if (temp_count < (photoinfocollection.Length - 1))  // ACCOUNT CHECK
                {
                    //current album is empty, switch to next;
                    int currentalbumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                    if (currentalbumindex != -1)
                    {
                        // Unlike the end branch, this test looks at the current album itself
                        // (currentalbumindex) for emptiness before moving to the next.
                        if (albuminfocollection.Count > currentalbumindex + 1 && albuminfocollection[currentalbumindex].PhotoCount == 0)
                        {
                            channel.CurrentAlbumId = albuminfocollection[currentalbumindex + 1].Id;
                            SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                            return result;
                        }
                    }
                    // Guards that temp_count and temp_count + 1 are both valid indexes before
                    // neighbours are compared.
                    if ((temp_count >= 0) && (photoinfocollection.Length != 0) && (photoinfocollection.Length > temp_count + 1))
                    {
                        // A change of AlbumAccount or AlbumId between this photo and the next
                        // marks an album boundary.
                        if ((photoinfocollection[temp_count].AlbumAccount != photoinfocollection[temp_count + 1].AlbumAccount) || (photoinfocollection[temp_count].AlbumId != photoinfocollection[temp_count + 1].AlbumId))
                        {
                            //next album is empty, switch again
                            if (currentalbumindex + 1 < albuminfocollection.Count && albuminfocollection[currentalbumindex + 1].PhotoCount == 0)
                            {
                                // Even on the jump into an empty album the index advances one; the
                                // result++ further down is skipped by this return.
                                if (temp_count != -1)
                                {
                                    result++;
                                }

                                channel.CurrentAlbumId = albuminfocollection[currentalbumindex + 1].Id;
                                SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                                return result;
                            }
                            else
                            {
                                // The next photo's album becomes current and a reload is
                                // requested, then execution falls through to result++.
                                channel.CurrentAlbumId = photoinfocollection[temp_count + 1].AlbumId;
                                SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                            }
                        }
                    }
                    result++;

                    return result;
                }

            }
            else
            {
                // Stepping back from a positive index.
                if (temp_count > 0)
                {
                    int currentalbumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);

                    // When the current album is the last one and empty, the album before it
                    // becomes current and the index is kept.
                    if (currentalbumindex == albuminfocollection.Count - 1 && albuminfocollection[currentalbumindex].PhotoCount == 0)
                    {
                        channel.CurrentAlbumId = albuminfocollection[currentalbumindex - 1].Id;
                        SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                        return result;
                    }
                    // The neighbour compared is temp_count - 1, the photo a backward step would
                    // land on.
                    if (temp_count < photoinfocollection.Count)
                    {
                        if ((photoinfocollection[temp_count].AlbumAccount != photoinfocollection[temp_count - 1].AlbumAccount) || (photoinfocollection[temp_count].AlbumId != photoinfocollection[temp_count - 1].AlbumId))
                        {
                            int currentpos = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                            // A boundary crossing back into an empty earlier album switches to
                            // that album and keeps the index.
                            if (currentpos > 0 && albuminfocollection[currentpos - 1].PhotoCount == 0)
                            {
                                channel.CurrentAlbumId = albuminfocollection[currentpos - 1].Id;
                                SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                                return result;
                            }
                            // Crossing into the previous photo's album: switch, reload, and return
                            // the index minus one.
                            channel.CurrentAlbumId = photoinfocollection[temp_count - 1].AlbumId;
                            SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                            result--;
                            return result;
                        }
                    }
                    // No boundary: the index just drops by one, CurrentAlbumId is taken from
                    // photoinfocollection[temp_count] (the photo being left), and no reload
                    // message is sent.
                    result--;
                    channel.CurrentAlbumId = photoinfocollection[temp_count].AlbumId;
                }
                else if (pic_count == 0)
                {
                    // Reached when temp_count is not positive and the field pic_count is 0: wrap
                    // back to the last photo unless the album before the current one is empty.
                    int currentalbumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                    if (currentalbumindex > 0 && albuminfocollection[currentalbumindex - 1].PhotoCount == 0)
                    {
                        channel.CurrentAlbumId = albuminfocollection[currentalbumindex - 1].Id;
                        SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, this.channel, DigitalFrame.CCMessageDefine.MSG_GET_PHOTO_LIST, DigitalFrame.CCMessageDefine.MSG_IMAGE_READY, null, null);
                        return result;
                    }
                    // Example: albums of 3 and 4 give total_photo_count 7, so the wrap target is
                    // 6; with one album, photoinfocollection.Length - 1 is used instead.
                    if (albuminfocollection.Count > 1)
                    {
                        //when switch to last album
                        result = total_photo_count - 1;
                    }
                    else
                    {
                        //only one album
                        result = photoinfocollection.Length - 1;
                    }


                    // The last album becomes current; unlike the forward wrap, no reload message
                    // is sent here.
                    channel.CurrentAlbumId = (albuminfocollection[albuminfocollection.Length - 1]).Id;
                }
                // With temp_count not positive and pic_count not 0, result is still
                // provencephotoid.
                return result;
            }
            // Reached only from forward == false when neither of its branches matched.
            return temp_count;

        }

        //////////////////////////////////////////////////////////////
        //                      Check NextPhotoIndicator               ////
        //////////////////////////////////////////////////////////////
        private string CheckNextPhotoIndicator(bool forward)
        {
            // Both are doubles: lastalbumcount sums PhotoCount of albums listed before the target
            // photo's album, and nextalbumcount takes that album's own count.
            double lastalbumcount = 0;
            double nextalbumcount = 0;
            if (forward == false) // ←
            {
                // Near the end the indicator shows the wrap target: photo 1 of the first album's
                // count.
                if ((now_pic_count + 2) >= photoinfocollection.Length - 1)
                {
                    return (1).ToString() + "/" + albuminfocollection[0].PhotoCount.ToString();
                }
                else
                {
                    if ((now_pic_count + 1) < photoinfocollection.Length - 1)  // ACCOUNT CHECK
                    {
                        //next album is empty
                        int currentalbumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                        // After the increment, the index refers to the album after the current
                        // one.
                        currentalbumindex++;
                        if (currentalbumindex != -1)
                        {
                            // An empty album at that position gives no position to show, so the
                            // text is 'N/A'.
                            if (albuminfocollection.Count > currentalbumindex + 1 && albuminfocollection[currentalbumindex].PhotoCount == 0)
                            {
                                return "N/A";
                            }
                        }

                        if ((now_pic_count + 1 >= 0) && (photoinfocollection.Length != 0) && (photoinfocollection.Length > now_pic_count + 2))
                        {
                            // Both comparisons read now_pic_count + 1 against now_pic_count + 2.
                            if ((photoinfocollection[now_pic_count + 1].AlbumAccount != photoinfocollection[now_pic_count + 2].AlbumAccount) || (photoinfocollection[now_pic_count + 1].AlbumId != photoinfocollection[now_pic_count + 2].AlbumId))
                            {
                                //album after next is empty
                                if (currentalbumindex + 1 < albuminfocollection.Count && albuminfocollection[currentalbumindex + 1].PhotoCount == 0)
                                {
                                    return "N/A";
                                }
                            }
                        }

                        // Example: albums of 3 and 4 photos and now_pic_count 3. Photo 5 sits in
                        // the second album, so lastalbumcount becomes 3 and nextalbumcount 4, and
                        // the text is 3 - 3 + 2 = '2/4'.
                        foreach (AlbumInfo alu in albuminfocollection)
                        {
                            if (alu.Id == photoinfocollection[now_pic_count + 2].AlbumId)
                            {
                                nextalbumcount = alu.PhotoCount;
                                break;
                            }
                            lastalbumcount += alu.PhotoCount;
                        }
                        double positionInAlbum = now_pic_count - lastalbumcount + 2;
                        return positionInAlbum.ToString() + "/" + nextalbumcount;
                    }
                }
            }
            else
            {
                // Backward needs now_pic_count of at least 2 so that now_pic_count - 2 is a valid
                // index.
                if (now_pic_count - 1 > 0)
                {
                    if (now_pic_count - 1 < photoinfocollection.Count)
                    {
                        if ((photoinfocollection[now_pic_count - 1].AlbumAccount != photoinfocollection[now_pic_count - 2].AlbumAccount) || (photoinfocollection[now_pic_count - 1].AlbumId != photoinfocollection[now_pic_count - 2].AlbumId))
                        {
                            int currentpos = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                            // Moved to the album before the current one; the emptiness test then
                            // looks one album further back.
                            currentpos--;
                            if (currentpos > 0 && albuminfocollection[currentpos - 1].PhotoCount == 0)
                            {
                                return "N/A";
                            }
                        }
                    }

                    // Example: albums of 3 and 4 photos and now_pic_count 5. Photo 3 is in the
                    // second album, so the text is 5 - 3 = '2/4'.
                    foreach (AlbumInfo alu in albuminfocollection)
                    {
                        if (alu.Id == photoinfocollection[now_pic_count - 2].AlbumId)
                        {
                            nextalbumcount = alu.PhotoCount;
                            break;
                        }
                        lastalbumcount += alu.PhotoCount;
                    }
                    double positionInAlbum = now_pic_count - lastalbumcount;
                    return positionInAlbum.ToString() + "/" + nextalbumcount;
                }
                else if (now_pic_count - 1 == 0)
                {
                    // At now_pic_count 1 a backward step wraps, so the text is 1 over the last
                    // album's photo count.
                    return 1 + "/" + albuminfocollection[albuminfocollection.Length - 1].PhotoCount;
                }
                else
                {
                    // A zero or negative now_pic_count has no backward target.
                    return "N/A";
                }
            }
            return "N/A";
        }
        #endregion

        #region Class Function
        /// <summary>
        /// PropertyItem has no public constructor, so the parameterless one is looked up among
        /// non-public members too and invoked. Any failure, including a null ci when no such
        /// constructor is found, returns null, and callers have to check for it.
        /// </summary>
        private PropertyItem CreatePropertyItem()
        {
            try
            {
                ConstructorInfo ci = typeof(PropertyItem).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { }, null);
                return (PropertyItem)ci.Invoke(null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a setting word to an enum value for the given ENUM kind. Other member names (as
        /// export writes them) are read as themselves, as the settings manager reads them; unknown
        /// words fall back to a default: CUSTOMER, ALBUMCLASS, SEARCH or SEQUENCE. An unhandled kind returns null, and
        /// a source that is not a string throws InvalidCastException.
        /// </summary>
        public object ConvertType(ENUM type, object source)
        {
            object ret = null;
            switch (type)
            {
                case DigitalFrame.StructureDefine.ENUM.PhotoResource:
                    // A null source passes this cast and reaches default, where the is-string test
                    // fails, so null gives CUSTOMER here and the matching fallback in each other
                    // kind.
                    switch ((string)source)
                    {
                        case "HD":
                            ret = DigitalFrame.StructureDefine.PhotoResource.HD;
                            break;
                        case "PCHOME":
                            ret = DigitalFrame.StructureDefine.PhotoResource.PCHOME;
                            break;
                        case "Flickr":
                            ret = DigitalFrame.StructureDefine.PhotoResource.Flickr;
                            break;
                        case "DORMETRO":
                            ret = DigitalFrame.StructureDefine.PhotoResource.DORMETRO;
                            break;
                        case "Picasa":
                            ret = DigitalFrame.StructureDefine.PhotoResource.Picasa;
                            break;
                        case "RSS":
                            ret = DigitalFrame.StructureDefine.PhotoResource.RSS;
                            break;
                        case "ADOBEPHOTOSHOP":
                            ret = DigitalFrame.StructureDefine.PhotoResource.ADOBEPHOTOSHOP;
                            break;
                        case "FACEBOOK":
                            ret = DigitalFrame.StructureDefine.PhotoResource.FACEBOOK;
                            break;
                        case "PHOTOBUCKET":
                            ret = DigitalFrame.StructureDefine.PhotoResource.PHOTOBUCKET;
                            break;
                        default:
                            // Enum.IsDefined with a string matches names case-sensitively, so
                            // 'flickr' gives CUSTOMER, while an exact member name not listed
                            // above, such as CUSTOMER itself, is parsed.
                            ret = source is string && Enum.IsDefined(typeof(DigitalFrame.StructureDefine.PhotoResource), source) ? Enum.Parse(typeof(DigitalFrame.StructureDefine.PhotoResource), (string)source) : DigitalFrame.StructureDefine.PhotoResource.CUSTOMER;
                            break;
                    }
                    break;
                case DigitalFrame.StructureDefine.ENUM.ALBUMMODE:
                    switch ((string)source)
                    {
                        case "MYALBUM":
                            ret = DigitalFrame.StructureDefine.ALBUMMODE.MYALBUM;
                            break;
                        case "GENERALACCOUNT":
                            ret = DigitalFrame.StructureDefine.ALBUMMODE.GENERALACCOUNT;
                            break;
                        case "ALBUMCLASS":
                            ret = DigitalFrame.StructureDefine.ALBUMMODE.ALBUMCLASS;
                            break;
                        default:
                            // This fallback is the ALBUMMODE member named ALBUMCLASS, not a value
                            // of the ALBUMCLASS enum.
                            ret = source is string && Enum.IsDefined(typeof(DigitalFrame.StructureDefine.ALBUMMODE), source) ? Enum.Parse(typeof(DigitalFrame.StructureDefine.ALBUMMODE), (string)source) : DigitalFrame.StructureDefine.ALBUMMODE.ALBUMCLASS;
                            break;
                    }
                    break;
                case DigitalFrame.StructureDefine.ENUM.ALBUMCLASS:
                    switch ((string)source)
                    {
                        case "HOT":
                            ret = DigitalFrame.StructureDefine.ALBUMCLASS.HOT;
                            break;
                        case "PUBLISH":
                            ret = DigitalFrame.StructureDefine.ALBUMCLASS.PUBLISH;
                            break;
                        case "RECOMMEND":
                            ret = DigitalFrame.StructureDefine.ALBUMCLASS.RECOMMEND;
                            break;
                        case "SEARCH":
                            ret = DigitalFrame.StructureDefine.ALBUMCLASS.SEARCH;
                            break;
                        default:
                            ret = source is string && Enum.IsDefined(typeof(DigitalFrame.StructureDefine.ALBUMCLASS), source) ? Enum.Parse(typeof(DigitalFrame.StructureDefine.ALBUMCLASS), (string)source) : DigitalFrame.StructureDefine.ALBUMCLASS.SEARCH;
                            break;
                    }
                    break;
                case DigitalFrame.StructureDefine.ENUM.PLAYSTYLE:
                    switch ((string)source)
                    {
                        case "RANDOM":
                            ret = DigitalFrame.StructureDefine.PLAYSTYLE.RANDOM;
                            break;
                        case "SEQUENCE":
                            ret = DigitalFrame.StructureDefine.PLAYSTYLE.SEQUENCE;
                            break;
                        case "LATEST":
                            ret = DigitalFrame.StructureDefine.PLAYSTYLE.LATEST;
                            break;
                        default:
                            ret = source is string && Enum.IsDefined(typeof(DigitalFrame.StructureDefine.PLAYSTYLE), source) ? Enum.Parse(typeof(DigitalFrame.StructureDefine.PLAYSTYLE), (string)source) : DigitalFrame.StructureDefine.PLAYSTYLE.SEQUENCE;
                            break;
                    }
                    break;
            }
            // An unhandled ENUM kind leaves ret null; matched values come back boxed, so callers
            // cast to the enum type.
            return ret;
        }

        //convert time and date format
        private string ChangeDateTimeFormat(string datetime, string dateformat, string timeformat)
        {
            // Empty input gives empty text; date format '1' with time format '0', or any missing
            // format, returns the text unchanged.
            if (datetime == null || datetime == string.Empty)
                return string.Empty;
            if ((dateformat == "1" && timeformat == "0") || dateformat == null || dateformat == string.Empty || timeformat == null || timeformat == string.Empty)
                return datetime;
            // Expects 'n/n/n h:mm XX'. The lazy (..+?) with nothing after it takes exactly two
            // characters, so group 6 holds a suffix such as AM or PM. The pattern is unanchored,
            // and text before the match or after the suffix is dropped.
            Regex reg = new Regex(@"(\d+)/(\d+)/(\d+) (\d+):(\d+) (..+?)");
            Match mat = reg.Match(datetime);
            // Input that does not match comes back untouched.
            if (!mat.Success || mat.Groups.Count != 7)
                return datetime;

            string strDate = string.Empty;
            string strTime = string.Empty;
            string strReturn = string.Empty;
            // Date format '0' swaps the first two fields, '2' moves the third field to the front,
            // and any other value keeps the order.
            if (dateformat == "0")
            {
                strDate = mat.Groups[2].Value + "/" + mat.Groups[1].Value + "/" + mat.Groups[3].Value + " ";
            }
            else if (dateformat == "2")
            {
                strDate = mat.Groups[3].Value + "/" + mat.Groups[1].Value + "/" + mat.Groups[2].Value + " ";
            }
            else
            {
                strDate = mat.Groups[1].Value + "/" + mat.Groups[2].Value + "/" + mat.Groups[3].Value + " ";
            }
            // Time format '1' gives 24-hour text: '5:07 PM' becomes '17:07' and '12:30 PM' stays
            // '12:30'. AM times keep their hour, so '12:05 AM' stays '12:05'; the check is for
            // uppercase 'PM' only.
            if (timeformat == "1")
            {
                if (mat.Groups[6].Value == "PM")
                {
                    int ihour = 0;
                    int.TryParse(mat.Groups[4].Value, out ihour);
                    if (ihour < 12)
                        ihour += 12;
                    strTime = ihour.ToString() + ":" + mat.Groups[5].Value;
                }
                else
                {
                    strTime = mat.Groups[4].Value + ":" + mat.Groups[5].Value;
                }
            }
            else
            {
                // Any other time format keeps the hour, minutes and suffix as read.
                strTime = mat.Groups[4].Value + ":" + mat.Groups[5].Value + " " + mat.Groups[6].Value;
            }

            strReturn = strDate + strTime;

            return strReturn;
        }

        /// <summary>
        /// Reorders photo paths to follow photos.xml. Null gives a new empty list, while a path
        /// without 'photos.xml', a missing file, or fewer than two photos returns the input list
        /// itself. Otherwise only paths equal to the XML folder plus '\' plus an id plus '.jpg' are
        /// kept, in XML order. Photos absent from the XML are dropped, and an id listed twice
        /// appears twice.
        /// </summary>
        private List<string> SortByPhotosXML(List<string> photos, string xmlpath)
        {
            if (photos == null)
                return new List<string>();
            if (xmlpath == null || xmlpath.IndexOf("photos.xml") == -1)
                return photos;
            if (photos != null && photos.Count < 2)
                return photos;
            DFXMLModule xml = new DFXMLModule();
            FileInfo info = new FileInfo(xmlpath);
            // The parent folder is read before the existence check, and every kept path is rebuilt
            // from it.
            string strparent = info.Directory.FullName;
            if (!info.Exists)
            {
                return photos;
            }
            xml.PhotoFileName = xmlpath;
            List<XMLPhotoInfo> listpinfo = xml.GetPhotoCollection();
            List<string> ret = new List<string>();
            foreach (XMLPhotoInfo xpi in listpinfo)
            {
                // Contains compares whole strings case-sensitively, so a path that differs only in
                // letter case or separator is dropped.
                if (photos.Contains(strparent + "\\" + xpi.id + ".jpg"))
                {
                    ret.Add(strparent + "\\" + xpi.id + ".jpg");
                }
            }
            return ret;
        }

        #endregion
    }
}
