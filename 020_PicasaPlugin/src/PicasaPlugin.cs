/*
 * A window for editing the settings of a Picasa photo channel. setChannel loads an existing
 * ChannelInfo into the form's controls and keeps it. bnDone_Click reads the controls back, checks
 * the fields that the chosen album mode needs, and hands the channel to the host through
 * SetChannelData before closing. m_host and m_plugin must be assigned before Done is clicked,
 * because the handler passes both to the host.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.PluginInterface;

using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;

namespace PicasaPlugin
{
    /// <summary>
    /// Interaction logic for PicasaPlugin.xaml
    /// </summary>
    public partial class PicasaPlugin : Window
    {
        private DFPluginHost myHost;
        private DFPlugin myPlugin;
        /// <summary>
        /// Holds the channel given to setChannel, or null when the window is creating a new
        /// channel; bnDone_Click branches on this value.
        /// </summary>
        private ChannelInfo myCh;

        public PicasaPlugin()
        {
            InitializeComponent();
        }

        #region public properties & functions
        public DigitalFrame.PluginInterface.DFPluginHost m_host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        public DigitalFrame.PluginInterface.DFPlugin m_plugin
        {
            get { return myPlugin; }
            set { myPlugin = value; }
        }

        /// <summary>
        /// ch must not be null, since its Name is read at once. An album mode or play style outside
        /// the listed cases leaves the matching radio buttons as they were.
        /// </summary>
        public void setChannel( ChannelInfo ch )
        {
            myCh = ch;
            channelName.Text = myCh.Name;
            switch( myCh.AlbumMode )
            {
                // Only this mode restores a password; the general-account mode writes its account
                // into a separate text box.
                case ALBUMMODE.MYALBUM:
                    rbMyAlbum.IsChecked = true;
                    userAccount.Text = myCh.Account;
                    userPassword.Password = myCh.Password;
                    break;

                case ALBUMMODE.GENERALACCOUNT:
                    rbGeneralAccount.IsChecked = true;
                    generalAccount.Text = myCh.Account;
                    break;

                case ALBUMMODE.ALBUMCLASS:
                    rbSearchKeyword.IsChecked = true;
                    // The keyword is restored only when the album class is also SEARCH.
                    if ( myCh.AlbumClass == ALBUMCLASS.SEARCH )
                    {
                        txtKeyword.Text = myCh.Keyword;
                    }
                    break;
            }

            switch( myCh.PlayStyle )
            {
                case PLAYSTYLE.RANDOM:
                    rbRandom.IsChecked = true;
                    break;

                case PLAYSTYLE.SEQUENCE:
                    rbSequence.IsChecked = true;
                    break;
            }
        }
        #endregion

        #region UI handlers
        /// <summary>
        /// Writes the form into a channel and hands it to the host. A channel given to setChannel
        /// is edited through a copy, copied back only after every check passes, and passed back
        /// as the same instance.
        /// </summary>
        private void bnDone_Click( object sender, RoutedEventArgs e )
        {
            // With an existing channel, the working copy starts from its values, so fields the
            // form does not set in the chosen mode, such as Password in general-account mode, keep
            // their old values.
            ChannelInfo ch = null;
            if ( myCh != null )
            {
                ch = new ChannelInfo();
                CopyChannelFields( myCh, ch );
            }
            else
            {
                ch = new ChannelInfo();
            }

            // An existing channel's CustomizedData is carried over, and a new channel gets an
            // empty table.
            Hashtable customizedData = null;
            if ( myCh != null )
            {
                customizedData = myCh.CustomizedData;
            }
            else
            {
                customizedData = new Hashtable();
            }

            ch.Name = channelName.Text;
            ch.Resource = PhotoResource.Picasa;
            ch.Source = "Picasa";

            // The mode checks are separate ifs; if no mode button is checked, AlbumMode keeps its
            // copied or default value. A failed check returns without calling the host or closing,
            // so the window stays open; only the keyword check shows a message.
            if ( rbMyAlbum.IsChecked == true )
            {
                ch.AlbumMode = ALBUMMODE.MYALBUM;
                ch.Account = userAccount.Text;
                ch.Password = userPassword.Password;
                ch.ChannelURL = "http://picasaweb.google.com/" + ch.Account;

                if ( ch.Account == String.Empty || ch.Password == String.Empty )
                {
                    return;
                }
            }

            if ( rbGeneralAccount.IsChecked == true )
            {
                ch.AlbumMode = ALBUMMODE.GENERALACCOUNT;
                ch.Account = generalAccount.Text;
                ch.ChannelURL = "http://picasaweb.google.com/" + ch.Account;

                if ( ch.Account == String.Empty )
                {
                    return;
                }
            }

            if ( rbSearchKeyword.IsChecked == true )
            {
                ch.AlbumMode = ALBUMMODE.ALBUMCLASS;
                ch.AlbumClass = ALBUMCLASS.SEARCH;

                if ( txtKeyword.Text.Length == 0 )
                {
                    MessageBox.Show( "please fill KEYWORD" );
                    return;
                }

                ch.Keyword = txtKeyword.Text;
                // The keyword is appended to the query string as typed, with no encoding.
                ch.ChannelURL = "http://picasaweb.google.com/lh/searchbrowse?psc=G&filter=1&q=" + txtKeyword.Text;
            }

            if ( rbRandom.IsChecked == true )
            {
                ch.PlayStyle = PLAYSTYLE.RANDOM;
            }

            if ( rbSequence.IsChecked == true )
            {
                ch.PlayStyle = PLAYSTYLE.SEQUENCE;
            }
            ch.CustomizedData = customizedData;
            // Copying back keeps the instance the host already holds, and a return at any earlier
            // check leaves it unchanged.
            if ( myCh != null )
            {
                CopyChannelFields( ch, myCh );
                ch = myCh;
            }
            m_host.SetChannelData( m_plugin, ch );
            this.Close();
        }

        /// <summary>
        /// Closes without calling the host, so a channel given to setChannel keeps its values.
        /// </summary>
        private void bnCancel_Click( object sender, RoutedEventArgs e )
        {
            this.Close();
        }

        /// <summary>
        /// Assigns all eleven listed properties from source to target; the order has no effect
        /// because each property is set independently.
        /// </summary>
        private static void CopyChannelFields( ChannelInfo source, ChannelInfo target )
        {
            target.Name = source.Name;
            target.Resource = source.Resource;
            target.Source = source.Source;
            target.AlbumMode = source.AlbumMode;
            target.AlbumClass = source.AlbumClass;
            target.Account = source.Account;
            target.Password = source.Password;
            target.Keyword = source.Keyword;
            target.ChannelURL = source.ChannelURL;
            target.PlayStyle = source.PlayStyle;
            target.CustomizedData = source.CustomizedData;
        }
        #endregion

    }
}
