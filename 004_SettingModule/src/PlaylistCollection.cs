/*
 * Keeps Playlist objects in a CollectionBase behind typed members, so callers index, add and
 * remove playlists without casting. All changes pass through the base List view, which lets
 * CollectionBase validate each item before storing it. Implicit conversions copy between Playlist
 * arrays and the collection in both directions, and ToPlaylistArray and FromPhotoArray are named
 * forms of those conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SettingModule
{
    [Serializable()]
    public class PlaylistCollection : System.Collections.CollectionBase
    {
        public PlaylistCollection()
        {

        }

        /// <summary>
        /// A null array produces an empty collection rather than an exception.
        /// </summary>
        public PlaylistCollection(Playlist[] playlists)
        {
            if (playlists == null)
                return;

            for (int i = 0; i < playlists.Length; ++i)
            {
                this.List.Add(playlists[i]);
            }
        }

        public int Length { get { return this.List.Count; } }

        public int IndexOf(Playlist playlist)
        {
            return this.List.IndexOf(playlist);
        }

        public bool IsSynchronized
        {
            get { return this.List.IsSynchronized; }
        }

        public void CopyTo(Playlist[] array, int index)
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

        public Playlist this[int index]
        {
            get
            {
                return (Playlist)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        public void Insert(int index, Playlist playlist)
        {
            this.List.Insert(index, playlist);
        }

        /// <summary>
        /// Removing a playlist that is not present throws ArgumentException, because List.Remove is
        /// used.
        /// </summary>
        public void Remove(Playlist playlist)
        {
            this.List.Remove(playlist);
        }

        public bool Contains(Playlist playlist)
        {
            return this.List.Contains(playlist);
        }

        /// <summary>
        /// Returns the index where the playlist was appended, which equals the previous Count.
        /// </summary>
        public int Add(Playlist playlist)
        {
            return this.List.Add(playlist);
        }

        /// <summary>
        /// A null array throws when the loop starts; items already present are kept.
        /// </summary>
        public void AddRange(Playlist[] playlists)
        {
            foreach (var playlist in playlists)
            {
                this.List.Add(playlist);
            }
        }

        public void AddRange(PlaylistCollection collection)
        {
            foreach (var playlist in collection)
            {
                this.List.Add(playlist);
            }
        }

        public bool IsFixedSize
        {
            get { return this.List.IsFixedSize; }
        }

        /// <summary>
        /// Builds a new array of Count elements, so the caller can modify it without affecting the
        /// collection.
        /// </summary>
        public static implicit operator Playlist[](PlaylistCollection collection)
        {
            var array = new Playlist[collection.Count];
            collection.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Runs the implicit conversion above, so every call returns a newly allocated array.
        /// </summary>
        public Playlist[] ToPlaylistArray()
        {
            return this;
        }

        public static implicit operator PlaylistCollection(Playlist[] playlists)
        {
            return new PlaylistCollection(playlists);
        }

        public static PlaylistCollection FromPhotoArray(Playlist[] playlists)
        {
            return playlists;
        }
    }
}
