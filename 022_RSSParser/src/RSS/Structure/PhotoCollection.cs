/*
 * Wraps the non-generic CollectionBase list so callers add, find, replace and read Photo items by
 * index without casting.
 */
using System.Collections;
using RSS.Structure;

namespace RSS.Structure
{
	//Type safe collection of Photo objects
	public class PhotoCollection:CollectionBase
	{
		public void Add(Photo photo)
		{
			this.List.Add(photo);
		}

		public void Remove(Photo photo)
		{
			this.List.Remove(photo);
		}

		public int IndexOf(Photo photo)
		{
			return(this.List.IndexOf(photo));
		}

		public Photo this[int photoindex]
		{
			get
			{
				// An empty collection returns null for any index, but a non-empty one lets the
				// list throw for an out-of-range index, such as index 3 when holding two photos.
				if (this.List.Count>0)
				{
					return (Photo)(this.List[photoindex]);
				}
				else
				{
					return null;
				}
			}
			set
			{
				this.List[photoindex]= value;
			}
		}

		public void Insert(int index, Photo photo)
		{
			this.List.Insert(index, photo);
		}

		public bool Contains(Photo photo)
		{
			return (this.List.Contains(photo));
		}

		public bool IsSynchronized
		{
			get
			{
				return List.IsSynchronized;
			}
		}

		public int Length
		{
			get
			{
				// Gives the same value as the inherited Count.
				return this.List.Count;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this.List.SyncRoot;
			}
		}
	}
}
