using System;

using System.Collections.Generic;


namespace SettingModule
{
	[Serializable()]
	public class Album
	{
		private string _account = string.Empty;
		private string[] _ids = new string[]{};
		private List<string> _id_list = new List<string>();

		private string[] _title = new string[]{};
		private List<string> _title_list = new List<string>();

		private string[] _description = new string []{};
		private List<string> _description_list = new List<string>();

        private string[] _id_share = new string[] { };
		private List<string> _id_share_list = new List<string>();

		private string _current_id = string.Empty;
		private string _albumGUID = string.Empty;


		public Album()
		{
			this._id_list = new List<string>();
			this._ids = this._id_list.ToArray();

			this._title_list = new List<string>();
			this._title = this._title_list.ToArray();

			this._description_list= new List<string>();
			this._description = this._description_list.ToArray();
	
			this._id_share_list = new List<string>();
			this._id_share = this._id_share_list.ToArray();
		}


		/// <summary>
        /// The account of the Album.
        /// </summary>
        /// <value>A string specifying the user account</value>
		public string Account
		{
			set{_account = value;}
			get{return _account;}	
		}
        /// <summary>
        /// The identifier of the Album.
        /// </summary>
        /// <value>String array specifing the identifier of the album</value>
		public string [] Ids
		{
			set{_ids = value == null ? new string[]{} : value; _id_list = new List<string>(_ids);}
            get { return _ids; }
		}
        /// <summary>
        /// The title of the album in the channel.
        /// </summary>
        /// <value>String array specifying the title of the album</value>
		public string [] Title
		{
			set{_title = value == null ? new string[]{} : value; _title_list = new List<string>(_title);}
			get{return _title;}	
		}
        /// <summary>
        /// The description of the album.
        /// </summary>
        /// <value>String array specifying the description of the album</value>
		public string [] Description
		{
			set{_description = value == null ? new string[]{} : value; _description_list = new List<string>(_description);}
			get{return _description;}	
		}
        /// <summary>
        /// The share of the album.
        /// </summary>
        /// <value>String array specifying the ids of the album</value>
		public string [] Share
		{
            set{_id_share = value == null ? new string[]{} : value; _id_share_list = new List<string>(_id_share);}
			get{return _id_share;}	
		}
        /// <summary>
        /// The Current identifier of the album in the channel.
        /// </summary>
        /// <value>One string id specifing the identifier of the album</value>
		public string  CurrentId
		{
			set{_current_id = value;}
			get{return _current_id;}	
		}
        /// <summary>
        /// The Album GUID.
        /// </summary>
        /// <value>AlbumGUID of the Album</value>
		public string AlbumGUID
		{
			set{_albumGUID = value;}
			get{return _albumGUID;}	
		}

        /// <summary>
        /// Function to get the total Album in a particular channel
        /// </summary>
        /// <returns>An integer value that specifies the number of total album</returns>
		public int total()
		{
			return this._ids.Length;
		}
        /// <summary>
        /// A function to retrieve the album id in the index position of the album id array.
        /// </summary>
        /// <param name="index">position of the array of album id</param>
        /// <returns>A String specifying the album id</returns>
		public string getId(int index)
		{

			if(index >= this._ids.Length)
				return null;

			return this._ids[index];

		}
        /// <summary>
        /// A function to add album id to the album id array.
        /// </summary>
        /// <param name="id">A string specifying the album id</param>
		public void addId(string id)
		{
			this._id_list.Add(id);
			this._ids = this._id_list.ToArray();
		}
        /// <summary>
        /// A function to delete the album id in the index position of the album id array.
        /// </summary>
        /// <param name="index">position of the array of album id</param>
        /// <returns>no returns value</returns>
		public void deleteId(int index)
		{
			this._id_list.RemoveAt(index);
			this._ids = this._id_list.ToArray();
		}
        /// <summary>
        /// A function to retrieve an album title in the index position of the album title array.
        /// </summary>
        /// <param name="index">position of the array of album title</param>
        /// <returns>A string specifying an album title</returns>
		public string  getTitle(int index)
		{

			if(index >= this._title.Length)
				return null;

			return this._title[index];
		}
        /// <summary>
        /// A function to add album title to the album title array.
        /// </summary>
        /// <param name="title">A String specifying the album title</param>
		public void addTitle(string title)
		{
			this._title_list.Add(title);
			this._title = this._title_list.ToArray();
		}
        /// <summary>
        /// A function to delete the album title in the index position of the album title array.
        /// </summary>
        /// <param name="index">Position of the array of album title</param>
		public void deleteTitle(int index)
		{
			this._title_list.RemoveAt(index);
			this._title = this._title_list.ToArray();
		}
        /// <summary>
        /// A function to retrieve an album description in the index position of the album description array.
        /// </summary>
        /// <param name="index">position of the array of album description</param>
        /// <returns>A string specifying an album description</returns>

		public string  getDescription(int index)
		{

			if(index >= this._description.Length)
				return null;

			return this._description[index];
		}
        /// <summary>
        /// A function to add album description to the album description array.
        /// </summary>
        /// <param name="description">A string specifying the album description</param>
		public void addDescription(string description)
		{
			this._description_list.Add(description);
			this._description = this._description_list.ToArray();
		}
        /// <summary>
        /// A function to delete the album description in the index position of the album description array.
        /// </summary>
        /// <param name="index">Position of the array of album description</param>
		public void deleteDescription(int index)
		{
			this._description_list.RemoveAt(index);
			this._description = this._description_list.ToArray();
		}
        /// <summary>
        /// A function to retrieve an album share in the index position of the album share array.
        /// </summary>
        /// <param name="index">position of the array of album share</param>
        /// <returns>A string specifying an album share</returns>

		public string  getShare(int index)
		{

			if(index >= this._id_share.Length)
				return null;

			return this._id_share[index];
		}
        /// <summary>
        /// A function to add album share to the album share array.
        /// </summary>
        /// <param name="share">A string specifying the album share</param>
		public void addShare(string share)
		{
			this._id_share_list.Add(share);
			this._id_share = this._id_share_list.ToArray();
		}
        /// <summary>
        /// A function to delete the album share in the index position of the album share array.
        /// </summary>
        /// <param name="index">Position of the array of album share</param>
		public void deleteShare(int index)
		{
			this._id_share_list.RemoveAt(index);
			this._id_share = this._id_share_list.ToArray();
		}
	}
}
