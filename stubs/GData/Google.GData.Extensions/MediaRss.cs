// Stand-in for the Google.GData.Extensions library (its Media RSS elements): only the members 020_PicasaPlugin reads.
using System.Collections;

namespace Google.GData.Extensions.MediaRss
{
    /// <summary>
    /// &lt;media:group&gt; of an entry.
    /// </summary>
    public class MediaGroup
    {
        private MediaContent content;
        public MediaContent Content { get { return content; } set { content = value; } }
    }

    /// <summary>
    /// &lt;media:content&gt;: its attributes (url, type, width, height...) by name.
    /// </summary>
    public class MediaContent
    {
        private SortedList attributes = new SortedList();
        public SortedList Attributes { get { return attributes; } }
    }
}
