/*
 * Exercises FileDownloader and LocalDirListParser on real files in fresh temp folders. The
 * downloader copies in one of two ways: from a URL to a local path after Open, or from a given
 * input stream to a given output stream. Each Transmit call moves part of the data until it
 * returns zero.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Common;
using DORMETRO.UtilityLibrary;
using Xunit;

namespace Libraries.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// A Guid in the name keeps each call's folder apart from other tests and earlier runs.
        /// </summary>
        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "df-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void FileDownloaderCopiesAFileServedOnLoopback()
        {
            byte[] content = Encoding.ASCII.GetBytes(new string('x', 5000));
            string target = Path.Combine(TempDir(), "copy.bin");
            using (var server = new LoopbackHttp(p => p == "/a.bin" ? content : null))
            using (var down = new FileDownloader { RemoteURL = new Uri(server.Prefix + "a.bin"), LocalFilePath = target })
            {
                down.Open();
                while (down.Transmit() > 0) { }
                Assert.Equal(content.Length, down.BytesTransmitted);
            }
            // The file is read only after the using block has disposed the downloader and the
            // server.
            Assert.Equal(content, File.ReadAllBytes(target));
        }

        [Fact]
        public void FileDownloaderCopiesBetweenStreamsTheCallerGives()
        {
            byte[] content = Encoding.ASCII.GetBytes(new string('y', 3000));
            var output = new MemoryStream();
            // With both streams given, the Transmit loop runs without an Open call.
            using (var down = new FileDownloader { InputStream = new MemoryStream(content), OutputStream = output })
            {
                while (down.Transmit() > 0) { }
            }
            // MemoryStream.ToArray still works after the stream is disposed, so the copy can be
            // checked here.
            Assert.Equal(content, output.ToArray());
        }

        [Fact]
        public void LocalDirListParserListsImagesOnly()
        {
            string dir = TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.jpg"), "a");
            File.WriteAllText(Path.Combine(dir, "sub", "b.png"), "b");
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "c");

            var parser = new LocalDirListParser { LocalPath = dir };
            parser.Parse();

            // b.png sits in a subfolder and notes.txt is left out, so the listing goes into
            // subfolders and keeps images only. The titles are sorted because the test does not
            // depend on listing order.
            Assert.Equal(new[] { "a.jpg", "b.png" }, parser.Photos.Select(p => p.title).OrderBy(t => t).ToArray());
            Assert.Equal(0, parser.ResponseCode);
        }

        [Fact]
        public void LocalDirListParserFailsOnAMissingFolder()
        {
            // The parent folder exists, but "gone" is never created inside it.
            var parser = new LocalDirListParser { LocalPath = Path.Combine(TempDir(), "gone") };
            Assert.Throws<DirectoryNotFoundException>(() => parser.Parse());
        }
    }
}
