using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common;
using FacebookService;

namespace Facebook.Tests
{
    /// <summary>
    /// The Facebook service stand-in on 127.0.0.1 over a folder of photos made here: Alice (albums
    /// City and Holidays, friend of Bob), Bob (album Garden) and Carol (album Party, no friends).
    /// 012 is pointed at it through FACEBOOK_SERVICE_URL.
    /// </summary>
    public sealed class FacebookServiceFixture : IDisposable
    {
        // The key and secret 012's Web carries.
        public const string ApiKey = "YOUR_API_KEY";
        public const string Secret = "YOUR_SECRET";

        public readonly string Root = Path.Combine(Path.GetTempPath(), "facebook-tests-" + Guid.NewGuid().ToString("N"));
        public readonly FacebookWebService Service;

        public FacebookServiceFixture()
        {
            MakePhoto("Alice/Holidays/beach.jpg", Color.Yellow);
            MakePhoto("Alice/Holidays/sunset.jpg", Color.Orange);
            MakePhoto("Alice/City/bridge.jpg", Color.Gray);
            MakePhoto("Bob/Garden/rose.jpg", Color.Red);
            MakePhoto("Bob/Garden/tulip.jpg", Color.Pink);
            MakePhoto("Bob/Garden/daisy.jpg", Color.White);
            MakePhoto("Carol/Party/cake.jpg", Color.Brown);
            File.WriteAllText(Path.Combine(Root, "Alice", "friends.txt"), "Bob\n");
            Service = new FacebookWebService(Root, ApiKey, Secret);
            Service.Start(0, TimeSpan.FromMinutes(5));
            Environment.SetEnvironmentVariable("FACEBOOK_SERVICE_URL", Service.BaseUrl);
        }

        private void MakePhoto(string name, Color color)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Images.Make(1600, 1200, ImageFormat.Jpeg, color));
        }

        public void Dispose()
        {
            Service.Dispose();
            Environment.SetEnvironmentVariable("FACEBOOK_SERVICE_URL", null);
            Directory.Delete(Root, true);
        }
    }
}
