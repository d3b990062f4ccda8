/*
 * Checks how ChannelInfoCollection finds channels marked in their Choosed table under a given key.
 * Unmarked channels are skipped, and the search wraps at either end of the list.
 */
using System.Collections;
using DigitalFrame.StructureDefine;
using Xunit;

namespace Libraries.Tests
{
    public class StructureDefineTests
    {
        /// <summary>
        /// Builds a channel with an empty Choosed table, marked under chosenIn unless that is null.
        /// </summary>
        static ChannelInfo Channel(int id, string chosenIn)
        {
            var c = new ChannelInfo { Id = id, Name = "ch" + id, Choosed = new Hashtable() };
            if (chosenIn != null) c.Choosed[chosenIn] = "1";
            return c;
        }

        [Fact]
        public void FindsFirstChosenChannelAndTheNextAndPreviousOnesWrapping()
        {
            var list = new ChannelInfoCollection();
            list.Add(Channel(1, null));
            list.Add(Channel(2, "7"));
            list.Add(Channel(3, null));
            list.Add(Channel(4, "7"));
            list.Add(Channel(5, null));

            Assert.Equal(2, list.SearchChannelFirstChoosed("7").Id);
            // Ids 2 and 4 are the only channels marked under "7", so the next after 4 wraps to 2
            // and the one before 2 wraps to 4.
            Assert.Equal(4, list.SearchNextChannelForUse(2, "7").Id);
            Assert.Equal(2, list.SearchNextChannelForUse(4, "7").Id);
            Assert.Equal(2, list.SearchPreviousChannelForUse(4, "7").Id);
            Assert.Equal(4, list.SearchPreviousChannelForUse(2, "7").Id);
            Assert.Null(list.SearchChannelFirstChoosed("8"));
        }
    }
}
