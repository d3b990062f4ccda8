/*
 * A WPF user control that lists the photo file paths of one album and offers actions on them.
 * Setting AlbumPath fills the bound collection in the order given by the album's photos.xml. A
 * right-click builds a context menu whose items either carry the photo path as their DataContext
 * or use the page's Channel and CurrentAlbumInfo. Their handlers send messages through DFTM, call
 * into the evtaTixMain window kept in Tag, or open the shell Properties dialog through
 * ShellExecuteEx. Channel, CurrentAlbumInfo, AllMsgData and Tag have to be set by the host before
 * the play and update actions run, because those handlers use them without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;

namespace EvtaTix
{
    /// <summary>
    /// pLibraryAlbumPage.xaml 的交互逻辑
    /// </summary>
    public partial class pLibraryAlbumPage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The info object is a class, so the marshaller passes a pointer to its sequential layout,
        /// as the native call expects.
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern int ShellExecuteEx(SHELLEXECUTEINFO shinfo);
        private const int SW_SHOW = 5;
        private const int SEE_MASK_INVOKEIDLIST = 12;

        /// <summary>
        /// Holds the photo paths that are bound to photoListBox, so adding or removing a path here
        /// updates the list on screen.
        /// </summary>
        CustomObservableCollection<String> _data = new CustomObservableCollection<string>();

        public pLibraryAlbumPage()
        {
            InitializeComponent();
            // This is set after InitializeComponent because photoListBox only exists once the XAML
            // has been loaded.
            this.photoListBox.ItemsSource = this._data;
        }

        private void pLibraryAlbumPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces the item containers to be generated so ContainerFromIndex(0) can find the
            // first item; on an empty list it returns null and nothing gets focus.
            this.photoListBox.UpdateLayout();

            ListBoxItem _item = this.photoListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (_item != null)
            {
                _item.Focus();
            }
        }

        private string _albumPath;
        /// <summary>
        /// 取得PhotoLibrary下的相冊路徑
        /// 并且將photos.xml中的照片導入
        /// </summary>
        public string AlbumPath
        {
            get
            {
                return this._albumPath;
            }
            set
            {
                this._albumPath = value;
                // Paths are appended to whatever _data already holds; nothing is cleared before
                // the new album's photos are added.
                List<string> _photos = listviewContent.SortByPhotosXML(value);

                foreach (string _s in _photos)
                {
                    this._data.Add(_s);
                }
            }
        }

        private ChannelInfo _channel;
        /// <summary>
        /// Read by both update handlers for its CHGUID and download lists, so it must be non-null
        /// before those menu items are used.
        /// </summary>
        public ChannelInfo Channel
        {
            get
            {
                return this._channel;
            }
            set
            {
                this._channel = value;
            }
        }

        private AlbumInfo _album;
        /// <summary>
        /// Supplies the account, id and password that the album update puts into the channel's
        /// download lists.
        /// </summary>
        public AlbumInfo CurrentAlbumInfo
        {
            get
            {
                return this._album;
            }
            set
            {
                this._album = value;
            }
        }

        private allMsgCenter _allMsg;
        /// <summary>
        /// Shared state: the list of known channels, the set of channel GUIDs queued for update,
        /// and the current playing position.
        /// </summary>
        public allMsgCenter AllMsgData
        {
            get { return _allMsg; }
            set { _allMsg = value; }
        }

        #region 右鍵菜單實現
        /// <summary>
        /// A new menu is built on each right-button release and attached to the clicked item, which
        /// WPF then opens. Play, Open and Properties copy the item's DataContext (the photo path)
        /// because their handlers read it from the sender. The update items work from Channel and
        /// CurrentAlbumInfo instead. "Update all" is bound to a routed command rather than a Click
        /// handler.
        /// </summary>
        private void ListBoxItem_PreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ListBoxItem _item = sender as ListBoxItem;
            ContextMenu _contextMenu = new ContextMenu();

            #region 添加右鍵菜單
            MenuItem _play = new MenuItem();
            _play.Header = EvtaTix.Properties.Resources.Menuitem_ContextMenu_Play;
            _play.Header = EvtaTix.Properties.Resources.Menuitem_ContextMenu_Play;
            _play.DataContext = _item.DataContext;
            _play.Click += new RoutedEventHandler(this.menuitem_Play_Click);
            _contextMenu.Items.Add(_play);

            MenuItem _open = new MenuItem();
            _open.Header = EvtaTix.Properties.Resources.Menuitem_NotifyIcon_Open;
            _open.DataContext = _item.DataContext;
            _open.Click += new RoutedEventHandler(this.menuitem_Open_Click);
            _contextMenu.Items.Add(_open);

            Separator _menuSeparator1 = new Separator();
            _contextMenu.Items.Add(_menuSeparator1);

            MenuItem _updateAlbum = new MenuItem();
            _updateAlbum.Header = EvtaTix.Properties.Resources.Menuitem_ContextMenu_Update_Current_Album;
            _updateAlbum.Click += new RoutedEventHandler(this.menuitem_UpdateAlbum_Click);
            _contextMenu.Items.Add(_updateAlbum);

            MenuItem _updateChannel = new MenuItem();
            _updateChannel.Header = EvtaTix.Properties.Resources.Menuitem_ContextMenu_Update_Current_Channel;
            _updateChannel.Click += new RoutedEventHandler(this.menuitem_UpdateChannel_Click);
            _contextMenu.Items.Add(_updateChannel);

            MenuItem _update = new MenuItem();
            _update.Header = EvtaTix.Properties.Resources.Menuitem_ContextMenu_Update_All_Channels;
            _update.InputGestureText = null;
            _update.Command = CustomShortCutCommands.UpdateAllCommand;
            _contextMenu.Items.Add(_update);

            _menuSeparator1 = new Separator();
            _contextMenu.Items.Add(_menuSeparator1);

            MenuItem _deletePhoto = new MenuItem();
            _deletePhoto.Header = EvtaTix.Properties.Resources.Menuitem_ContextMenu_Delete;
            _deletePhoto.Click += new RoutedEventHandler(this.menuitem_DeletePhoto_Click);
            _contextMenu.Items.Add(_deletePhoto);

            _menuSeparator1 = new Separator();
            _contextMenu.Items.Add(_menuSeparator1);

            MenuItem _properties = new MenuItem();
            _properties.Header = EvtaTix.Properties.Resources.Menuitem_ContextMenu_Properties;
            _properties.DataContext = _item.DataContext;
            _properties.Click += new RoutedEventHandler(this.menuitem_Properties_Click);
            _contextMenu.Items.Add(_properties);
            #endregion

            _item.ContextMenu = _contextMenu;
        }

        /// <summary>
        /// This runs on double-click as well as from the menu. Either way the sender's DataContext
        /// is the photo path, and Tag must hold the evtaTixMain.
        /// </summary>
        private void menuitem_Play_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement _fe = sender as FrameworkElement;
            if (_fe == null)
            {
                System.Console.WriteLine("element null......");
                return;
            }

            // DataContext is the photo path string; if it were null, ToString would throw here.
            string _filename = _fe.DataContext.ToString();
            System.Console.WriteLine("\n======" + _filename);

            // The photo is chosen through DFTM before play is started, so playback begins at this
            // photo.
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(UIActionMsg.MSG_CHANGE_SPECIFY_PHOTO, _filename);
            ((evtaTixMain)Tag).OnButtonPlayClick();

            // The position is recorded before the player window opens.
            AllMsgData.CurrentPlayingPosition = PlayingPosition.PhotoLibrary;
            ((evtaTixMain)Tag).PlayerWindowOpen();
        }

        private void menuitem_Open_Click(object sender, RoutedEventArgs e)
        {
            // Reads the photo path from the menu item's DataContext and hands it to the main
            // window to navigate.
            string _path = (sender as FrameworkElement).DataContext as string;
            ((evtaTixMain)Tag).GoToFolder(_path);
        }

        private void menuitem_UpdateChannel_Click(object sender, RoutedEventArgs e)
        {
            // Gathers the GUIDs of all channels in ChannelChCollection so it can check that this
            // page's channel is still known.
            List<string> _guids = new List<string>();
            DigitalFrame.StructureDefine.SimplifyChannelInfoCollection _simplifyChannels = AllMsgData.ChannelChCollection;
            for (int i = 0; i < _simplifyChannels.Count; i++)
            {
                _guids.Add(_simplifyChannels[i].CHGUID);
            }

            // If the channel is unknown, a warning is shown and no update is requested.
            if (!_guids.Contains(this.Channel.CHGUID))
            {
                string _caption = EvtaTix.Properties.Resources.String_Update_MessageBox_Caption;
                string _strMessage = EvtaTix.Properties.Resources.String_Update_MessageBox_Message;
                System.Windows.MessageBox.Show(_strMessage, _caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // The GUID is added only once, so repeated clicks do not queue duplicates.
            if (!AllMsgData.UpdateChannelGUID.Contains(this.Channel.CHGUID))
            {
                AllMsgData.UpdateChannelGUID.Add(this.Channel.CHGUID);
            }

            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(UIActionMsg.MSG_UPDATE_CHANNEL, this.Channel);
        }

        /// <summary>
        /// Works like the channel update, but first narrows the channel's download lists to this
        /// single album. The three lists are cleared and refilled in step, one entry each at index
        /// 0. The message then carries only that album.
        /// </summary>
        private void menuitem_UpdateAlbum_Click(object sender, RoutedEventArgs e)
        {
            List<string> _guids = new List<string>();
            DigitalFrame.StructureDefine.SimplifyChannelInfoCollection _simplifyChannels = AllMsgData.ChannelChCollection;
            for (int i = 0; i < _simplifyChannels.Count; i++)
            {
                _guids.Add(_simplifyChannels[i].CHGUID);
            }

            if (!_guids.Contains(this.Channel.CHGUID))
            {
                string _caption = EvtaTix.Properties.Resources.String_Update_MessageBox_Caption;
                string _strMessage = EvtaTix.Properties.Resources.String_Update_MessageBox_Message;
                System.Windows.MessageBox.Show(_strMessage, _caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // This is the same object as Channel, so the list changes below also show up in
            // Channel.
            ChannelInfo _currentChannel = this.Channel;

            if (!AllMsgData.UpdateChannelGUID.Contains(_currentChannel.CHGUID))
            {
                AllMsgData.UpdateChannelGUID.Add(_currentChannel.CHGUID);
            }

            _currentChannel.Download_AlbumAccount.Clear();
            _currentChannel.Download_AlbumId.Clear();
            _currentChannel.Download_AlbumPwd.Clear();

            _currentChannel.Download_AlbumAccount.Add(this.CurrentAlbumInfo.Account);
            _currentChannel.Download_AlbumId.Add(this.CurrentAlbumInfo.Id);
            _currentChannel.Download_AlbumPwd.Add(this.CurrentAlbumInfo.Password);

            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(UIActionMsg.MSG_UPDATE_CHANNEL, _currentChannel);
            evtaTixMain _mainWindow = (evtaTixMain)Tag;
            // After the message is sent, the main window's tree and header are switched to their
            // downloading display.
            _mainWindow.tvPhotoLibrary_DisplayDownloading();
            _mainWindow.tvPhotoLibrary_Hearder_DisplayDownloading();
        }

        private void menuitem_DeletePhoto_Click(object sender, RoutedEventArgs e)
        {
            DeletePhotos();
        }

        private void DeletePhotos()
        {
            string _caption = EvtaTix.Properties.Resources.MessageBox_Delete_Photo_Caption;
            string _strMessage = EvtaTix.Properties.Resources.MessageBox_Delete_Photo_Message;
            // No is the default button, and answering No leaves the list and files untouched.
            if (System.Windows.MessageBox.Show(_strMessage, _caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.No)
            {
                return;
            }

            List<string> _deletephotos = new List<string>();
         
            // The count is captured first and index 0 is read each pass, because removing a path
            // from _data also drops it from SelectedItems. For example, with 3 selected, each pass
            // takes the current front item until all 3 are removed. With nothing selected, an
            // empty list is sent.
            int _count = this.photoListBox.SelectedItems.Count;
            for (int i = 0; i < _count; i++)
            {
                string _s = this.photoListBox.SelectedItems[0] as string;
                _deletephotos.Add(_s);
                this._data.Remove(_s);
            }
            // The paths are removed from the view before the message asks for the files to be
            // deleted.
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg(SettingMsg.MSG_DELETE_GALLERY_PHOTO, _deletephotos);
        }

        /// <summary>
        /// The field order mirrors the native SHELLEXECUTEINFO structure. cbSize must hold its
        /// marshalled size so the shell can read the right layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SHELLEXECUTEINFO
        {
            public int cbSize;
            public int fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpVerb;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpFile;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpParameters;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public int dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        private void menuitem_Properties_Click(object sender, RoutedEventArgs e)
        {
            // The photo path comes from the menu item's DataContext, which was copied from the
            // list item.
            string      _filepath   = (sender as FrameworkElement).DataContext.ToString();
            SHELLEXECUTEINFO _shi   = new SHELLEXECUTEINFO();

            _shi.cbSize = Marshal.SizeOf(typeof(SHELLEXECUTEINFO));
            _shi.lpFile  = _filepath;
            _shi.nShow   = SW_SHOW;
            // The invoke-ID-list mask together with the "properties" verb opens the shell's
            // Properties dialog for the file instead of launching it.
            _shi.fMask   = SEE_MASK_INVOKEIDLIST;
            _shi.lpVerb = "properties";
            ShellExecuteEx(_shi);
        }
        #endregion

        #region 快捷键实现
        /// <summary>
        /// Handled in the preview phase so Delete is caught before the list box processes the key.
        /// It acts on the current selection through the same confirmation as the menu item.
        /// </summary>
        private void photoListBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                DeletePhotos();
            }
        }
        #endregion

        /// <summary>
        /// A depth-first search of the visual tree that returns the first element whose runtime
        /// type equals type exactly, so subclasses do not match. It returns null when element is
        /// null or no match exists.
        /// </summary>
        public static System.Windows.Media.Visual GetDescendantByType(System.Windows.Media.Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type)
            {
                return element;
            }

            System.Windows.Media.Visual _foundElement = null;

            // The template is applied first so that templated children exist before they are
            // counted.
            if (element is System.Windows.FrameworkElement)
            {
                (element as System.Windows.FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element); i++)
            {
                System.Windows.Media.Visual _visual = System.Windows.Media.VisualTreeHelper.GetChild(element, i) as System.Windows.Media.Visual;
                _foundElement = GetDescendantByType(_visual, type);
                // The search stops at the first child subtree that yields a match, so earlier
                // children win.
                if (_foundElement != null)
                {
                    break;
                }
            }

            return _foundElement;

        }


    }
}
