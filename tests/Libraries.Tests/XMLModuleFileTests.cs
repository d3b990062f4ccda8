using System;
using System.Collections.Generic;
using System.IO;
using DigitalFrame.XMLModule;
using Xunit;

namespace Libraries.Tests
{
    public class XMLModuleFileTests
    {
        [Fact]
        public void ChannelAndAlbumFilesReadBackTheSameValues()
        {
            string dir = Path.Combine(Path.GetTempPath(), "df-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var writer = new DFXMLModule();
            writer.ChannelFileName = Path.Combine(dir, "channels.xml");
            writer.ChannelInfoList = new List<XMLChannelInfo> {
                new XMLChannelInfo { id = "1", name = "Holiday", resource = "HD", playstyle = "RANDOM" },
                new XMLChannelInfo { id = "2", name = "News", resource = "RSS", playstyle = "SEQUENCE" } };
            writer.SetChannelCollection();
            writer.AlbumFileName = Path.Combine(dir, "albums.xml");
            writer.AlbumInfoList = new List<XMLAlbumInfo> { new XMLAlbumInfo { id = "7", guid = "g7", name = "Beach" } };
            writer.SetAlbumCollection();

            var reader = new DFXMLModule { ChannelFileName = writer.ChannelFileName, AlbumFileName = writer.AlbumFileName };
            var channels = reader.GetChannelCollection();
            var albums = reader.GetAlbumCollection();

            Assert.Equal(new[] { "Holiday", "News" }, channels.ConvertAll(c => c.name).ToArray());
            Assert.Equal("RSS", channels[1].resource);
            Assert.Equal("SEQUENCE", channels[1].playstyle);
            Assert.Equal("g7", Assert.Single(albums).guid);
            Assert.Equal("Beach", albums[0].name);
        }
    }
}
