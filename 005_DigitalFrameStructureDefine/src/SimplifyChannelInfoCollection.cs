/*
 * Holds SimplifyChannelInfo objects in a typed list on CollectionBase. It offers Remove by CHGUID
 * and Downloaded, a position lookup by Id, and an in-place sort by Name. The indexer never throws:
 * a read outside the list returns a new SimplifyChannelInfo, and a write there is dropped. Only
 * SearchIndexbyChannelID takes a Monitor lock on List.
 */
using System;
using System.Collections;

namespace DigitalFrame.StructureDefine
{
    public class SimplifyChannelInfoCollection : CollectionBase
    {
        public SimplifyChannelInfoCollection()
        {
        }

        public void Add(SimplifyChannelInfo newchannel)
        {
            List.Add(newchannel);
        }

        public void Remove(SimplifyChannelInfo oldchannel)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Removes only the first entry whose CHGUID and Downloaded both equal
                // oldchannel's. An entry that matches on CHGUID alone is kept.
                if ((List[i] as SimplifyChannelInfo).CHGUID == oldchannel.CHGUID
                    && (List[i] as SimplifyChannelInfo).Downloaded == oldchannel.Downloaded)
                {
                    List.RemoveAt(i);
                    break;
                }
            }
        }

        public int IndexOf(SimplifyChannelInfo channel)
        {
            return List.IndexOf(channel);
        }

        public SimplifyChannelInfo this[int channelindex]
        {
            get
            {
                // With two channels, index 2 or -1 reads as a fresh SimplifyChannelInfo. The
                // setter below ignores writes to such positions.
                if (List.Count > channelindex && channelindex >= 0)
                {
                    return (SimplifyChannelInfo)List[channelindex];
                }
                else
                    return new SimplifyChannelInfo();
            }
            set
            {
                if (List.Count > channelindex && channelindex >= 0)
                {
                    List[channelindex] = value;
                }
            }
        }

        public void Insert(int index, SimplifyChannelInfo channel)
        {
            List.Insert(index, channel);
        }

        public bool Contains(SimplifyChannelInfo channel)
        {
            return List.Contains(channel);
        }

        public bool IsSynchronized
        {
            get { return List.IsSynchronized; }
        }

        public int Length
        {
            get { return List.Count; }
        }

        public object SyncRoot
        {
            get { return List.SyncRoot; }
        }

        /// <summary>
        /// Returns the position of the first channel with this Id, or -1 if there is none. Waits for
        /// the lock on List.
        /// </summary>
        public int SearchIndexbyChannelID(int channelid)
        {
            System.Threading.Monitor.Enter(List);
            foreach (SimplifyChannelInfo channel in List)
            {
                // The first match wins, so when several channels share an Id, the earliest
                // position is returned.
                if (channel.Id == channelid)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return List.IndexOf(channel);
                }
            }
            try
            {
                System.Threading.Monitor.Exit(List);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
            }
            return -1;
        }

        /// <summary>
        /// Sorts the underlying list in place by Name. Positions returned by SearchIndexbyChannelID
        /// before the sort may point at different channels afterwards.
        /// </summary>
        public void SortByChannelName()
        {
            InnerList.Sort(new NameSortHelper());
        }

        class NameSortHelper : IComparer
        {
            /// <summary>
            /// Both arguments are cast to SimplifyChannelInfo, so an element of any other type
            /// makes the sort throw InvalidCastException.
            /// </summary>
            public int Compare(object x, object y)
            {
                SimplifyChannelInfo leftobj = (SimplifyChannelInfo)x;
                SimplifyChannelInfo rightobj = (SimplifyChannelInfo)y;

                return leftobj.Name.CompareTo(rightobj.Name);
            }
        }
    }
}
