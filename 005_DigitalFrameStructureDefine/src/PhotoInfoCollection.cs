/*
 * Holds PhotoInfo objects in a typed list on CollectionBase, identified by Id. Out-of-range reads
 * return a new PhotoInfo, and out-of-range writes are dropped. SearchIndexbyPhotoID and CopyTo
 * wait at most 100 ms for the lock on List and give up when they do not get it.
 */
using System;
using System.Collections;


namespace DigitalFrame.StructureDefine
{
    public class PhotoInfoCollection : CollectionBase
    {
        public PhotoInfoCollection()
        {
        }

        public void Add(PhotoInfo newphoto)
        {
            List.Add(newphoto);
        }

        public void Remove(PhotoInfo oldphoto)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Removes only the first photo with the same Id as oldphoto.
                if ((List[i] as PhotoInfo).Id == oldphoto.Id)
                {
                    List.RemoveAt(i);
                    break;
                }
            }
        }

        public int IndexOf(PhotoInfo photo)
        {
            return List.IndexOf(photo);
        }

        public PhotoInfo this[int photoindex]
        {
            get
            {
                // Outside 0..Count-1 the getter returns a new PhotoInfo, and the setter ignores
                // the value.
                if (List.Count > photoindex && photoindex >= 0)
                {
                    return (PhotoInfo)List[photoindex];
                }
                else
                    return new PhotoInfo();
            }
            set
            {
                if (List.Count > photoindex && photoindex >= 0)
                {
                    List[photoindex] = value;
                }
            }
        }

        public void Insert(int index, PhotoInfo photo)
        {
            List.Insert(index, photo);
        }

        public bool Contains(PhotoInfo photo)
        {
            return List.Contains(photo);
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

        public int SearchIndexbyPhotoID(string photoid)
        {
            // If the lock is not free within 100 ms, -1 is returned. A caller cannot tell this
            // apart from "no such photo".
            if (!System.Threading.Monitor.TryEnter(List, 100))
            {
                return -1;
            }
            foreach (PhotoInfo photo in List)
            {
                if (photo.Id == photoid)
                {
                    // The position is read while the lock is still held, before it is released.
                    int index = List.IndexOf(photo);
                    try
                    {
                        System.Threading.Monitor.Exit(List);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("System.Threading.Monitor.Exit Exception", e.Message);
                    }
                    return index;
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

        public void CopyTo(PhotoInfoCollection photos)
        {
            // If the lock is not obtained within 100 ms, nothing is copied and the caller is not
            // told.
            if (!System.Threading.Monitor.TryEnter(List, 100))
            {
                return;
            }
            // Appends the same PhotoInfo objects to photos. An exception while adding is written
            // to the console and swallowed, so photos may end up with only part of the list. The
            // finally block still releases the lock.
            try
            {
                foreach (PhotoInfo photo in List)
                {
                    photos.Add(photo);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Copy PhotoInfoCollection Exception", e.Message);
            }
            finally
            {
                System.Threading.Monitor.Exit(List);
            }
        }
    }
}
