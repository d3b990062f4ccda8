using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common;
using FlickrService;

namespace Flickr.Tests
{
    /// <summary>
    /// The Flickr service stand-in on 127.0.0.1 over a folder of photos made here: accounts alice
    /// (sets City and Holidays, one photo in no set) and bob (set Garden), signed in as alice. The
    /// FlickrNet stand-in is pointed at it through FLICKR_SERVICE_URL.
    /// </summary>
    public sealed class FlickrServiceFixture : IDisposable
    {
        // The key and secret 015's PlugIn carries.
        public const string ApiKey = "YOUR_FLICKR_API_KEY";
        public const string Secret = "YOUR_FLICKR_SECRET";

        public readonly string Root = Path.Combine(Path.GetTempPath(), "flickr-tests-" + Guid.NewGuid().ToString("N"));
        public readonly FlickrWebService Service;

        public FlickrServiceFixture()
        {
            MakePhoto("alice/loose.jpg", Color.Green, 4);
            MakePhoto("alice/Holidays/beach.jpg", Color.Yellow, 3);
            MakePhoto("alice/Holidays/sunset sea.jpg", Color.Orange, 2);
            MakePhoto("alice/City/bridge.jpg", Color.Gray, 1);
            MakePhoto("bob/Garden/rose.jpg", Color.Red, 6);
            MakePhoto("bob/Garden/tulip.jpg", Color.Pink, 5);
            Service = new FlickrWebService(Root, ApiKey, Secret);
            Service.SignedInUser = "alice";
            Service.Start(0, TimeSpan.FromMinutes(5));
            Environment.SetEnvironmentVariable("FLICKR_SERVICE_URL", Service.BaseUrl);
        }

        private void MakePhoto(string name, Color color, int daysOld)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Images.Make(640, 480, ImageFormat.Jpeg, color));
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-daysOld));
        }

        public void Dispose()
        {
            Service.Dispose();
            Environment.SetEnvironmentVariable("FLICKR_SERVICE_URL", null);
            Directory.Delete(Root, true);
        }
    }
}
