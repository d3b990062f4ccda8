/*
 * Runs the photo-site client classes against InstantPictureWeb.Server, which serves a temp folder.
 * StandInSite lays out that folder, starts the server and points the static SessionInfo.ServerIP
 * at it. The tests share that one site and the static SessionInfo.CurrentSession, so each test
 * sets Uid and Password itself before calling Login.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using DigitalFrame.DORMETRO.PhotoSiteParser;
using DigitalFrame.StructureDefine;
using DORMETRO.UtilityLibrary.InstantPictureWeb;
using Xunit;

namespace PhotoSite.Tests
{
    /// <summary>The stand-in server on 127.0.0.1 over a temp folder: user alice with two photos.</summary>
    public class StandInSite : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ipw-" + Guid.NewGuid().ToString("N"));
        public readonly InstantPictureWeb.Server Server;
        public readonly byte[] Beach = { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };

        public StandInSite()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "alice"));
            // Each users.txt line holds a uid and its password separated by a space; the second
            // user's password contains both & and +.
            File.WriteAllText(Path.Combine(Folder, "users.txt"), "alice wonder\nbob a&b+c\n");
            File.WriteAllBytes(Path.Combine(Folder, "alice", "beach.jpg"), Beach);
            File.WriteAllBytes(Path.Combine(Folder, "alice", "hill.jpg"), new byte[] { 0xFF, 0xD8, 9, 0xFF, 0xD9 });
            Server = new InstantPictureWeb.Server(Folder);
            // ServerIP is static, and no test passes an address to the client classes, so they
            // reach this server through it.
            SessionInfo.ServerIP = Server.Address;
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class InstantPictureWebTests : IClassFixture<StandInSite>
    {
        readonly StandInSite site;

        public InstantPictureWebTests(StandInSite site)
        {
            this.site = site;
        }

        [Fact]
        public void LoginHotListUserListAndUpload()
        {
            SessionInfo session = SessionInfo.CurrentSession;
            session.Uid = "alice";
            session.Password = "wonder";
            Assert.True(session.Login());
            Assert.NotEqual("", session.SessionID);
            Assert.True(session.IsSessionAlive);

            HotListParser hot = new HotListParser();
            hot.Parse();
            Assert.Equal(0, hot.ResponseCode);
            Assert.Equal(2, hot.PhotoCounts);
            var beach = hot.Photos.Find(p => p.id == "beach");
            // The downloaded bytes must equal the seven bytes written for beach.jpg.
            Assert.Equal(site.Beach, new WebClient().DownloadData(beach.ImageUri));

            // 002: one user's photo list, and one of them saved to a file
            PhotoInfoCollection photos = new PhotoInfoCollection();
            new DFIPEVOSiteParser().GetPhotoList("alice", "", ref photos);
            Assert.Equal(2, photos.Count);
            Assert.Equal("beach", photos[0].Id);
            Assert.Equal("beach", photos[0].Title);
            Assert.Equal(1, photos[0].Clicked);
            Assert.StartsWith(site.Server.Address, photos[0].WebPath);
            string saved = Path.Combine(site.Folder, "saved.jpg");
            new DFIPEVOSiteParser().SaveDORMETRO(photos[0].WebPath, saved);
            Assert.Equal(site.Beach, File.ReadAllBytes(saved));

            string local = Path.Combine(site.Folder, "upload.jpg");
            byte[] picture = { 0xFF, 0xD8, 7, 7, 7, 0xFF, 0xD9 };
            File.WriteAllBytes(local, picture);
            // The uploader is given no user; the file is expected in the folder of the user who
            // logged in above.
            using (FileUploader up = new FileUploader())
            {
                up.FileName = "sunset.jpg";
                up.LocalFilePath = local;
                up.Open();
                // Zero from Transmit ends the upload, and by then every byte must have been
                // counted.
                while (up.Transmit() > 0) { }
                Assert.Equal(up.TotalBytes, up.BytesTransmitted);
            }
            string arrived = Path.Combine(site.Folder, "alice", "sunset.jpg");
            // The test polls for the file up to 50 times at 100 ms, about five seconds in all,
            // before reading it.
            for (int i = 0; i < 50 && !File.Exists(arrived); i++) Thread.Sleep(100);
            Assert.Equal(picture, File.ReadAllBytes(arrived));
            UserListParser user = new UserListParser();
            user.Uid = "alice";
            user.Parse();
            // Three photos: the two written by StandInSite plus the upload.
            Assert.Equal(3, user.PhotoCounts);
        }

        [Fact]
        public void WrongPasswordFailsLogin()
        {
            SessionInfo session = SessionInfo.CurrentSession;
            session.Uid = "alice";
            session.Password = "wrong";
            Assert.False(session.Login());
        }

        [Fact]
        public void PasswordWithQueryDelimitersLogsIn()
        {
            SessionInfo session = SessionInfo.CurrentSession;
            session.Uid = "bob";
            // & and + would split or change a query string if they were sent unescaped; users.txt
            // gives this user exactly this password.
            session.Password = "a&b+c";
            Assert.True(session.Login());
        }
    }
}
