namespace DigitalFrame.MessageDefine
{
    /// <summary>
    /// The server's (008) window messages. A handler takes the number of what reaches it: the
    /// frame's numbers that Provences (021) posts, the server's own posts (0x801a, 0x801d, 0x802d,
    /// 0x8030, 0x80af), the UI's raw codes, and the replies 007 gives to the server's GET requests.
    /// The rest take offsets 800 to 899.
    /// </summary>
    public enum SETTING_MSG
    {
        GET_CHANNEL_INFO_REQ = UIActionMsg.MSG_GET_PLAYLIST_RES,
        GET_CHANNEL_INFO_REQ_TEST = SettingMsg.MSG_GET_CHANNEL_INFO_RES,
        MSG_GET_GENERAL_SETTING_REQ = SettingMsg.MSG_GET_GENERAL_SETTING_RES,
        MSG_GET_GENERAL_INFO_REQ = UIActionMsg.MSG_GET_PLAYING_LOCATION_RES,
        // Provences sends a frame's XML request as 34952.
        MSG_XMLPARSER = 0x8888,
        MSG_CONNECT_DEVICE_REQ = SettingMsg.MSG_LINK_DEVICE,
        MSG_CONNECT_DEVICE_RES = SettingMsg.MSG_LINK_DEVICE_RES,
        MSG_DISCONNECT_DEVICE_RES = SettingMsg.MSG_GET_DEVICE_INFO_RES,
        MSG_GET_MONACO_STATUS = SettingMsg.MSG_DEVICE_MODIFY,
        MSG_GET_DEVICE_SETTING_INFO_REQ = SettingMsg.MSG_REGET_DEVICE_INFO,
        MSG_GET_DEVICE_ANGLE_INFO_REQ = SettingMsg.MSG_REGET_ANGLE_INFO,
        // The server posts its WM_SYNC_PLAY_END (32816) with the device id when a sync ends.
        MSG_SET_CHANNEL_REQ = SettingMsg.MSG_REGET_CHANNEL_INFO,
        MSG_SET_GENERAL_SETTING_REQ = SettingMsg.MSG_SET_GENERAL_SETTING,
        MSG_GET_SYNC_SIZE_REQ = UIActionMsg.MSG_SET_SYNC,
        MSG_GET_DEVICE_SPACE_REQ = SettingMsg.MSG_CHECK_CARD_GALLERY_SIZE,
        MSG_DELETE_SPACE_REQ = SettingMsg.MSG_DELETE_CARD_GALLERY,
        MSG_SET_MOVE_SPACE_REQ = SettingMsg.MSG_MOVE_CARD_GALLERY,
        MSG_GET_DEVICE_SPACE_RES = SettingMsg.MSG_CHECK_CARD_GALLERY_SIZE_RES,
        MSG_SET_DELETE_SPACE_RES = SettingMsg.MSG_DELETE_CARD_GALLERY_RES,
        MSG_SET_MOVE_SPACE_RES = SettingMsg.MSG_MOVE_CARD_GALLERY_RES,
        MSG_STOP_GET_DEVICE_SPACE_REQ = SettingMsg.MSG_STOP_CHECK_CARD_GALLERY_SIZE,
        MSG_SET_STOP_DELETE_SPACE_REQ = SettingMsg.MSG_STOP_DELETE_CARD_GALLERY,
        MSG_SET_UPDATE_REQ = SettingMsg.MSG_START_MOVING_DEVICE_GALLERY,
        MSG_EMPTY_DEVICE_TASK_REQ = SettingMsg.MSG_STOP_MOVING_DEVICE_GALLERY,
        MSG_EMPTY_DEVICE_TASK_RES = SettingMsg.MSG_STOP_MOVING_DEVICE_GALLERY_RES,
        MSG_GET_FIRMWARE_VERSION_RES = 0x8000 + 800,
        MSG_GET_UPDATE_RES = 0x8000 + 801,
        MSG_GET_UPDATE_ACK = 0x8000 + 802,
        MSG_SYNC_STATUS_REQ = 0x8000 + 803,
        MSG_GET_UPDATE_CMD = 0x8000 + 804,
    }

    public enum DEVICE_MSG
    {
        DEVICE_LIST_REQ = SettingMsg.MSG_GET_DEVICE_LIST,
        DEVICE_LIST_RES = SettingMsg.MSG_GET_DEVICE_LIST_RES,
        // Provences posts 32817 with the frame's id when a frame drops; the UI's disconnect
        // (32803, the id as its data) is DEVICE_DISCONNECT_ALL_RES.
        DEVICE_DISCONNECT_REQ = SettingMsg.MSG_DEVICE_DISCONNECT,
        DEVICE_UNPAIR_REQ = SettingMsg.MSG_UNPAIR_DEVICE,
        DEVICE_REMOVE = SettingMsg.MSG_DEVICE_REMOVAL,
        DEVICE_INFO_SET = SettingMsg.MSG_SET_DEVICE_INFO,
        DEVICE_OSD_ICON = UIActionMsg.MSG_SET_DEVICE_SHOW_OSD_ICON,
        // Its handler hides the OSD ("0" for every frame).
        SET_PICTURE_INTERVAL = UIActionMsg.MSG_HIDE_DEVICE_OSD,
        DEVICE_ADD_INTERFACE_INSTALLED = 0x8000 + 820,
        // A frame turned: the control center sends the picture again at the frames' angles.
        DEVICE_ANGLE_RES = UIActionMsg.MSG_SEND_IMAGE_TO_HW,
        // {frame id: DEVICE_NOT_MATCHING}, as the UI's 32820 case reads it.
        DEVICE_CONFLICT = SettingMsg.MSG_LINK_DEVICE_RES,
        DEVICE_CONNECT_REQ = 0x8000 + 823,
        DEVICE_DISCONNECT_ALL_RES = SettingMsg.MSG_DISCONNECT_DEVICE,
        // A frame unpaired: 007's MSG_CONNECT_SERVER drops it from the paired frames (id, type in
        // param1, param2) and tells the UI (32812, "DeviceIsDeleted").
        DEVICE_DISCONNECT_DFMC_REQ = SettingMsg.MSG_DEVICE_REMOVAL,
        DEVICE_IP_PASSWORD_INCORRECT = 0x8000 + 826,
        // A frame's DeviceInfo, for the UI's 32803 case ("DeviceIsUpdate").
        DEVICE_STATUS_CHANGED = SettingMsg.MSG_DISCONNECT_DEVICE,
        MSG_ALARM = 0x8000 + 828,
        WM_DEVICE_UPDATE_DATA = 0x8000 + 829,
    }

    public enum ALBUM_MSG
    {
        MSG_GET_ALBUM_INFO_REQ = UIActionMsg.MSG_GET_ACCOUNT_ALBUM_RES,
    }

    public enum EXTEND_MSG
    {
        RESEND_CARD_TASK = 0x8000 + 840,
    }

    public enum THREAD_COMMAND
    {
        REMOVE_SYNC_THREAD = UIActionMsg.MSG_CANCEL_SYNC,
        REQUEST_SUSPEND = UIActionMsg.MSG_PAUSE_SYNC,
        REQUEST_RESUME = UIActionMsg.MSG_RESUME_SYNC,
        // Posted where a frame's own new library location sends 0x802d: the frame is asked again.
        PREPARE = SettingMsg.MSG_REGET_DEVICE_INFO,
        SYNC_START = 0x8000 + 846,
        SYNC_END = 0x8000 + 847,
        REMOVE_SYNC_THREADS = 0x8000 + 848,
    }

    /// <summary>
    /// The sync thread compares these with SyncThreadStatus (0 play, 1 pause, 2 cancel).
    /// </summary>
    public enum THREAD_STATUS
    {
        CONTINUE = 0,
        SUSPEND = 1,
        REMOVED = 2,
    }

    public enum SENDER
    {
        UI = ModuleList.DigitalFrame_WPFUI,
    }

    public enum RECEIVER
    {
        DFTM = DFWinMsg.DFTaskMgr,
        UI = ModuleList.DigitalFrame_WPFUI,
    }

    /// <summary>
    /// The link result that Provences posts with 32820 as text; "0" is success and -1 a failed
    /// link. Provences has no code for a refused password.
    /// </summary>
    public enum MSG_STATUS
    {
        UNEXPECTED_ERROR = -1,
        AUTHENTICATION_FAIL = 0x8000 + 850,
    }

    public enum DEVICE_STATUS
    {
        DEVICE_NOT_MATCHING = 0x8000 + 852,
    }

    public enum SYNC_RESULT
    {
        MIGRATION_FAIL = 0x8000 + 853,
    }

    public enum Messages
    {
        // A sync the frame ended: the UI's MSG_HARDWARE_SYNC_CANCEL case (cancelled by the device).
        SEND_MSG_PLAY_END_EX = SettingMsg.MSG_HARDWARE_SYNC_CANCEL,
        // {frame id: the channel syncing}, as the UI's Sync_Progress reads it.
        MSG_REFRESH_STATUS_SCREEN = SettingMsg.MSG_HARDWARE_ALBUM_LIST,
        // A table of device id and disk error, as the UI's 32949 case reads it.
        MSG_PLAY_CHANNEL_ERROR = UIActionMsg.MSG_SYNC_FAILED,
        MSG_FINISH_SYNC_DEVICE = UIActionMsg.MSG_FINISH_SYNC,
        // The frame's date setting goes as a frame's general settings do: 0x8006 from 0x812e to
        // 0x812d, under the key 007 reads.
        getShowDateSetting = SettingMsg.MSG_SET_GENERAL_SETTING,
    }

    public enum MessageType
    {
        TO_SERVER = ModuleList.DigitalFrame_Server,
        province = ModuleList.DigitalFrame_ControlCenter,
    }

    public enum MessageModule
    {
        MTM = DFWinMsg.DFTaskMgr,
        TO_USER = ModuleList.DigitalFrame_WPFUI,
    }

    /// <summary>
    /// Passed to the terminal's SyncAction, whose frame actions are 0 resume, 1 pause, 2 stop.
    /// </summary>
    public enum SyncStatus
    {
        SYNCSTATUS_DONE = 2,
    }

    public class Key
    {
        public const string ShowDateInformation = "ShowDateInformation";
    }

    public enum Result
    {
        success = ModuleList.DigitalFrame_Server,
    }
}
