/*
 * Checks the folder plug-in registered under HDGuid on a small tree of generated images in a fresh
 * temp folder. xUnit builds this class once per test, so each test gets its own tree from the
 * constructor, and Dispose removes it afterwards. The plug-in comes from the shared
 * DFPluginModule.Instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using Common;
using DigitalFrame.HostPluginModule;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using Xunit;

namespace Plugins.Tests
{
    public class HDPluginTests : IDisposable
    {
        const string HDGuid = "{9059739F-3004-4262-9BD0-33BC4B10D1B5}";
        readonly string root = Path.Combine(Path.GetTempPath(), "hdplugin-" + Guid.NewGuid().ToString("N"));
        readonly DFPlugin plugin = (DFPlugin)DFPluginModule.Instance.GetAllPlugIn()[HDGuid];

        public HDPluginTests()
        {
            // The tree holds a.png and notes.txt at the top, b.jpg in Trip, and c.JPG, with an
            // upper-case extension, in Trip\Inner.
            Directory.CreateDirectory(Path.Combine(root, "Trip", "Inner"));
            File.WriteAllBytes(Path.Combine(root, "a.png"), Images.Make(400, 300, ImageFormat.Png));
            File.WriteAllBytes(Path.Combine(root, "notes.txt"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(root, "Trip", "b.jpg"), Images.Make(2000, 1000, ImageFormat.Jpeg));
            File.WriteAllBytes(Path.Combine(root, "Trip", "Inner", "c.JPG"), Images.Make(60, 40, ImageFormat.Jpeg));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        ChannelInfo Channel(PLAYSTYLE style)
        {
            return new ChannelInfo { ImagePath = root, ChannelURL = root, Resource = PhotoResource.HD, PlayStyle = style };
        }

        [Fact]
        public void FolderChannelListsAlbumsAndPhotosAndProcessesOne()
        {
            ChannelInfo ch = Channel(PLAYSTYLE.SEQUENCE);

            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            AlbumInfo trip = albums.Cast<AlbumInfo>().Single(a => a.Title == "Trip");
            AlbumInfo rootAlbum = albums.Cast<AlbumInfo>().Single(a => a.Title == Path.GetFileName(root));
            // There are two albums, the root folder and Trip. Inner gets no album of its own, and
            // notes.txt is counted in neither.
            Assert.Equal(2, albums.Count);
            Assert.Equal(2, trip.PhotoCount);
            Assert.Equal(1, rootAlbum.PhotoCount);

            // A subfolder album takes its subfolders too; the root album only its own files.
            PhotoInfoCollection tripPhotos = plugin.RetrievePhotoList(ch, trip);
            Assert.Equal(new[] { "b.jpg", "c.JPG" }, tripPhotos.Cast<PhotoInfo>().Select(p => p.Title).OrderBy(t => t));
            Assert.Equal("a.png", Assert.Single(plugin.RetrievePhotoList(ch, rootAlbum).Cast<PhotoInfo>()).Title);

            PhotoInfo photo = plugin.RetrievePhoto(ch, tripPhotos.Cast<PhotoInfo>().Single(p => p.Title == "b.jpg"));
            // b.jpg is 2000x1000 on disk and comes back at 1600x800, the same 2:1 shape.
            Assert.Equal(new System.Drawing.Size(1600, 800), Images.JpegSize(photo.Bmp));
            Assert.Equal("b.jpg", photo.Description);
            Assert.StartsWith("b.jpg\nCamera: N/A\n", photo.ExifData);

            byte[] frame = plugin.ProcessPhoto(ch, 90, 400, 400, photo);
            // Turned 90 degrees, 1600x800 becomes 800x1600, and 400/1600 = 0.25 scales it to
            // 200x400 inside the 400x400 frame.
            Assert.Equal(new System.Drawing.Size(200, 400), Images.JpegSize(frame));
        }

        [Fact]
        public void RandomChannelListsTheSamePhotos()
        {
            ChannelInfo ch = Channel(PLAYSTYLE.RANDOM);
            AlbumInfo trip = plugin.RetrieveAlbumList(ch).Cast<AlbumInfo>().Single(a => a.Title == "Trip");

            PhotoInfoCollection photos = plugin.RetrievePhotoList(ch, trip);

            // Random play should change only the order, so the titles are sorted before they are
            // compared.
            Assert.Equal(new[] { "b.jpg", "c.JPG" }, photos.Cast<PhotoInfo>().Select(p => p.Title).OrderBy(t => t));
        }

        [Fact]
        public void MissingFolderGivesNoAlbumsAndNoPhotos()
        {
            ChannelInfo ch = Channel(PLAYSTYLE.SEQUENCE);
            // The album is listed before its folder is deleted, so RetrievePhotoList is given an
            // album whose folder no longer exists.
            AlbumInfo trip = plugin.RetrieveAlbumList(ch).Cast<AlbumInfo>().Single(a => a.Title == "Trip");
            Directory.Delete(Path.Combine(root, "Trip"), true);

            Assert.Empty(plugin.RetrievePhotoList(ch, trip));
            // Only ImagePath is pointed at the missing folder while ChannelURL still names the
            // root, so the empty result shows that the album list follows ImagePath.
            ch.ImagePath = Path.Combine(root, "gone");
            Assert.Empty(plugin.RetrieveAlbumList(ch));
        }
    }
}
