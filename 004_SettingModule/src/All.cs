/*
 * Holds the whole settings graph: one General object and the channel list, kept both as a Channel
 * array that the property returns and as a ChannelCollection that add and delete change. Each
 * change rebuilds one from the other so they stay in step, and adding a channel or replacing one
 * by GUID re-sorts the channels by name.
 */
using System;



namespace SettingModule
{
    [Serializable()]
    public class All
    {
        private General _general = new General();
        private Channel[] _channels = new Channel[] { };
        ChannelCollection _cc = new ChannelCollection();
        /// <summary>
        /// All Construct. for All Objects
        /// </summary>
        public All()
        {
            this._general = new General();
            _cc = new ChannelCollection(_channels);
            if (_cc != null && _cc.Length > 0)
                _cc.SortByChannelName();     
        }
        /// <summary>
        /// Gets or sets general.
        /// </summary>
        public General general
        {
            get { return _general; }
            set { _general = value; }
        }

        /// <summary>
        /// Gets or sets channel collections.
        /// </summary>
        public Channel[] ChannelCollection
        {
            // Deserialization does not run constructors or field initializers, so the getter still
            // returns an empty array if the field is null.
            get {
                if (_channels == null)
                    return new Channel[] { };
                return _channels; 
            }
            // Null becomes an empty array, and the collection is rebuilt so later adds and deletes
            // act on the assigned channels.
            set { _channels = value == null ? new Channel[] { } : value; _cc = new ChannelCollection(_channels); }
        }

        /// <summary>
        /// Function to add channels
        /// </summary>
        /// <param name="ch">A Channel Object</param>
        public void addChannel(Channel ch)
        {
           _cc.Add(ch);
           if (_cc != null && _cc.Length > 0)
               _cc.SortByChannelName();

            // The array is refreshed from the sorted collection, so the indexes used by
            // Setting.getChannel follow name order.
            _channels = _cc.ToChannelArray();
        }
        /// <summary>
        /// Function to remove channel
        /// </summary>
        /// <param name="index">Position of the channel</param>
        public void deleteChannel(int index)
        {
            Channel ch = _cc[index];
            _cc.Remove(ch);

            _channels = _cc.ToChannelArray();
        }

        public void modifyChannel(Channel ch)
        {
            for (int i = 0; i < _channels.Length; i++)
            {
                // A channel matches only when both CHGUID and Downloaded are equal, so one GUID
                // with Downloaded 0 and with Downloaded 1 counts as two entries. Only the first
                // match is replaced; no match changes nothing.
                if (_channels[i].CHGUID == ch.CHGUID && _channels[i].Downloaded == ch.Downloaded)
                {
                    _channels[i] = ch; 
                    // A null comparer makes Array.Sort fall back to Channel's IComparable, which
                    // also orders by Name.
                    Array.Sort(_channels, Channel.m_ChannelNameComparer); 
                    _cc = new ChannelCollection(_channels);      
                    break;
                }
            }
        }

        public void modifyChannel(int index, Channel ch)
        {
            // Out-of-range indexes are ignored, and this overload does not re-sort.
            if (index >= 0 && index < _channels.Length)
            {
                _channels[index] = ch;
                _cc = new ChannelCollection(_channels);
            }
        }
        /*-------------------------------------------------------------------*/
    }
 
}
