/*
 * Holds Channel objects in a CollectionBase and exposes typed accessors, so callers can index, add
 * and remove channels without casting. Mutators use the base List view, which runs
 * CollectionBase's validation hooks. SortByChannelName instead reorders InnerList directly, using
 * a private comparer. Implicit conversions to and from Channel arrays back ToChannelArray and
 * FromPhotoArray, and each conversion produces a separate copy of the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SettingModule
{
    [Serializable()]
    public class ChannelCollection : System.Collections.CollectionBase
    {
        public ChannelCollection()
        {
        }

        /// <summary>
        /// A null array leaves the collection empty rather than throwing.
        /// </summary>
        public ChannelCollection(Channel[] channels)
        {
            if (channels == null)
                return;

            for (int i = 0; i < channels.Length; ++i)
            {
                this.List.Add(channels[i]);
            }
        }

        public int Length { get { return this.List.Count; } }

        public int IndexOf(Channel channel)
        {
            return this.List.IndexOf(channel);
        }

        public bool IsSynchronized
        {
            get { return this.List.IsSynchronized; }
        }

        public void CopyTo(Channel[] array, int index)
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

        public Channel this[int index]
        {
            get
            {
                return (Channel)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        public void Insert(int index, Channel channel)
        {
            this.List.Insert(index, channel);
        }

        /// <summary>
        /// Removing a channel that is not in the list throws ArgumentException, because the call
        /// goes through the List view.
        /// </summary>
        public void Remove(Channel channel)
        {
            this.List.Remove(channel);
        }

        public bool Contains(Channel channel)
        {
            return this.List.Contains(channel);
        }

        public int Add(Channel channel)
        {
            return this.List.Add(channel);
        }

        public void AddRange(Channel[] channels)
        {
            foreach (var channel in channels)
            {
                this.List.Add(channel);
            }
        }

        public void AddRange(ChannelCollection collection)
        {
            foreach (var channel in collection)
            {
                this.List.Add(channel);
            }
        }

        public bool IsFixedSize
        {
            get { return this.List.IsFixedSize; }
        }

        /// <summary>
        /// Allocates an array of exactly Count elements and copies from index 0, so the result is a
        /// snapshot that does not track later edits.
        /// </summary>
        public static implicit operator Channel[](ChannelCollection collection)
        {
            var array = new Channel[collection.Count];
            collection.CopyTo(array, 0);
            return array;
        }

        public Channel[] ToChannelArray()
        {
            return this;
        }

        /// <summary>
        /// Sorts in place through InnerList, so CollectionBase's set hooks do not fire.
        /// ArrayList.Sort is not stable, so channels with equal names may change their relative
        /// order.
        /// </summary>
        public void SortByChannelName()
        {
            System.Collections.IComparer sorter = new NameSortHelper();
            InnerList.Sort(sorter);
        }

        public static implicit operator ChannelCollection(Channel[] channels)
        {
            return new ChannelCollection(channels);
        }

        public static ChannelCollection FromPhotoArray(Channel[] channels)
        {
            return channels;
        }

        /// <summary>
        /// Casts both arguments to Channel, so any other element type in the list throws
        /// InvalidCastException during a sort.
        /// </summary>
        private class NameSortHelper : System.Collections.IComparer
        {
            public int Compare(Object x, Object y)
            {
                Channel xChannel = (Channel)x;
                Channel yChannel = (Channel)y;
                // Uses culture-sensitive string comparison; for example, names "b" then "a" end up
                // as "a", "b". If x has a null Name, this line throws NullReferenceException.
                return xChannel.Name.CompareTo(yChannel.Name);
            }
        }
    }
}
