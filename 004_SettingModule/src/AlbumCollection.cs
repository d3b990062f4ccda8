/*
 * Stores Album objects in a CollectionBase and exposes typed accessors, so callers can read and
 * write albums without casting from object. Every mutator goes through the base List view, which
 * runs CollectionBase's validation and change hooks before the item reaches the inner list. Two
 * implicit conversions let an Album array and the collection stand in for each other. ToAlbumArray
 * and FromPhotoArray are named wrappers that simply invoke those conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SettingModule
{
    [Serializable()]
    public class AlbumCollection : System.Collections.CollectionBase
    {
        public AlbumCollection()
        {

        }

        /// <summary>
        /// A null array yields an empty collection instead of throwing, and the array-to-collection
        /// conversion relies on this.
        /// </summary>
        public AlbumCollection(Album[] albums)
        {
            if (albums == null)
                return;

            for (int i = 0; i < albums.Length; ++i)
            {
                this.List.Add(albums[i]);
            }
        }

        /// <summary>
        /// Returns the same value as the inherited Count.
        /// </summary>
        public int Length { get { return this.List.Count; } }

        public int IndexOf(Album album)
        {
            return this.List.IndexOf(album);
        }

        public bool IsSynchronized
        {
            get { return this.List.IsSynchronized; }
        }

        public void CopyTo(Album[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return this.List.SyncRoot; }
        }

        public bool IsReadOnly
        {
            get { return this.List.IsReadOnly; }
        }

        public Album this[int index]
        {
            get
            {
                return (Album)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        public void Insert(int index, Album album)
        {
            this.List.Insert(index, album);
        }

        /// <summary>
        /// Through the List view, removing an album that is not present throws ArgumentException
        /// instead of being ignored.
        /// </summary>
        public void Remove(Album album)
        {
            this.List.Remove(album);
        }

        public bool Contains(Album album)
        {
            return this.List.Contains(album);
        }

        public int Add(Album album)
        {
            return this.List.Add(album);
        }

        /// <summary>
        /// Appends in array order after any existing items. A null array throws when foreach
        /// dereferences it.
        /// </summary>
        public void AddRange(Album[] albums)
        {
            foreach (var album in albums)
            {
                this.List.Add(album);
            }
        }

        public void AddRange(AlbumCollection collection)
        {
            foreach (var album in collection)
            {
                this.List.Add(album);
            }
        }

        public bool IsFixedSize
        {
            get { return this.List.IsFixedSize; }
        }

        /// <summary>
        /// Copies into a new array sized to Count, so later changes to the collection do not show
        /// in it; for example, three albums give a fresh Album[3].
        /// </summary>
        public static implicit operator Album[](AlbumCollection collection)
        {
            var array = new Album[collection.Count];
            collection.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Runs the implicit conversion above, so each call allocates a new copy.
        /// </summary>
        public Album[] ToAlbumArray()
        {
            return this;
        }

        public static implicit operator AlbumCollection(Album[] albums)
        {
            return new AlbumCollection(albums);
        }

        /// <summary>
        /// Runs the implicit conversion, so a null array gives an empty collection.
        /// </summary>
        public static AlbumCollection FromPhotoArray(Album[] albums)
        {
            return albums;
        }
    }
}
