/*
 * Holds ChannelInfo objects in a typed list on CollectionBase and picks which channel to play for
 * a playlist. A channel counts as chosen for a playlist when its Choosed entry under that playlist
 * id is the string "1". SearchChannelFirstChoosed, SearchNextChannelForUse and
 * SearchPreviousChannelForUse step through chosen channels in list order and wrap round at either
 * end. Remove matches on CHGUID and Downloaded, out-of-range reads return a new ChannelInfo, and
 * CopyTo fills another collection with clones. Apart from the null-id path of
 * SearchPreviousChannelForUse, the searches and CopyTo hold a Monitor lock on List while they
 * scan.
 */
using System;
using System.Collections;

namespace DigitalFrame.StructureDefine
{
    public class ChannelInfoCollection : CollectionBase
    {
        public ChannelInfoCollection()
        {
        }

        public void Add(ChannelInfo newchannel)
        {
            List.Add(newchannel);
        }

        public void Remove(ChannelInfo oldchannel)
        {
            // Removes only the first entry whose CHGUID and Downloaded both equal oldchannel's. A
            // channel with the same CHGUID but a different Downloaded value stays.
            for (int i = 0; i < List.Count; i++)
            {
                if ((List[i] as ChannelInfo).CHGUID == oldchannel.CHGUID
                        && (List[i] as ChannelInfo).Downloaded == oldchannel.Downloaded)
                {
                    List.RemoveAt(i);
                    break;
                }
            }
        }

        public int IndexOf(ChannelInfo channel)
        {
            return List.IndexOf(channel);
        }

        public ChannelInfo this[int channelindex]
        {
            get
            {
                // Outside 0..Count-1 the getter returns a new ChannelInfo, and the setter does
                // nothing.
                if (channelindex < List.Count && channelindex >= 0)
                {
                    return (ChannelInfo)List[channelindex];
                }
                else
                    return new ChannelInfo();
            }
            set
            {
                if (channelindex < List.Count && channelindex >= 0)
                {
                    List[channelindex] = value;
                }
            }
        }

        public void Insert(int index, ChannelInfo channel)
        {
            List.Insert(index, channel);
        }

        public bool Contains(ChannelInfo channel)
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
        /// Reorders the underlying list in place by Name. Positions returned by the Search methods
        /// before a sort may point at different channels afterwards.
        /// </summary>
        public void SortByChannelName()
        {
            InnerList.Sort(new NameSortHelper());
        }

        class NameSortHelper : IComparer
        {
            /// <summary>
            /// Both arguments are cast to ChannelInfo, so any other element type in the list makes
            /// the sort throw InvalidCastException.
            /// </summary>
            public int Compare(object x, object y)
            {
                ChannelInfo leftobj = (ChannelInfo)x;
                ChannelInfo rightobj = (ChannelInfo)y;

                return leftobj.Name.CompareTo(rightobj.Name);
            }
        }

        /// <summary>
        /// Appends the result of Clone for each channel, in list order, without clearing channels
        /// first.
        /// </summary>
        public void CopyTo(ChannelInfoCollection channels)
        {
            System.Threading.Monitor.Enter(List);
            foreach (ChannelInfo channel in List)
            {
                channels.Add(channel.Clone());
            }
            try
            {
                System.Threading.Monitor.Exit(List);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
            }
        }

        /// <summary>
        /// Returns the position of the first channel with this Id, or -1 if there is none. Waits for
        /// the lock on List.
        /// </summary>
        public int SearchIndexbyChannelID(int channelid)
        {
            System.Threading.Monitor.Enter(List);
            foreach (ChannelInfo channel in List)
            {
                if (channel.Id == channelid)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("Copy ChannelInfoCollection Exception", e.Message);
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
                Console.WriteLine("Copy ChannelInfoCollection Exception", e.Message);
            }
            return -1;
        }

        public int SearchIndexbyChannelGUID(string guid)
        {
            System.Threading.Monitor.Enter(List);
            foreach (ChannelInfo channel in List)
            {
                // Returns the position of the first channel whose CHGUID equals guid, or -1 when
                // none does.
                if (channel.CHGUID == guid)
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
        /// Returns the first channel whose Status is true, or null when none is set. Any later
        /// channels with Status set are not looked at.
        /// </summary>
        public ChannelInfo SearchChannelInuse()
        {
            System.Threading.Monitor.Enter(List);
            foreach (ChannelInfo channel in List)
            {
                if (channel.Status)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return channel;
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
            return null;
        }

        /// <summary>
        /// Returns the first channel in list order that is chosen for playlistid, or null when none
        /// is.
        /// </summary>
        public ChannelInfo SearchChannelFirstChoosed(string playlistid)
        {
            System.Threading.Monitor.Enter(List);
            foreach (ChannelInfo channel in List)
            {
                if ((string)channel.Choosed[playlistid] == "1")
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return channel;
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
            return null;
        }

        /// <summary>
        /// Finds the chosen channel that follows the channel with the given Id, in list order. When
        /// nothing follows, it wraps round to the first chosen channel. It returns null only when
        /// no channel is chosen for playlistid.
        /// </summary>
        public ChannelInfo SearchNextChannelForUse(object channelid, string playlistid)
        {
            System.Threading.Monitor.Enter(List);
            bool bfind = false;
            if (channelid != null)
            {
                // channelid must hold a boxed int. Any other boxed type makes this cast throw.
                int id = (Int32)channelid;
                foreach (ChannelInfo channel in List)
                {
                    if (channel.Id == id)
                    {
                        // Marks that the current channel has been passed. The current channel
                        // itself is never returned by this loop, even if it is chosen, because its
                        // match takes this branch.
                        bfind = true;
                    }
                    else if (bfind && (string)channel.Choosed[playlistid] == "1")
                    {
                        try
                        {
                            System.Threading.Monitor.Exit(List);
                        }
                        catch (System.Exception e)
                        {
                            Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                        }
                        return channel;
                    }
                }
            }
            // Reached when channelid is null, is not in the list, or has no chosen channel after
            // it. Example: with chosen ids 1, 3 and 4, current 4 wraps round to 1. Current 1 would
            // already have returned 3 in the first pass.
            foreach (ChannelInfo channel in List)
            {
                if ((string)channel.Choosed[playlistid] == "1")
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return channel;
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
            return null;
        }

        /// <summary>
        /// Finds the chosen channel just before the channel with the given Id, in list order. When
        /// none comes before it, it wraps round to the last chosen channel.
        /// </summary>
        public ChannelInfo SearchPreviousChannelForUse(object channelid, string playlistid)
        {
            if (channelid != null)
            {
                int id = (Int32)channelid;
                // Holds the last chosen channel seen so far before the current one. It stays null
                // when no chosen channel precedes the current one.
                ChannelInfo channelbefore = null;
                System.Threading.Monitor.Enter(List);
                foreach (ChannelInfo channel in List)
                {
                    if (channel.Id == id)
                    {
                        if (channelbefore == null)
                        {
                            try
                            {
                                System.Threading.Monitor.Exit(List);
                            }
                            catch (System.Exception e)
                            {
                                Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                            }
                            // Wraps round to the last chosen channel (the current one if it is the only one).
                            foreach (ChannelInfo last in List)
                                if ((string)last.Choosed[playlistid] == "1") channelbefore = last;
                            return channelbefore;
                        }
                        else
                        {
                            try
                            {
                                System.Threading.Monitor.Exit(List);
                            }
                            catch (System.Exception e)
                            {
                                Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                            }
                            // Example: with chosen ids 1, 3 and 4, current 3 returns 1. Current 1
                            // has nothing before it and takes the wrap-round branch above, which
                            // gives 4.
                            return channelbefore;
                        }
                    }
                    else if ((string)channel.Choosed[playlistid] == "1")
                    {
                        channelbefore = channel;
                    }
                }
            }
            // Reached when channelid is null or its channel is not in the list. Falls back to the
            // first chosen channel, or null when none is chosen.
            foreach (ChannelInfo channel in List)
            {
                if ((string)channel.Choosed[playlistid] == "1")
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return channel;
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
            return null;
        }
    }
}
