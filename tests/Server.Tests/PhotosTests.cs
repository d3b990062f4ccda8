using System;
using System.Linq;
using System.Runtime.InteropServices;
using DORMETRO.DigitalFrame.Photos;
using StandIn.User32;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The photo programs' SDK (018). Mono's HTTP channel bound to 127.0.0.1 answers only
    /// requests for that host name, and its SOAP formatter cannot carry an IntPtr field, so
    /// OpenAPI's own link to the server (to "Localhost", writing rhandle) fails here; the test
    /// takes the part that runs.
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
    }
}
