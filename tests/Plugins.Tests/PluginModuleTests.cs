using System.Collections;
using DigitalFrame.HostPluginModule;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using Xunit;

namespace Plugins.Tests
{
    public class PluginModuleTests
    {
        public const string HDGuid = "{9059739F-3004-4262-9BD0-33BC4B10D1B5}";
        public const string PhotoRSSGuid = "{C26045D0-4767-401a-A40A-5CB7DC414AE9}";

        [Fact]
        public void GetAllPlugInFindsBothPluginsByGuid()
        {
            Hashtable plugins = DFPluginModule.Instance.GetAllPlugIn();

            DFPlugin hd = (DFPlugin)plugins[HDGuid];
            DFPlugin rss = (DFPlugin)plugins[PhotoRSSGuid];
            Assert.Equal("HD", hd.DllName);
            Assert.Equal("Photo RSS feed", rss.DllName);
            Assert.Equal("Local Dir", hd.GetPluginName("en-US"));
            Assert.Same(hd, hd.customer);
            Assert.Same(DFPluginModule.Instance, hd.Host);
        }

        [Fact]
        public void PluginSetChannelDataReachesSetChannelInfo()
        {
            DFPlugin hd = (DFPlugin)DFPluginModule.Instance.GetAllPlugIn()[HDGuid];
            DFPlugin got = null;
            ChannelInfo gotChannel = null;
            DFPluginModule.PluginSetData handler = (pl, ch) => { got = pl; gotChannel = ch; };
            DFPluginModule.Instance.SetChannelInfo += handler;
            try
            {
                // What the plug-in's window does on Done.
                var channel = new ChannelInfo { Name = "Holidays", ImagePath = "/photos" };
                hd.Host.SetChannelData(hd, channel);

                Assert.Same(hd, got);
                Assert.Same(channel, gotChannel);
            }
            finally
            {
                DFPluginModule.Instance.SetChannelInfo -= handler;
            }
        }
    }
}
