/*
 * Holds PlaylistInfo objects in a typed list on CollectionBase, identified by Id. It can find the
 * playlist marked Inuse, find a playlist's position by Id, and sort by Name. Two private helpers
 * walk a playlist's Channel_Ids to find the id after or before its Current_Channel_Id, wrapping
 * round at either end. Out-of-range reads return a new PlaylistInfo, and the searches and CopyTo
 * hold a Monitor lock on List while they scan.
 */
using System;
using System.Collections;

namespace DigitalFrame.StructureDefine
{
    public class PlaylistInfoCollection : CollectionBase
    {
        public PlaylistInfoCollection()
        {
        }

        public void Add(PlaylistInfo newplaylist)
        {
            List.Add(newplaylist);
        }

        public void Remove(PlaylistInfo oldplaylist)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Removes only the first playlist with the same Id as oldplaylist.
                if ((List[i] as PlaylistInfo).Id == oldplaylist.Id)
                {
                    List.RemoveAt(i);
                    break;
                }
            }
        }

        public int IndexOf(PlaylistInfo playlist)
        {
            return List.IndexOf(playlist);
        }

        public PlaylistInfo this[int playlistindex]
        {
            get
            {
                // Outside 0..Count-1 the getter returns a new PlaylistInfo, and the setter does
                // nothing.
                if (List.Count > playlistindex && playlistindex >= 0)
                {
                    return (PlaylistInfo)List[playlistindex];
                }
                else
                    return new PlaylistInfo();
            }
            set
            {
                if (List.Count > playlistindex && playlistindex >= 0)
                {
                    List[playlistindex] = value;
                }
            }
        }

        public void Insert(int index, PlaylistInfo playlist)
        {
            List.Insert(index, playlist);
        }

        public bool Contains(PlaylistInfo playlist)
        {
            return List.Contains(playlist);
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

        public void CopyTo(PlaylistInfoCollection playlists)
        {
            System.Threading.Monitor.Enter(List);
            foreach (PlaylistInfo playlist in List)
            {
                // Appends the same PlaylistInfo objects to playlists, without clearing it first.
                playlists.Add(playlist);
            }
            try
            {
                System.Threading.Monitor.Exit(List);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Copy PlaylistInfoCollection Exception", e.Message);
            }
        }

        /// <summary>
        /// Returns the first playlist whose Inuse is true, or null when none is in use.
        /// </summary>
        public PlaylistInfo SearchPlayListInuse()
        {
            System.Threading.Monitor.Enter(List);
            foreach (PlaylistInfo playlist in List)
            {
                if (playlist.Inuse)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return playlist;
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

        public int SearchPlayListIndexInuse()
        {
            // Counts positions as it goes. Example: for [A, B in use, C], A moves the count to 1
            // and B returns 1. It returns -1 when no playlist is in use.
            int indexi = 0;
            System.Threading.Monitor.Enter(List);
            foreach (PlaylistInfo playlist in List)
            {
                if (playlist.Inuse)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return indexi;
                }
                else
                    indexi++;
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
        /// Returns the channel id that follows the playlist's Current_Channel_Id in its
        /// Channel_Ids, wrapping round to the first id. Example: with ids [a, b, c], current a
        /// gives b and current c gives a.
        /// </summary>
        private string SearchNextChannelId(PlaylistInfo currentplaylist)
        {
            bool bfind = false;
            System.Threading.Monitor.Enter(List);
            foreach (PlaylistInfo playlist in List)
            {
                // Picks the entry that == currentplaylist. If no entry matches, the method ends
                // with string.Empty.
                if (currentplaylist == playlist)
                {
                    foreach (string channelid in playlist.Channel_Ids)
                    {
                        if (channelid == playlist.Current_Channel_Id)
                        {
                            bfind = true;
                        }
                        else if (bfind)
                        {
                            try
                            {
                                System.Threading.Monitor.Exit(List);
                            }
                            catch (System.Exception e)
                            {
                                Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                            }
                            return channelid;
                        }
                    }
                    // Reached when the current id is last or not among Channel_Ids. The loop
                    // returns the first id on its first step. With no ids the body never runs, the
                    // outer scan continues, and the method returns string.Empty.
                    foreach (string channelid in playlist.Channel_Ids)
                    {
                        try
                        {
                            System.Threading.Monitor.Exit(List);
                        }
                        catch (System.Exception e)
                        {
                            Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                        }
                        return channelid;
                    }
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
            return string.Empty;
        }

        /// <summary>
        /// Returns the channel id just before the playlist's Current_Channel_Id in its Channel_Ids,
        /// wrapping round to the last id. Example: with ids [a, b, c], current c gives b and
        /// current a gives c.
        /// </summary>
        private string SearchPreviousChannelId(PlaylistInfo currentplaylist)
        {
            System.Threading.Monitor.Enter(List);
            foreach (PlaylistInfo playlist in List)
            {
                if (currentplaylist == playlist)
                {
                    string channelidbefore = string.Empty;
                    foreach (string channelid in playlist.Channel_Ids)
                    {
                        if (channelid == playlist.Current_Channel_Id)
                        {
                            if (channelidbefore == string.Empty)
                            {
                                try
                                {
                                    System.Threading.Monitor.Exit(List);
                                }
                                catch (System.Exception e)
                                {
                                    Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                                }
                                // The current id is first, so the result wraps round to the last
                                // id in Channel_Ids.
                                return playlist.Channel_Ids[playlist.Channel_Ids.Count - 1];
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
                                return channelidbefore;
                            }
                        }
                        else
                        {
                            channelidbefore = channelid;
                        }
                    }
                    // Reached when Current_Channel_Id is not among Channel_Ids. Returns the first
                    // id, or goes on to return string.Empty when there are none.
                    foreach (string channelid in playlist.Channel_Ids)
                    {
                        try
                        {
                            System.Threading.Monitor.Exit(List);
                        }
                        catch (System.Exception e)
                        {
                            Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                        }
                        return channelid;
                    }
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
            return string.Empty;
        }

        public int SearchPlaylistIndexbyID(string guid)
        {
            System.Threading.Monitor.Enter(List);
            // Returns the loop position of the first playlist whose Id equals guid, or -1 when
            // none does.
            for (int i = 0; i < List.Count; i++)
            {
                if (guid == (List[i] as PlaylistInfo).Id)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return i;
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
        /// Reorders the underlying list in place by Name. Positions taken earlier, such as those
        /// from SearchPlaylistIndexbyID, may then point at other playlists.
        /// </summary>
        public void SortByPlaylistName()
        {
            InnerList.Sort(new NameSortHelper());
        }

        class NameSortHelper : IComparer
        {
            public int Compare(object x, object y)
            {
                PlaylistInfo leftobj = (PlaylistInfo)x;
                PlaylistInfo rightobj = (PlaylistInfo)y;

                return leftobj.Name.CompareTo(rightobj.Name);
            }
        }
    }
}
