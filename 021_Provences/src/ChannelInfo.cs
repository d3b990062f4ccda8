/*
 * Holds one channel's level and five strings, each starting empty rather than null.
 */
namespace Provences
{
    public class ChannelInfo
    {
        public int level = 0;
        public string ID = string.Empty;
        public string WebID = string.Empty;
        public string Name = string.Empty;
        public string Description = string.Empty;
        public string Source = string.Empty;
    }
}
