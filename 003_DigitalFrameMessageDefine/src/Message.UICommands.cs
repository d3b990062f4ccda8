namespace DigitalFrame.MessageDefine
{
    /// <summary>
    /// The codes the UI (011) sends to the terminal manager. A code that asks for what a 007 or
    /// 008 case handles takes that case's number (the same action is sent elsewhere in the UI as
    /// the raw number); the rest take offsets 900 to 999.
    /// </summary>
    public class DFMSG_TYPE
    {
        public const int UPDATE_SEARCH_DEVICE = SettingMsg.MSG_GET_DEVICE_LIST;
        public const int UPDATE_PLUGIN_LIST = SettingMsg.MSG_GET_PLUGINS;
        public const int GET_ACTIVED_PLUGIN_LIST = SettingMsg.MSG_GET_PLUGINS;
        // The groups come with the general settings, whose case rebuilds the groups' tree.
        public const int UPDATE_PLAYLIST = SettingMsg.MSG_GET_GENERAL_SETTING;
        public const int UPDATE_ALL_CHANNEL = SettingMsg.MSG_GET_CHANNEL_INFO;
        public const int ADD_PLAYLIST = SettingMsg.MSG_ADD_PLAYLIST;
        public const int SCHEDULER_START = UIActionMsg.MSG_PLAY;
        public const int SCHEDULER_STOP = UIActionMsg.MSG_PAUSE;
        public const int SCHEDULER_CLOSE = UIActionMsg.MSG_EXIT;
    }

    public class MAIN_COMMAND
    {
        public const int SAVE_GENERALSET = SettingMsg.MSG_SET_GENERAL_SETTING;
        public const int SORT_DOWNLOAD_FOLDER = 0x8000 + 925;
        // Sent, as the close button sends its pause, before the UI shows the pause.
        public const int STOP_ALL = UIActionMsg.MSG_PAUSE;
    }

    public class DeviceStatusInfo
    {
        public const int MSG_HARDWARE_DEVICE_OUTDATE_OF_FW_KALEIDO = 0x8000 + 930;
    }

    public class DeviceError
    {
        // What the server's DEVICE_CONFLICT (32820) carries for a link it refused.
        public const int SYNC_CANCEL = (int)DEVICE_STATUS.DEVICE_NOT_MATCHING;
    }

    public enum FlowControl
    {
        CONTINUE,
    }

    public enum DeviceStatus
    {
        Connected,
        Streaming,
        Synchronizing,
        Offline,
    }
}

namespace DFMessageDefine
{
    using DigitalFrame.MessageDefine;

    public class OPCode
    {
        public const int Get_Channel_Data = SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO;
        public const int Photo_Library_Set_Current_Channel = UIActionMsg.MSG_SPECIFY_CHANNEL;
        public const int PlayListSettingChanged = SettingMsg.MSG_UPDATE_PLAYLIST;
        public const int Photo_Library_Channel_Pause_Download = UIActionMsg.MSG_SUSPEND_DOWNLOAD_CHANNEL;
        public const int Photo_Library_Channel_Resume_Download = UIActionMsg.MSG_RESUME_DOWNLOAD_CHANNEL;
        public const int Photo_Library_Channel_Stop_Download = UIActionMsg.MSG_CANCEL_DOWNLOAD_CHANNEL;
        public const int Update_Photo_Library_Channel = UIActionMsg.MSG_UPDATE_CHANNEL;
        public const int Delete_Photo_Library_Channel = SettingMsg.MSG_DELETE_CHANNEL;
        public const int Get_Photo_Library_Channel_Cover = SettingMsg.MSG_CONTROL_COVER_GET;
    }

    public class DF_MSG_ID
    {
        public const int LIVECHANNEL_UPDATE_PLAYLIST = SettingMsg.MSG_UPDATE_PLAYLIST;
        public const int TVMENU_GET_CHINFO_BY_GUID = SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO;
        public const int TVMENU_INIT = 0x8000 + 935;
        public const int TVMENU_RUN_UPDATE_TASK = UIActionMsg.MSG_DOWNLOAD_CHANNEL;
    }
}
