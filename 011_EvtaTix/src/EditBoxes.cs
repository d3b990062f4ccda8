using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    /// <summary>
    /// A name in a tree or list row that turns into a text box while it is renamed: Enter or
    /// leaving the box keeps the new name, Escape the old one.
    /// </summary>
    public abstract class EditBox : TextBox
    {
        private string _oldText;

        protected EditBox()
        {
            IsReadOnly = true;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
            // Until it is renamed, clicks go through to the row (selection, menus, dragging).
            IsHitTestVisible = false;
            Focusable = false;
        }

        public bool IsEditing { get; private set; }

        protected void BeginEdit(string text)
        {
            _oldText = text;
            Text = text;
            IsEditing = true;
            IsReadOnly = false;
            IsHitTestVisible = true;
            Focusable = true;
            Background = Brushes.White;
            Focus();
            SelectAll();
        }

        /// <summary>The new name, trimmed and not empty; false keeps the old one.</summary>
        protected abstract bool Commit(string newText);

        private void EndEdit(bool keep)
        {
            if (!IsEditing)
                return;
            IsEditing = false;
            IsReadOnly = true;
            IsHitTestVisible = false;
            Focusable = false;
            Background = Brushes.Transparent;
            string newText = Text.Trim();
            if (!keep || newText.Length == 0 || newText == _oldText || !Commit(newText))
                Text = _oldText;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IsEditing && (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Escape))
            {
                EndEdit(e.Key == System.Windows.Input.Key.Enter);
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            EndEdit(true);
            base.OnLostKeyboardFocus(e);
        }
    }

    /// <summary>The name of a group of live channels; no two groups share a name.</summary>
    public class Treeview_EditBox : EditBox
    {
        private PlaylistInfo _playlist;
        private PlaylistInfoCollection _playlists;

        public void StartEditing(PlaylistInfo playlist, PlaylistInfoCollection playlists)
        {
            _playlist = playlist;
            _playlists = playlists;
            BeginEdit(playlist.Name);
        }

        protected override bool Commit(string newText)
        {
            evtaTixMain._IsEditingGroupName = false;
            if (allMsgCenter.IsExistPlaylistName(_playlists, newText))
                return false;
            _playlist.Name = newText;
            DFTM.Instance.SendMsg(SettingMsg.MSG_CONTROL_PLAYLIST_CHANGED, _playlist);
            return true;
        }
    }

    /// <summary>The name of a channel in the list of live channels; Value is the shown name.</summary>
    public class Listview_EditBox : EditBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(Listview_EditBox),
                new PropertyMetadata(null, (d, e) => ((Listview_EditBox)d).Text = e.NewValue == null ? string.Empty : e.NewValue.ToString()));

        /// <summary>The channel renamed; the page sets it before StartEditing.</summary>
        public ChannelInfo channelInfo;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public void StartEditing(bool isEditing, string name)
        {
            if (isEditing)
                BeginEdit(name);
        }

        protected override bool Commit(string newText)
        {
            if (channelInfo == null)
                return false;
            channelInfo.Name = newText;
            Value = newText;
            DFTM.Instance.SendMsg(MessageList.UpdateChannelBlockEventKey, channelInfo);
            return true;
        }
    }

    /// <summary>The name of the paired frame, renamed as the rename window does it.</summary>
    public class Treeview_Device_EditBox : EditBox
    {
        private DeviceInfo _device;
        private GeneralSetting _setting;

        public void StartEditing(bool isEditing, DeviceInfo device, GeneralSetting setting)
        {
            if (!isEditing)
                return;
            _device = device;
            _setting = setting;
            BeginEdit(device.DeviceName);
        }

        protected override bool Commit(string newText)
        {
            evtaTixMain._isEditingDevice = false;
            foreach (System.Collections.Hashtable provence in _setting.ProvenceID)
            {
                if (provence["GUID"].ToString() == _device.DeviceID)
                {
                    provence["Name"] = newText;
                    _device.DeviceName = newText;
                    DFTM.Instance.SendMsg((int)MSG.UPDATEDEVICENAME, _device);
                    DFTM.Instance.SendMsg((int)MSG.UPDATE_SETTING, _setting);
                    DFTM.Instance.SendMsg((int)MSG.REVIEW_DEVICE, null);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>The name of a My Gallery channel; the tree menu sets the channel it belongs to.</summary>
    public class Treeview_Gallery_EditBox : TextBox
    {
        public static ChannelInfo _channelInfo;
    }
}
