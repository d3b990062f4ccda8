/*
 * Holds four unsigned 16-bit paging counters starting at zero and three string lists, each created
 * empty, so adding needs no null check.
 */
using System.Collections.Generic;

namespace Provences
{
    public class ListInfo
    {
        public ushort totalList = 0;
        public ushort listIndex = 0;
        public ushort firstList = 0;
        public ushort lastList = 0;
        public List<string> dirName = new List<string>();
        public List<string> dirID = new List<string>();
        public List<string> webID = new List<string>();
    }
}
