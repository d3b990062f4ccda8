namespace DigitalFrame.MessageDefine
{
    /// <summary>
    /// The names the UI (011) switches on. Each takes the number of the message that 007 or 008
    /// sends for it; the names that nothing in the code sends take offsets 700 to 799.
    /// </summary>
    public partial class SettingMsg
    {
        public const int MSG_CONTROL_PLAY_CLICKED = UIActionMsg.MSG_CONTINUE_NEXT_PHOTO;
        public const int MSG_CONTROL_PAUSE_CLICKED = UIActionMsg.MSG_STOP_NEXT_PHOTO;
        public const int MSG_CONTROL_ALBUM_LIST = UIActionMsg.MSG_SEND_GET_ALBUM_LIST;
        public const int MSG_CONTROL_SETTING_CHANGED = UIActionMsg.MSG_SEND_GET_GENERAL_SETTING;
        public const int MSG_CONTROL_CHANNEL_INUSE = UIActionMsg.MSG_SEND_GET_CHANNEL_INFO;
        public const int MSG_CONTROL_CHANNEL_LIST = UIActionMsg.MSG_SEND_GET_CHANNEL_LIST;
        public const int MSG_CONTROL_PLUGIN_LIST = UIActionMsg.MSG_SEND_GET_PULGIN_INFO;
        public const int MSG_CONTROL_DOWNLOAD_PROGRESS = CmdDefine.DFTM_CmdDefine.UC_DOWNLOAD_START;
        public const int MSG_CONTROL_IMPORT_SELECTED = UIActionMsg.MSG_SEND_IMPORT_CHANNEL_INFO;
        public const int MSG_CONTROL_FINISHED_DL_ALL = UIActionMsg.MSG_FINISH_DOWNLOAD;
        public const int MSG_CONTROL_PLAYLIST_CHANGED = MSG_UPDATE_PLAYLIST;
        public const int MSG_CONTROL_COVER_GET = UIActionMsg.MSG_GET_THUMBNAIL;
        public const int MSG_HARDWARE_COVER_LIST = UIActionMsg.MSG_GET_THUMBNAIL_RES;
        public const int MSG_HARDWARE_ALBUM_SINGLE = UIActionMsg.MSG_GET_ALBUM_THUMBNAIL_RES;
        public const int MSG_HARDWARE_CONNECT_CMD = MSG_LINK_DEVICE;
        public const int MSG_HARDWARE_DEVICE_LIST = MSG_GET_DEVICE_LIST_RES;
        public const int MSG_HARDWARE_SYNC_START = UIActionMsg.MSG_SYNC_START;
        public const int MSG_HARDWARE_SWITCH_MODE = UIActionMsg.MSG_SEND_MODE_ID_API;
        public const int MSG_HARDWARE_CARD_GALLERY_LIST = MSG_CHECK_CARD_GALLERY_SIZE_RES;
        public const int MSG_DEVICE_CARD_GALLERY_DELET_FINISHED = MSG_DELETE_CARD_GALLERY_RES;
        public const int MSG_DEVICE_CARD_GALLERY_MOVE_FINISHED = MSG_MOVE_CARD_GALLERY_RES;

        // 007 sends 32947 while it waits for pictures and 32948 when its channel check ends.
        public const int MSG_CONTROL_LOADING_START = UIActionMsg.MSG_SET_READING;
        public const int MSG_CONTROL_LOADING_END = UIActionMsg.MSG_CANCEL_READING;
        public const int MSG_CONTROL_CHANNEL_ADDED = _ControlCenterMessage.ReferenceChannelInfoDispacher;
        public const int MSG_HARDWARE_ALBUM_LIST = WM_APP + 703;
        public const int MSG_HARDWARE_DEVICE_ERROR = WM_APP + 704;
    }

    /// <summary>
    /// The names 007 (DFControlCenter.SendMsg) switches on and replies with. A name that handles
    /// what the UI, the server or a 003 name already sends takes that number; the server's GET
    /// requests (0x8001, 0x8005, 0x809a, 0x80a5, 0x80a8, 0x80a0, 0x8074, 0x807a) and the UI's raw
    /// codes give most of them. The rest take offsets 400 to 499.
    /// </summary>
    public partial class UIActionMsg
    {
        public const int MGS_INITDATA = MSG_INITIALIZE;
        public const int MSG_GET_CHANNEL_LIST = SettingMsg.MSG_GET_CHANNEL_INFO;
        public const int MSG_SEND_GET_CHANNEL_LIST = SettingMsg.MSG_GET_CHANNEL_INFO_RES;
        // The UI asks for one channel with 32772 and a SimplifyChannelInfo.
        public const int MSG_GET_CHANNEL_INFO = SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO;
        public const int MSG_SEND_GET_CHANNEL_INFO = SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO_RES;
        public const int MSG_SET_CHANNEL_INFO = SettingMsg.MSG_SET_CHANNEL_INFO;
        public const int MSG_MODIFY_CHANNEL = SettingMsg.MSG_MODIFY_CHANNEL_INFO;
        public const int MSG_MOVE_CHANNELINFO = SettingMsg.MSG_MOVE_CHANNEL;
        public const int MSG_DELETE_CHANNEL = SettingMsg.MSG_DELETE_CHANNEL;
        public const int MSG_GET_GENERAL_SETTING = SettingMsg.MSG_GET_GENERAL_SETTING;
        public const int MSG_SEND_GET_GENERAL_SETTING = SettingMsg.MSG_GET_GENERAL_SETTING_RES;
        public const int MSG_CHANGE_GENERAL_SETTING = SettingMsg.MSG_SET_GENERAL_SETTING;
        public const int MSG_ADD_PLAYLIST = SettingMsg.MSG_ADD_PLAYLIST;
        public const int MSG_DELETE_PLAYLIST = SettingMsg.MSG_DELETE_PLAYLIST;
        public const int MSG_MODIFY_PLAYLIST = SettingMsg.MSG_UPDATE_PLAYLIST;
        public const int MSG_GET_PULGIN_INFO = SettingMsg.MSG_GET_PLUGINS;
        public const int MSG_SEND_GET_PULGIN_INFO = SettingMsg.MSG_GET_PLUGINS_RES;
        public const int MSG_SEND_DEVICE_LIST = SettingMsg.MSG_GET_DEVICE_LIST_RES;
        public const int MSG_RENAME_DEVICE = SettingMsg.MSG_SET_DEVICE_INFO;
        public const int MSG_DELETE_XMLALBUMINFO = SettingMsg.MSG_DELETE_GALLERY_ALBUM;
        public const int MSG_DELETE_XMLPHOTOINFO = SettingMsg.MSG_DELETE_GALLERY_PHOTO;
        // The UI's 32883 carries a SimplifyChannelInfo or null, which this case takes.
        public const int MSG_REFRESHSetChannels = MSG_SPECIFY_CHANNEL;
        public const int MSG_SELECT_CHANNEL = MSG_SPECIFY_CHANNEL_BY_GUID;
        public const int MGS_CHANGE_ALBUM_API = MSG_CHANGE_SPECIFY_ALBUM;
        public const int MGS_CHANGE_PHOTO_API_THUMBS = MSG_CHANGE_SPECIFY_PHOTO;
        public const int MSG_CHANGE_NOW_CHANNEL = MSG_SEND_CHANNEL_IN_USE;
        public const int MSG_GET_ALBUM_LIST = MSG_GET_ACCOUNT_ALBUM;
        public const int MSG_SEND_GET_ALBUM_LIST = MSG_GET_ACCOUNT_ALBUM_RES;
        public const int MSG_CHANGE_PLAYLIST = MSG_SET_PLAYLIST_IN_USE;
        public const int MSG_SELECT_PLAYLIST = MSG_SET_PLAYLIST_IN_USE_BY_GUID;
        public const int MSG_GET_PLAYLIST_SEQUENCE = MSG_GET_PLAYLIST;
        public const int MSG_SEND_GET_PLAYLIST_SEQUENCE = MSG_GET_PLAYLIST_RES;
        public const int MSG_GET_NOW_PLAY_INFO = MSG_GET_PLAYING_LOCATION;
        public const int MSG_SEND_NOW_PLAY_INFO = MSG_GET_PLAYING_LOCATION_RES;
        // The UI sends its mode index (1 to 4) as 32889.
        public const int MGS_CHANGE_MODE_API = MSG_SHOW_PHOTO_INFO;
        public const int MGS_GET_MODE_ID_API = MSG_GET_MODE_INFO;
        public const int MSG_SEND_MODE_ID_API = MSG_GET_MODE_INFO_RES;
        public const int MSG_EXPORT_CHANNEL_XML = MSG_EXPORT;
        public const int MSG_IMPORT_CHANNEL_XML = MSG_IMPORT_FILEPATH;
        public const int MSG_SEND_CHANNEL_XML_RESULT = ErrorMsg.MSG_IMPORT_EXPORT_ERROR;
        public const int MSG_ADD_DOWNLOAD = MSG_UPDATE_CHANNEL;
        public const int MSG_PAUSE_DOWNLOAD = MSG_SUSPEND_DOWNLOAD_CHANNEL;
        public const int MSG_RESUME_DOWNLOAD = MSG_RESUME_DOWNLOAD_CHANNEL;
        public const int MSG_CANCEL_DOWNLOAD = MSG_CANCEL_DOWNLOAD_CHANNEL;
        public const int MSG_STOP_NEXT_PHOTO = MSG_PAUSE;
        public const int MSG_CONTINUE_NEXT_PHOTO = MSG_PLAY;
        public const int MGS_HDD_MOVE_NEXT = MSG_NEXT;
        public const int MGS_HDD_MOVE_PREVIOUS = MSG_PREVIOUS;
        public const int MSG_MOVE_NEXT_CHANNEL = MSG_NEXT_CHANNEL;
        public const int MSG_MOVE_PREVIOUS_CHANNEL = MSG_PREVIOUS_CHANNEL;
        public const int MSG_MANUAL_ROTATE_RIGHT = MSG_RROTATE;
        public const int MSG_MANUAL_ROTATE_LEFT = MSG_LROTATE;
        public const int MSG_SYNC_FINISH = MSG_FINISH_SYNC;
        public const int MSG_UPDATE_OSD_ICON = MSG_SET_DEVICE_SHOW_OSD_ICON;

        public const int MGS_CHANGE_ALBUM_DATA_API_FOR_INDICATOR = WM_APP + 400;
        public const int MGS_CHANGE_LAYOUT = WM_APP + 401;
        public const int MGS_CHANGE_PHOTO_DATA_API_FOR_INDICATOR = WM_APP + 402;
        public const int MGS_HDD_MOVE_NEXT_PHOTO_FROM_WIFI = WM_APP + 403;
        // The player's Goto: opens the address of the photo shown.
        public const int MGS_MOVE_NEXT = MSG_GOTO;
        public const int MGS_MOVE_NEXT_PHOTO = WM_APP + 405;
        public const int MGS_MOVE_NEXT_WEB = WM_APP + 406;
        public const int MGS_MOVE_PREVIOUS_WEB = WM_APP + 407;
        public const int MGS_SEND_RESOLUTION_SCREEN = WM_APP + 408;
        public const int MSD_ADD_STRING_SHOW = WM_APP + 409;
        public const int MSD_DEL_STRING_SHOW = WM_APP + 410;
        public const int MSG_AVATAR_UPDATE = WM_APP + 411;
        public const int MSG_BACKUP_CARD = WM_APP + 412;
        // The UI's SCHEDULER_CLOSE at its exit: the workers stop and the layout is saved.
        public const int MSG_CANCLE_UI_THREAD = MSG_EXIT;
        public const int MSG_CARD_NOT_EXIST = WM_APP + 414;
        public const int MSG_CHANGE_CHECKED_ALBUM = WM_APP + 415;
        public const int MSG_CHANNEL_CANNOT_WRITE = WM_APP + 416;
        public const int MSG_CNNECT_SERVER_NO = WM_APP + 417;
        // The server's DEVICE_DISCONNECT_DFMC_REQ (a frame unpaired); the UI's 32812 case takes the reply.
        public const int MSG_CONNECT_SERVER = SettingMsg.MSG_DEVICE_REMOVAL;
        public const int MSG_CONTINUE_PLAY = WM_APP + 419;
        public const int MSG_COPY_CARD_DATA = WM_APP + 420;
        public const int MSG_DOWNLOAD_ALL = WM_APP + 421;
        public const int MSG_EJECT_CARD = WM_APP + 422;
        public const int MSG_FORMAT_CARD = WM_APP + 423;
        public const int MSG_GET_CARD_SPACE = WM_APP + 424;
        public const int MSG_GET_CHANNELS_LONG_INFO = WM_APP + 425;
        public const int MSG_GET_CHANNEL_SOURCE_INFO = WM_APP + 426;
        // A gallery channel's cover (its GUID, the folder under DownloadPath) and an album's (its folder).
        public const int MSG_GET_PHOTOS_FROM_SERVER = MSG_GET_THUMBNAIL;
        public const int MSG_GET_REVERSE_PHOTOS_FROM_SERVER = MSG_GET_ALBUM_THUMBNAIL;
        public const int MSG_GET_WIFI_NUMBER = WM_APP + 429;
        public const int MSG_IAMBUSY_FOR_LAYOUT_CHANGE = WM_APP + 430;
        public const int MSG_INIT_CHANGE_SHOW_MODE_VALUE = WM_APP + 431;
        public const int MSG_INIT_MAINWINDOW = MSG_SET_WINDOW_SIZE;
        public const int MSG_INIT_SETTING = WM_APP + 433;
        public const int MSG_IS_CPATURE = WM_APP + 434;
        public const int MSG_MODIFY_CHANNEL_BY_DOWNLOAD = _ControlCenterMessage.ChangePlaylist;
        public const int MSG_MODIFY_XMLALBUMINFO = WM_APP + 436;
        public const int MSG_MOVE_NEXT_PHOTO_BY_RMS = WM_APP + 437;
        public const int MSG_OK_FOR_LAYOUT_CHANGE = WM_APP + 438;
        public const int MSG_PLUGIN_NEWCHANNELINFO = WM_APP + 439;
        public const int MSG_PLUGIN_READYCHANNELSETTING = WM_APP + 440;
        public const int MSG_PLUGIN_SETTING = WM_APP + 441;
        // Loads the channel shown again from its start: the player's Refresh.
        public const int MSG_POWER_DOWN = MSG_REFRESH_CHANNEL;
        public const int MSG_PREPARE_LAYOUT_CHANGE = WM_APP + 443;
        public const int MSG_RESTORE_CARD = WM_APP + 444;
        public const int MSG_RESUME_PAUSE_ACTION = WM_APP + 445;
        public const int MSG_ROTATE = WM_APP + 446;
        public const int MSG_SEND_CAPTURE_COMPLETE = WM_APP + 447;
        public const int MSG_SEND_CHANNEL_NAME_TO_HW = WM_APP + 448;
        public const int MSG_SEND_DOWNLOAD_NOT_EXIST = WM_APP + 449;
        public const int MSG_SEND_FIRMWARE_STATUS = WM_APP + 450;
        public const int MSG_SEND_GET_CHANNELS_LONG_INFO = WM_APP + 451;
        public const int MSG_SEND_IMAGE_TO_HW = WM_APP + 452;
        public const int MSG_SEND_IMPORT_CHANNEL_INFO = WM_APP + 453;
        public const int MSG_SEND_NETWORK_STATUS = WM_APP + 454;
        public const int MSG_SEND_PHOTO_INFO = WM_APP + 455;
        public const int MSG_SEND_RESOLUTION_SCREEN = WM_APP + 456;
        public const int MSG_SEND_SAVE_IMAGE_PROPERTY = WM_APP + 457;
        public const int MSG_SEND_SET_PREVIEW_IMAGE = MSG_GET_THUMBNAIL_RES;
        public const int MSG_SEND_SET_PREVIEW_IMAGE_TIMEOUT = MSG_GET_ALBUM_THUMBNAIL_RES;
        // The server's sync error for a frame ({id: error code} in param1), handed to the UI.
        public const int MSG_SEND_SYNC_STATUS = MSG_SYNC_FAILED;
        public const int MSG_SET_PRO_INFO = WM_APP + 461;
        public const int MSG_STORAGE_NOT_EXIST = WM_APP + 462;
        public const int MSG_SYNC_PROGRESS = WM_APP + 463;
        // The server's acknowledgement of a frame's sync (its id in param1), handed to the UI.
        public const int MSG_SYNC_START = MSG_SET_SYNC_RES;
        public const int MSG_ZOOM_INIT = WM_APP + 465;
        public const int MSG_ZOOM_SEND_INIT = WM_APP + 466;
    }

    /// <summary>
    /// Sender and receiver ids (FROM_CC, FROM_UI, DFTaskMgr) and the codes 007's workers post to
    /// its own window. DFControlCenter.DefWndProc switches on _ControlCenterMessage, so each posted
    /// name takes the number of the case that handles it.
    /// </summary>
    public class DFWinMsg
    {
        const int WM_APP = 0x8000;
        public const int FROM_CC = ModuleList.DigitalFrame_ControlCenter;
        public const int FROM_UI = ModuleList.DigitalFrame_WPFUI;
        public const int DFTaskMgr = WM_APP + 600;
        // Posted, as PluginNotReplyButCanPlay is, when no channel is left playing.
        public const int MSG_INIT_CHANNEL = _ControlCenterMessage.PluginNotReplyButCanPlay;
        public const int MSG_SEND_ERRORCODE = _ControlCenterMessage.SendErrorCodeToDFTM;
        public const int MSG_CONTINUE_TO_NEXT = _ControlCenterMessage.SendPictureEvent;
        public const int MSG_SEND_SHOW_GET_PHOTO = _ControlCenterMessage.ShowNext;
        public const int MSG_NOT_NEW_CHANNEL = _ControlCenterMessage.HadReadExternalMessage;
        public const int NOT_EXIST_CHANNEL_IN_PLAYLIST = WM_APP + 610;
        public const int SHOW_ALL_EMPTY_ALBUM = WM_APP + 611;
        public const int EMPTY_PLAYLIST = WM_APP + 612;
    }

    /// <summary>
    /// 007's workers post 33024 + 45 ... 33024 + 51 (its CCMessageDefine numbers 33069 to 33075)
    /// and 32800 with a show-mode bit: ShowNext is the photo list (33069), AddDownloadCount the web
    /// image with a channel GUID (33070), SendPictureEvent the image ready (33071),
    /// SendErrorCodeToDFTM the error with a code (33072), HadReadExternalMessage the GUID and
    /// Downloaded text (33075). 33069 to 33071 are also ModuleList's ids.
    /// </summary>
    public class _ControlCenterMessage
    {
        const int WM_APP = 0x8000;
        public const int ShowNext = WM_APP + 301;
        public const int AddDownloadCount = WM_APP + 302;
        public const int SendPictureEvent = WM_APP + 303;
        public const int SendErrorCodeToDFTM = WM_APP + 304;
        public const int HadReadExternalMessage = WM_APP + 307;
        public const int SendShowMode = SettingMsg.MSG_SHOW_MESSAGE;
        // Posted with _ShowMessageCode.NoPictureCanPlay, a show-mode bit, as SendShowMode is.
        public const int NoPictureCanPlayMessage = SendShowMode;
        public const int PluginNotReplyButCanPlay = WM_APP + 620;
        public const int ReDownload = WM_APP + 621;
        // DefWndProc passes these to SendMsg: the case that picks a channel and starts it, and the
        // one that selects the channel (GUID, Downloaded) again.
        public const int NoPictureCanPlayResultDispacher = UIActionMsg.MGS_INITDATA;
        public const int ReelectExternalMessageDispacher = UIActionMsg.MSG_REFRESHSetChannels;
        public const int InittonexttransitionDispacher = WM_APP + 622;
        public const int ReferenceChannelInfoDispacher = WM_APP + 623;
        public const int ReferenceChannel = WM_APP + 624;
        public const int SetImageLayoutDispacher = WM_APP + 625;
        public const int ChangePlaylist = WM_APP + 626;
    }

    public class _MessageSource
    {
        public const int ControlCenter = ModuleList.DigitalFrame_ControlCenter;
        public const int Analyzer = 0x8000 + 601;
    }

    public class _ShowMessageCode
    {
        // The show-mode bit ShowInfoStatus.SHOW_NO_PHOTO (007).
        public const int NoPictureCanPlay = 0x20000000;
    }

    public class PluginMessage
    {
        public const int PluginNotReplyButCanPlay = _ControlCenterMessage.PluginNotReplyButCanPlay;
        public const int DownLoadException = _ControlCenterMessage.ReDownload;
    }

    public class ServerMessage
    {
        const int WM_APP = 0x8000;
        public const int DF_REQUEST_RESETDOWNLOAD = WM_APP + 630;
        public const int DF_RESET_DOWNLOAD_COMPLETE = WM_APP + 631;
    }

    public class FormWinMessage
    {
        public const int ERROR_HAPPEN = _ControlCenterMessage.SendErrorCodeToDFTM;

        public enum ERROR_HAPPEN_ARG
        {
            ERROR_DLL_CANT_LOAD = 0x8000 + 640,
        }
    }

    /// <summary>
    /// WM_CTRL_MAIN and WM_CTRL_PHOTO_INFORMED are posted where 007's other pieces post 33069 and
    /// 33071, and travel as from and to where those do.
    /// </summary>
    public class WMsg
    {
        public const int WM_CTRL_MAIN = _ControlCenterMessage.ShowNext;
        public const int WM_CTRL_PHOTO_INFORMED = _ControlCenterMessage.SendPictureEvent;
        public const int WM_CTRL_SHOW_INFO = 0x8000 + 650;
        public const int WM_DFTM_LAYOUT_EVENT = DFWinMsg.DFTaskMgr;
    }

    public class SMsg
    {
        // Sent where 007's other pieces send 32926 with the channel.
        public const int DB_GET_CHANNEL = UIActionMsg.MSG_SEND_CHANNEL_IN_USE;
        public const int SEND_PYHSICAL_LAYOUT = 0x8000 + 655;
        public const int HW_ENABLE_ICON_DISPLAY = UIActionMsg.MSG_HIDE_DEVICE_OSD;
        public const int HW_DISPALY_EXTERNAL_OSD = UIActionMsg.MSG_SET_DEVICE_SHOW_OSD_ICON;
    }

    /// <summary>
    /// The layout bits of ShowMode, the SHOW_*_LAYOUT values of 007's ShowInfoStatus.
    /// </summary>
    public class LayoutSettingManager
    {
        public const int SHOW_NORMAL = 0x00010000;
        public const int SHOW_SUBTITLE = 0x00020000;
        public const int SHOW_BROWSE = 0x00040000;
        public const int SHOW_SINGLEBROWSE = 0x00080000;
        public const int SHOW_RSSNORMAL = 0x00100000;
        public const int SHOW_RSSSUBTITLE = 0x00200000;
        public const int SHOW_RSSBROWSE = 0x00400000;
        public const int SHOW_RSSSINGLEBROWSE = 0x00800000;
        public const int SHOW_MODE2LAYOUT = 0x01000000;
        public const int SHOW_MODE3LAYOUT = 0x02000000;
        public const int SHOW_MODE4LAYOUT = 0x04000000;
    }

    public class S_Resolution_Screen
    {
        public const int TRANSITION = 0x8000 + 665;
        public const int NO_TRANSITION = 0x8000 + 666;
    }

    /// <summary>
    /// The album-list refresh goes out as the album-list reply does, and its tags stand where that
    /// reply's from stands: the task manager for a GMS request, else the UI. Callers write them as
    /// InternalMessage.TAG_*.
    /// </summary>
    public class InternalMessage
    {
        public const int REQUEST_GET_ALBUMLIST_NO_PLUGIN = 0x8000 + 670;
        public const int REQUEST_REFRESH_CHANNEL_LIST_EX = UIActionMsg.MSG_SEND_GET_ALBUM_LIST;
        public const int TAG_NO_ERROR = DFWinMsg.FROM_UI;
        public const int TAG_DORMETRO_GMS_GET_ALBUMLIST = DFWinMsg.DFTaskMgr;
    }
}

// The names 007's download piece (DFControlCenter.DownloadThread.cs) takes from DigitalFrame.CmdDefine.
namespace DigitalFrame.CmdDefine
{
    using DigitalFrame.MessageDefine;

    public class DF_AppID
    {
        public const int AP_ID_DF_TASK_MANAGER = DFWinMsg.DFTaskMgr;
        public const int AP_ID_DF_MODULE_SETTING = 0x8000 + 602;
    }

    /// <summary>
    /// The disk errors of a download are the ones the UI shows for 33032 to 33035.
    /// </summary>
    public class DFTM_CmdDefine
    {
        public const int UC_STORAGE_NOT_ENOUGH = ErrorMsg.MSG_IMPORT_DISK_FULL;
        public const int UC_WRITE_ERROR = ErrorMsg.MSG_IMPORT_DISK_PROTECTED;
        public const int UC_DO_FAIL = ErrorMsg.MSG_IMPORT_DISK_NOT_EXIST;
        public const int UC_READ_ERROR = ErrorMsg.MSG_IMPORT_FAILED;
        public const int UC_DOWNLOAD_START = SettingMsg.MSG_DOWNLOAD_CHANNEL_STATUS;
        // A download thread's end, with the channel: after its last photo or on an error exit.
        public const int UC_DO_DELETE_FILE_FAIL_TARGET_BUSY = UIActionMsg.MSG_FINISH_DOWNLOAD;
        public const int UC_CAST_DOWNLOAD_NOTICE = 0x8000 + 661;
    }

    /// <summary>
    /// Results of DFGeneralFunction.CheckDirectory, which returns DFResult.DFR_GF_OK (0) and
    /// DFR_GF_ReadOnly (2); it never reports a lack of free space.
    /// </summary>
    public class DFGF_RetCode
    {
        public const int RET_SUCCESS = 0;
        public const int RET_NO_ACCESS_AUTHORITY = 2;
        public const int RET_INSUFFICIENT_FREESPACE = 3;
    }

    public class MSettingCmdDefine
    {
        public const int UI_REFRESH_THUMBLIST = 0x8000 + 645;
    }
}
