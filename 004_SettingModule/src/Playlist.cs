using System;

using System.Collections.Generic;



namespace SettingModule
{
    [Serializable()]
    public class Playlist
    {
        private string _id = string.Empty;
        private string _name = string.Empty;
        private int _inuse;
        private string _current_channel_guid = string.Empty;
        private string[] _channel_guids = new string[] { };
        private int _CurrentChIsDownload;
        private List<string> _channel_guid_list = new List<string>();



        public Playlist()
        {
            _channel_guid_list = new List<string>();
            _channel_guids = _channel_guid_list.ToArray();
        }

       
        /// <summary>
        /// The identifier of the playlist.
        /// </summary>
        /// <value>A string specifying the playlist id</value>
        public string Id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// The name of the playlist.
        /// </summary>
        /// <value>A string specifying the playlist name </value>
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }
        /// <summary>
        /// Indicates whether playlist is in use.
        /// </summary>
        /// <value>An int specifies whether playlist is in use (0= not in use, 1= is in use)</value>
        public int Inuse
        {
            set { _inuse = value; }
            get { return _inuse; }
        }

       
        /// <summary>
        /// The identifier of the Channel.
        /// </summary>
        /// <value>Array of string specifying the channel id</value>
        public string[] Channel_Ids
        {
            set { _channel_guids = value == null ? new string[] { } : value; _channel_guid_list = new List<string>(_channel_guids); }
            get { 
                if (_channel_guids == null) {
                    return new string[] { };
                }
                return _channel_guids; 
            }
        }
        /// <summary>
        /// The identifier of the Channel Current_Channel_Id.
        /// </summary>
        /// <value>A string specifying the Current_Channel_Id</value>
        public string Current_Channel_Id
        {
            set { _current_channel_guid = value; }
            get { return _current_channel_guid; }
        }
        /// <summary>
        /// 检查当前频道是否下载
        /// </summary>
        public int CurrrentChannelIsDownload
        {
            get { return _CurrentChIsDownload; }
            set { _CurrentChIsDownload = value; }
        }

        /// <summary>
        /// Function to get the total of channel that associated with the playlist.
        /// </summary>
        /// <returns> An integer that specifies the total of channel associated.</returns>

        public int total()
        {
            return _channel_guids.Length;
        }
        
        /// <summary>
        /// Function to return the channel id at the index.
        /// </summary>
        /// <param name="index"> The zero based index of the the channel id in the channel_guid array.</param>
        /// <returns>A string specifying the channel id at the array index.</returns>
        public string getChannelId(int index)
        {

            if (index >= _channel_guids.Length)
                return string.Empty;

            return _channel_guids[index];

        }

        /// <summary>
        /// Function to add channel id to the channel id array.
        /// </summary>
        /// <param name="guid">A string value specifying the channel id.</param>
        public void addChannelId(string guid)
        {
            _channel_guid_list.Add(guid);
            _channel_guids = _channel_guid_list.ToArray();
        }
        /// <summary>
        /// Function to remove channel id from the channel id array.
        /// </summary>
        /// <param name="guid">A string value specifying the channel id.</param>
        public void deleteChannelId(string guid)
        {
            _channel_guid_list.Remove(guid);
            _channel_guids = _channel_guid_list.ToArray();
        }
        
    }
}
