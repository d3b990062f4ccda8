/*
 * Holds FriendInfo objects in a typed list on CollectionBase, identified by Nickname. Remove drops
 * the first entry with the same Nickname, and SearchIndexbyNickname finds that position under a
 * Monitor lock on List. The indexer returns null only for an empty list. Otherwise a bad index
 * goes straight to List and throws.
 */
using System;
using System.Collections;

namespace DigitalFrame.StructureDefine
{
    public class FriendInfoCollection : CollectionBase
    {
        public FriendInfoCollection()
        {
        }

        public void Add(FriendInfo newfriend)
        {
            List.Add(newfriend);
        }

        public void Remove(FriendInfo oldfriend)
        {
            // Compares Nickname only and removes just the first match. If no friend has that
            // Nickname, nothing is removed.
            for (int i = 0; i < List.Count; i++)
            {
                if ((List[i] as FriendInfo).Nickname == oldfriend.Nickname)
                {
                    List.RemoveAt(i);
                    break;
                }
            }
        }

        public int IndexOf(FriendInfo friend)
        {
            return List.IndexOf(friend);
        }

        public FriendInfo this[int friendindex]
        {
            get
            {
                // Only the empty case is guarded. With two friends, index 2 or -1 throws
                // ArgumentOutOfRangeException from List.
                if (List.Count != 0)
                {
                    return (FriendInfo)List[friendindex];
                }
                else
                    return null;
            }
            set
            {
                // The setter has no range check, so an index outside the list throws as well.
                List[friendindex] = value;
            }
        }

        public void Insert(int index, FriendInfo friend)
        {
            List.Insert(index, friend);
        }

        public bool Contains(FriendInfo friend)
        {
            return List.Contains(friend);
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

        public int SearchIndexbyNickname(string friendname)
        {
            // Holds the lock while scanning, then returns the position of the first friend whose
            // Nickname equals friendname, or -1.
            System.Threading.Monitor.Enter(List);
            foreach (FriendInfo friend in List)
            {
                if (friend.Nickname == friendname)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return List.IndexOf(friend);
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
    }
}
