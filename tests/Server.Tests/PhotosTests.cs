using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using DigitalFrameServer;
using DORMETRO.DigitalFrame.Photos;
using StandIn.User32;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The photo programs' SDK (018) and the server's remoting object (008). Mono's HTTP channel
    /// bound to 127.0.0.1 answers only requests for that host name, and its SOAP formatter cannot
    /// carry an IntPtr field, so OpenAPI's own link (to "Localhost", writing rhandle) fails here;
    /// the tests take the parts that run.
    /// </summary>
    public class PhotosTests
    {
        static readonly IntPtr Broadcast = (IntPtr)0xffff;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int RegisterWindowMessage(string name);

        [Fact]
        public void SetHandleAsksEveryWindowForTheServerPort()
        {
            OpenAPI api = OpenAPI.Instance;
            User32Log.Clear();

            api.SetHandle("");

            var asked = User32Log.To(Broadcast);
            Assert.Equal(new[] { RegisterWindowMessage("DormetroGetPortNumber"), RegisterWindowMessage("DormetroHeartACK") }, asked.Select(m => m.Msg));
            Assert.All(asked, m => Assert.Equal(api.Handle, m.WParam));
            // No server has answered: the program is not linked and sends it nothing.
            Assert.False(api.DetectServer());
            api.SendMessageToServer(RegisterWindowMessage("DormetroChangePicture"));
            Assert.Empty(User32Log.To(IntPtr.Zero));
        }

        [Fact]
        public void TheServerHostsTheObjectThePhotoProgramsWrite()
        {
            int port = PhotosHost.Start();
            Assert.Equal(port, PhotosHost.Start());

            RemoteObject remote = (RemoteObject)RemotingServices.Connect(typeof(RemoteObject), "http://127.0.0.1:" + port + "/RemotingHandlerEndPoint");
            remote.APname = "Slides";
            PictureInfo picture = new PictureInfo();
            picture.PTitle = "Beach";
            picture.PImage = new byte[] { 1, 2, 3 };
            remote.pictureinfo = picture;

            Assert.Equal("Slides", PhotosHost.Photos.APname);
            Assert.Equal("Beach", PhotosHost.Photos.pictureinfo.PTitle);
            Assert.Equal(new byte[] { 1, 2, 3 }, PhotosHost.Photos.pictureinfo.PImage);
        }
    }
}
