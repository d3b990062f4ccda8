/*
 * Tests DFXMLModule by having one instance build each message and a fresh instance read it back.
 * The writer's Set methods fill a string property, and also write a file when its file name is
 * set. The reader is given only that string or file name and its Get methods must return equal
 * records. AssertSameFields compares records field by field through reflection. Further tests
 * cover list records, general, device and card settings, GET commands, failed and unparsable
 * responses, and names with XML-special and control characters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DigitalFrame.XMLModule;
using Xunit;

namespace XMLModule.Tests
{
    // Each message is written by one DFXMLModule and read by a fresh one, as between the server and a frame.
    public class DFXMLModuleTests
    {
        static string TempFile(string name)
        {
            // A new directory per call, named by a 32-hex-digit Guid without hyphens, so files
            // from different tests and runs never share a path.
            string dir = Path.Combine(Path.GetTempPath(), "dfxml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// Compares only the public fields that GetFields returns. List&lt;string&gt; values are
        /// compared element by element, because object.Equals on two lists compares references.
        /// Every other value, mostly strings, uses object.Equals, so two nulls count as equal.
        /// </summary>
        static void AssertSameFields(object expected, object actual)
        {
            foreach (var f in expected.GetType().GetFields())
            {
                object e = f.GetValue(expected), a = f.GetValue(actual);
                if (e is List<string>)
                    Assert.Equal((List<string>)e, (List<string>)a);
                else
                    Assert.True(Equals(e, a), f.Name + ": expected '" + e + "', got '" + a + "'");
            }
        }

        [Fact]
        public void ListRecordsRoundTripAsResponsesAndCommands()
        {
            var w = new DFXMLModule();
            var playlists = new List<XMLPlaylistInfo> {
                new XMLPlaylistInfo { id = "0", name = "All", description = "every channel" },
                new XMLPlaylistInfo { id = "1", name = "Kids" } };
            // The list is copied so the expected records in playlists stay separate from what the
            // writer holds.
            w.IsResponse = true; w.Response_ID = "r1"; w.PlaylistInfoList = new List<XMLPlaylistInfo>(playlists);
            w.SetPlaylistCollection();
            // The reader has only the XML string and no file name, so every value below comes from
            // the message text.
            var r = new DFXMLModule { PlaylistString = w.PlaylistString };
            var gotPlaylists = r.GetPlaylistCollection();
            Assert.Equal("r1", r.GetResponseID());
            Assert.Equal("Categories", r.GetPropertyName());
            Assert.Equal(2, gotPlaylists.Count);
            AssertSameFields(playlists[0], gotPlaylists[0]);
            AssertSameFields(playlists[1], gotPlaylists[1]);

            var channel = new XMLChannelInfo { id = "c1", name = "Holiday", description = "d", resource = "HD", pluginguid = "pg",
                playstyle = "RANDOM", account = "me", albummode = "HIERARCHY", albumclass = "Basic", choosed = "1", keyword = "sea",
                imagepath = "C:\\img", customizeddata = "k=v", modenumber = "2", albumaccount = "aa", albumid = "a1", albumpwd = "pw",
                exportType = "1", playlistName = "Kids", downloadlimit = "50", isdelete = "0", channelURL = "http://x/?a=1&b=2", playAll = "1" };
            // Setting IsCommand and IsSET turns the next message into a SET command, which the
            // album check below reads back as "SET".
            w.IsCommand = true; w.IsSET = true; w.Command_ID = "c1"; w.ChannelInfoList = new List<XMLChannelInfo> { channel };
            w.SetChannelCollection();
            r.ChannelString = w.ChannelString;
            // Assert.Single both checks that exactly one channel came back and returns it.
            var gotChannel = Assert.Single(r.GetChannelCollection());
            // CustomizedData and AlbumPWD travel as Base64; the callers decode them.
            channel.customizeddata = Convert.ToBase64String(Encoding.UTF8.GetBytes("k=v"));
            channel.albumpwd = Convert.ToBase64String(Encoding.UTF8.GetBytes("pw"));
            AssertSameFields(channel, gotChannel);

            var album = new XMLAlbumInfo { id = "7", guid = "g7", account = "me", name = "Beach", description = "sand" };
            w.IsCommand = true; w.IsSET = true; w.Command_ID = "c2"; w.AlbumInfoList = new List<XMLAlbumInfo> { album };
            w.SetAlbumCollection();
            r.AlbumString = w.AlbumString;
            AssertSameFields(album, Assert.Single(r.GetAlbumCollection()));
            Assert.Equal("SET", r.GetCommandType());

            var photo = new XMLPhotoInfo { id = "p1", name = "a.jpg", description = "first", orientation = "90" };
            w.IsResponse = true; w.Response_ID = "r2"; w.PhotoInfoList = new List<XMLPhotoInfo> { photo };
            w.SetPhotoCollection();
            r.PhotoString = w.PhotoString;
            AssertSameFields(photo, Assert.Single(r.GetPhotoCollection()));
        }

        [Fact]
        public void ListFilesReadBack()
        {
            var channels = new List<XMLChannelInfo> {
                new XMLChannelInfo { id = "1", name = "Holiday", resource = "HD", playstyle = "RANDOM" },
                new XMLChannelInfo { id = "2", name = "News", resource = "RSS", playstyle = "SEQUENCE" } };
            var album = new XMLAlbumInfo { id = "7", guid = "g7", name = "Beach" };
            var playlist = new XMLPlaylistInfo { id = "3", name = "Travel", description = "trips" };
            var photo = new XMLPhotoInfo { id = "p2", name = "b.jpg", description = "second" };
            // With file names set, each Set call writes that list's file as well as its string.
            var w = new DFXMLModule { ChannelFileName = TempFile("channels.xml"), AlbumFileName = TempFile("albums.xml"),
                PlaylistFileName = TempFile("playlists.xml"), PhotoFileName = TempFile("photos.xml") };
            // The lists already exist on a new module, so records are added rather than assigned.
            w.ChannelInfoList.AddRange(channels);
            w.SetChannelCollection();
            w.AlbumInfoList.Add(album);
            w.SetAlbumCollection();
            w.PlaylistInfoList.Add(playlist);
            w.SetPlaylistCollection();
            w.PhotoInfoList.Add(photo);
            w.SetPhotoCollection();

            // This reader gets only the file names and no strings, so all four collections must be
            // read from disk.
            var r = new DFXMLModule { ChannelFileName = w.ChannelFileName, AlbumFileName = w.AlbumFileName,
                PlaylistFileName = w.PlaylistFileName, PhotoFileName = w.PhotoFileName };
            var gotChannels = r.GetChannelCollection();
            Assert.Equal(2, gotChannels.Count);
            AssertSameFields(channels[0], gotChannels[0]);
            AssertSameFields(channels[1], gotChannels[1]);
            AssertSameFields(album, Assert.Single(r.GetAlbumCollection()));
            AssertSameFields(playlist, Assert.Single(r.GetPlaylistCollection()));
            AssertSameFields(photo, Assert.Single(r.GetPhotoCollection()));
        }

        [Fact]
        public void GeneralDeviceAndCardSettingsRoundTripAsMessagesAndFiles()
        {
            var general = new XMLGeneralInfo { playinterval = "5", brightness = "80", effect = "FADE", language = "en",
                channelinterval = "30", channelsrepeat = "1", autorotate = "1", zoomfit = "0", zoomfillin = "1",
                zoomstatus = "2", dateFormat = "yyyy-MM-dd", timeFormat = "HH:mm", showmode = "1" };
            var device = new XMLDeviceInfo { devicetype = "DPF", devicename = "Kitchen", devicedescription = "7 inch",
                ipaddress = "127.0.0.1", photoliblocation = "/photos", card = new List<string> { "SD", "favor" } };
            var card = new XMLCardInfo { cardname = "SD", carddescription = "slot 1", cardtotalsize = "1024K",
                cardfreesize = "256K", cardfolderpath = "/sd", containsMyGallery = "True",
                cardphotolibrary = new List<string> { "lib1", "lib2" } };

            // The same three settings are checked twice: first through strings only, then with
            // file names set on both writer and reader.
            foreach (bool toFile in new[] { false, true })
            {
                var w = new DFXMLModule();
                var r = new DFXMLModule();
                if (toFile)
                {
                    w.GeneralFileName = r.GeneralFileName = TempFile("general.xml");
                    w.DeviceFileName = r.DeviceFileName = TempFile("device.xml");
                    w.CardFileName = r.CardFileName = TempFile("card.xml");
                }
                // One writer issues three messages in turn by changing its flags and ids between
                // the Set calls.
                w.IsResponse = true; w.Response_ID = "r1"; w.GeneralInfo = general;
                w.SetGeneralSetting();
                w.IsCommand = true; w.IsSET = true; w.Command_ID = "c1"; w.DeviceInfo = device;
                w.SetDeviceSetting();
                w.IsResponse = true; w.Response_ID = "r2"; w.CardInfo = card;
                w.SetCardSetting();
                r.GeneralString = w.GeneralString; r.DeviceString = w.DeviceString; r.CardString = w.CardString;

                AssertSameFields(general, r.GetGeneralSetting());
                AssertSameFields(device, r.GetDeviceSetting());
                AssertSameFields(card, r.GetCardSetting());
            }
        }

        [Fact]
        public void GetCommandCarriesTheIdsItAsksAbout()
        {
            // IsSET is left unset, so the command is read back as "GET".
            var w = new DFXMLModule { IsCommand = true, Command_ID = "c9", PropertyName = "Playing" };
            w.GeneralInfo = new XMLGeneralInfo { cardid = "SD", playlistid = "p1", channelid = "ch1", albumid = "a1", playinterval = "5" };
            w.SetGeneralSetting();

            var r = new DFXMLModule { GeneralString = w.GeneralString };
            var got = r.GetGeneralSetting();
            Assert.Equal("GET", r.GetCommandType());
            // The ids being asked about travel in the GET, but playinterval does not: it comes
            // back empty although it was set to "5".
            Assert.Equal(new[] { "SD", "p1", "ch1", "a1", "" }, new[] { got.cardid, got.playlistid, got.channelid, got.albumid, got.playinterval });
            Assert.Equal("p1", r.GetCommandPlaylistGUID());
            Assert.Equal("ch1", r.GetCommandChannelGUID());
        }

        [Fact]
        public void FailedResponseIsReadWithItsErrorCodeAndLeavesNothingBehind()
        {
            // A response with IsResponseStatusOK false carries only its error code and message,
            // not the album list.
            var w = new DFXMLModule { IsResponse = true, Response_ID = "r5", IsResponseStatusOK = false,
                ResponseErrorCode = "30", ResponseErrorMsg = "card full" };
            w.SetAlbumCollection();
            var r = new DFXMLModule();
            // The server first reads every frame message as a general one, then by its property.
            r.GeneralString = r.AlbumString = r.CardString = r.DeviceString = w.AlbumString;
            // Each kind of result comes back empty rather than null: an empty playinterval, an
            // empty property name, an empty album list, an empty card name and an empty card list.
            // The error code and text stay readable through XMLContent.
            Assert.Equal("", r.GetGeneralSetting().playinterval);
            Assert.Equal("FAILED", r.GetResponseStatus());
            Assert.Equal("", r.GetPropertyName());
            Assert.Empty(r.GetAlbumCollection());
            Assert.Equal("30", r.XMLContent.errorcode);
            Assert.Equal("card full", r.XMLContent.errormsg);
            Assert.Equal("", r.GetCardSetting().cardname);
            Assert.Empty(r.GetDeviceSetting().card);

            // A message that does not parse leaves no trace of the one read before it.
            w.IsResponse = true; w.Response_ID = "r6"; w.GeneralInfo.playinterval = "5";
            // GeneralInfo already exists on the writer, so only playinterval is set before a
            // successful message is read for comparison.
            w.SetGeneralSetting();
            r.GeneralString = w.GeneralString;
            Assert.Equal("5", r.GetGeneralSetting().playinterval);
            // A truncated document that cannot parse. After it, the earlier "5" and "r6" must be
            // gone, and XMLContent.response is null after each card and device read.
            r.GeneralString = r.CardString = r.DeviceString = "<PFP><Response";
            Assert.Equal("", r.GetGeneralSetting().playinterval);
            Assert.Equal("", r.GetResponseID());
            r.GetCardSetting();
            Assert.Null(r.XMLContent.response);
            r.GetDeviceSetting();
            Assert.Null(r.XMLContent.response);
        }

        [Fact]
        public void NameWithSpecialCharactersComesBackAsWritten()
        {
            var w = new DFXMLModule { IsResponse = true, Response_ID = "r1" };
            // The name mixes '&', '<', '>' and quotes with the control character U+0001, and the
            // description has U+0007 between 'x' and 'y'.
            w.AlbumInfoList.Add(new XMLAlbumInfo { id = "1", name = "A & B <\"C\">\u0001", description = "x\u0007y & z" });
            w.SetAlbumCollection();
            var got = Assert.Single(new DFXMLModule { AlbumString = w.AlbumString }.GetAlbumCollection());
            // Control characters cannot travel in XML 1.0 and are dropped; everything else stays.
            Assert.Equal("A & B <\"C\">", got.name);
            Assert.Equal("xy & z", got.description);
        }
    }
}
