/*
 * Keeps AlbumInfo objects in a typed list built on CollectionBase, with a lookup by Id and a way
 * to copy the albums into another collection. Remove matches on the AlbumGUID and Id values, not
 * on the instance. The indexer never throws: a position outside the list reads as a new AlbumInfo,
 * and a write there is dropped. SearchIndexbyAlbumID and CopyTo hold a Monitor lock on List while
 * they walk it.
 */
using System;
using System.Collections;

namespace DigitalFrame.StructureDefine
{
    public class AlbumInfoCollection : CollectionBase
    {
        public AlbumInfoCollection()
        {
        }

        public void Add(AlbumInfo newalbum)
        {
            List.Add(newalbum);
        }

        public void Remove(AlbumInfo oldalbum)
        {
            // Removes only the first entry whose AlbumGUID and Id both equal oldalbum's. A
            // different instance with the same two values is removed too. If nothing matches, the
            // list is left as it was.
            for (int i = 0; i < List.Count; i++)
            {
                if ((List[i] as AlbumInfo).AlbumGUID == oldalbum.AlbumGUID
                    && (List[i] as AlbumInfo).Id == oldalbum.Id)
                {
                    List.RemoveAt(i);
                    break;
                }
            }
        }

        public int IndexOf(AlbumInfo album)
        {
            // IndexOf and Contains use the element's Equals, not the AlbumGUID and Id pair that
            // Remove compares.
            return List.IndexOf(album);
        }

        public AlbumInfo this[int albumindex]
        {
            get
            {
                // With three albums, index 3 or -1 returns a fresh AlbumInfo instead of throwing.
                // The setter below ignores writes to such positions.
                if (albumindex < List.Count && albumindex >= 0)
                {
                    return (AlbumInfo)List[albumindex];
                }
                else
                    return new AlbumInfo();
            }
            set
            {
                if (albumindex < List.Count && albumindex >= 0)
                {
                    List[albumindex] = value;
                }
            }
        }

        public void Insert(int index, AlbumInfo album)
        {
            List.Insert(index, album);
        }

        public bool Contains(AlbumInfo album)
        {
            return List.Contains(album);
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

        public int SearchIndexbyAlbumID(string albumid)
        {
            // Scans under the lock and gives the position of the first album whose Id equals
            // albumid, or -1 when none matches.
            System.Threading.Monitor.Enter(List);
            foreach (AlbumInfo album in List)
            {
                if (album.Id == albumid)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return List.IndexOf(album);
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

        public void CopyTo(AlbumInfoCollection albums)
        {
            // Appends every album to albums without clearing it first. The target receives the
            // same AlbumInfo objects, not copies.
            System.Threading.Monitor.Enter(List);
            foreach (AlbumInfo album in List)
            {
                albums.Add(album);
            }
            try
            {
                System.Threading.Monitor.Exit(List);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Copy AlbumInfoCollection Exception", e.Message);
            }
        }
    }
}
