using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common;
using PicasaService;

namespace Picasa.Tests
{
    /// <summary>
    /// The Picasa service stand-in on 127.0.0.1 over a folder of photos made here: users alice
    /// (password "secret"; public album Holidays, private album Family) and bob (albums Garden and
    /// Trips; cannot sign in). The GData stand-in is pointed at it through GDATA_SERVICE_URL.
    /// </summary>
    public sealed class PicasaServiceFixture : IDisposable
    {
        public static readonly DateTime BeachTaken = new DateTime(2009, 6, 1, 12, 30, 0, DateTimeKind.Utc);

        public readonly string Root = Path.Combine(Path.GetTempPath(), "picasa-tests-" + Guid.NewGuid().ToString("N"));
        public readonly PicasaWebService Service;

        public PicasaServiceFixture()
        {
            MakePhoto("alice/Holidays/beach.jpg", Color.Yellow, 1600, 1200);
            File.SetLastWriteTimeUtc(Path.Combine(Root, "alice/Holidays/beach.jpg"), BeachTaken);
            MakePhoto("alice/Holidays/sunset sea.jpg", Color.Orange, 640, 480);
            MakePhoto("alice/Family/baby.jpg", Color.Pink, 640, 480);
            File.WriteAllText(Path.Combine(Root, "alice/Family/.private"), "");
            File.WriteAllText(Path.Combine(Root, "alice/.password"), "secret");
            MakePhoto("bob/Garden/rose.jpg", Color.Red, 640, 480);
            MakePhoto("bob/Garden/tulip.jpg", Color.Purple, 640, 480);
            MakePhoto("bob/Trips/mountain.jpg", Color.Gray, 640, 480);
            Service = new PicasaWebService(Root);
            Service.Start(0, TimeSpan.FromMinutes(5));
            Environment.SetEnvironmentVariable("GDATA_SERVICE_URL", Service.BaseUrl);
        }

        private void MakePhoto(string name, Color color, int width, int height)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Images.Make(width, height, ImageFormat.Jpeg, color));
        }

        public void Dispose()
        {
            Service.Dispose();
            Environment.SetEnvironmentVariable("GDATA_SERVICE_URL", null);
            Directory.Delete(Root, true);
        }
    }
}
