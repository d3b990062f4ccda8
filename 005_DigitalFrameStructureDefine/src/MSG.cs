namespace DigitalFrame.StructureDefine
{
    /// <summary>
    /// The UI's (011) player and device commands to the terminal manager. Each has the number of
    /// the 003 (DigitalFrame.MessageDefine) message that the control center or the server handles
    /// for it, named beside it.
    /// </summary>
    public enum MSG
    {
        Command_Play = 0x8000 + 107,                        // UIActionMsg.MSG_PLAY
        Command_Pause = 0x8000 + 106,                       // UIActionMsg.MSG_PAUSE
        Command_NextPhoto = 0x8000 + 108,                   // UIActionMsg.MSG_NEXT
        Command_PreviousPhoto = 0x8000 + 109,               // UIActionMsg.MSG_PREVIOUS
        Command_NextChannel = 0x8000 + 117,                 // UIActionMsg.MSG_NEXT_CHANNEL
        Command_PreviousChannel = 0x8000 + 118,             // UIActionMsg.MSG_PREVIOUS_CHANNEL
        Command_OnModeChanged = 0x8000 + 121,               // UIActionMsg.MSG_SHOW_PHOTO_INFO (mode 1-4)
        Command_Setting_General_Change = 0x8000 + 6,        // SettingMsg.MSG_SET_GENERAL_SETTING
        Command_Refresh = 0x8000 + 135,                     // UIActionMsg.MSG_REFRESH_CHANNEL
        Command_RotatePhotoClockwise = 0x8000 + 103,        // UIActionMsg.MSG_RROTATE
        Command_RotatePhotoCounterClockwise = 0x8000 + 136, // UIActionMsg.MSG_LROTATE
        Command_ToggleGoto = 0x8000 + 101,                  // UIActionMsg.MSG_GOTO
        Command_ScreenRotate = 0x8000 + 446,                // UIActionMsg.MSG_ROTATE
        Player_Window_Size_Change = 0x8000 + 111,           // UIActionMsg.MSG_SET_WINDOW_SIZE
        REVIEW_DEVICE = 0x8000 + 23,                        // SettingMsg.MSG_GET_DEVICE_LIST
        UPDATEDEVICENAME = 0x8000 + 27,                     // SettingMsg.MSG_SET_DEVICE_INFO
        UPDATEDEVICE_UNPAIR = 0x8000 + 50,                  // SettingMsg.MSG_UNPAIR_DEVICE
        UPDATE_SETTING = 0x8000 + 6,                        // SettingMsg.MSG_SET_GENERAL_SETTING
    }

    /// <summary>
    /// More of the UI's commands, sent from pages that name only this namespace and the terminal
    /// manager's. Numbers as for MSG; the ones nothing handles take 003's offsets 900 to 923.
    /// </summary>
    public class FunctionList
    {
        const int WM_APP = 0x8000;
        public const int setChannel = WM_APP + 4;               // SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO (its answer fills aChannel)
        public const int setChannelInUse = WM_APP + 115;        // UIActionMsg.MSG_SPECIFY_CHANNEL
        public const int setChannelAlbum = WM_APP + 122;        // UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM
        public const int setPlaylist = WM_APP + 159;            // UIActionMsg.MSG_SET_PLAYLIST_IN_USE
        public const int UpdatePlaylist = WM_APP + 18;          // SettingMsg.MSG_UPDATE_PLAYLIST
        public const int setDownloadChannelInfo = WM_APP + 124; // UIActionMsg.MSG_DOWNLOAD_CHANNEL
        public const int UpdateChannel = WM_APP + 125;          // UIActionMsg.MSG_UPDATE_CHANNEL
        public const int GetChannelAlbum = WM_APP + 154;        // UIActionMsg.MSG_GET_ACCOUNT_ALBUM
        public const int deleteChannels = WM_APP + 7;           // SettingMsg.MSG_DELETE_CHANNEL
        public const int DownloadCheck = WM_APP + 421;          // UIActionMsg.MSG_DOWNLOAD_ALL
        public const int OpenAlbumURL = WM_APP + 407;           // UIActionMsg.MGS_MOVE_PREVIOUS_WEB (opens the address)
        public const int OpenChannelProperty = WM_APP + 440;    // UIActionMsg.MSG_PLUGIN_READYCHANNELSETTING
        public const int OpenChannelURL = WM_APP + 406;         // UIActionMsg.MGS_MOVE_NEXT_WEB (opens the address or the Pictures folder)
        public const int setAllUIStatus = WM_APP + 904;
        public const int setChannelInfo = WM_APP + 116;         // UIActionMsg.MSG_SPECIFY_CHANNEL_BY_GUID
        public const int setDownloadAlbumInfo = WM_APP + 125;   // UIActionMsg.MSG_UPDATE_CHANNEL (007's MSG_ADD_DOWNLOAD)
    }

    public class MessageList
    {
        const int WM_APP = 0x8000;
        public const int DownloadChannelInfoEventKey = WM_APP + 124;             // UIActionMsg.MSG_DOWNLOAD_CHANNEL
        public const int PlaySelectedPhotoLibraryEventKey = WM_APP + 115;        // UIActionMsg.MSG_SPECIFY_CHANNEL
        public const int PlaySelectedPhotoLibraryAlbumIdEventKey = WM_APP + 122; // UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM
        public const int SetPlayListInfoEventKey = WM_APP + 18;                  // SettingMsg.MSG_UPDATE_PLAYLIST
        public const int UpdateChannelBlockEventKey = WM_APP + 3;                // SettingMsg.MSG_MODIFY_CHANNEL_INFO
        public const int DeleteChannelInfo_GUIDdEventKey = WM_APP + 7;           // SettingMsg.MSG_DELETE_CHANNEL
        public const int DeleteMypublicMyGallery = WM_APP + 53;                  // SettingMsg.MSG_DELETE_GALLERY_ALBUM
        public const int DownloadChannelGUIDEventKey = WM_APP + 4;               // SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO (its answer fills aChannel)
    }

    public class ProgramController
    {
        const int WM_APP = 0x8000;
        public const int EyeStage_UI_Send_ChangeAlbum = WM_APP + 122;    // UIActionMsg.MSG_CHANGE_SPECIFY_ALBUM
        public const int EyeStage_UI_Send_ChangeChannel = WM_APP + 115;  // UIActionMsg.MSG_SPECIFY_CHANNEL
        public const int EyeStage_UI_Send_ChangePlaylist = WM_APP + 159; // UIActionMsg.MSG_SET_PLAYLIST_IN_USE
        public const int EyeStage_UI_Send_DeleteAlbum = WM_APP + 53;     // SettingMsg.MSG_DELETE_GALLERY_ALBUM
        public const int EyeStage_UI_Send_GetAlbumCovers = WM_APP + 163; // UIActionMsg.MSG_GET_ALBUM_THUMBNAIL
        public const int EyeStage_UI_Send_RefreshImportChannelAlbum = WM_APP + 154; // UIActionMsg.MSG_GET_ACCOUNT_ALBUM
        public const int EyeStage_UI_Send_TransimitStructure = WM_APP + 4; // SettingMsg.MSG_GET_SINGLE_CHANNEL_INFO
        public const int EyeStage_UI_Send_UpdatePhotolibraryAlbums = WM_APP + 125; // UIActionMsg.MSG_UPDATE_CHANNEL
    }

    public class DFTM_ACTION
    {
        const int WM_APP = 0x8000;
        public const int ACT_UPDATE_GENERGALSETTING = WM_APP + 6; // SettingMsg.MSG_SET_GENERAL_SETTING
        public const int ACT_GETCHANNELINFO = WM_APP + 1;         // SettingMsg.MSG_GET_CHANNEL_INFO
        public const int ACT_CHANNEL_ALREADY = WM_APP + 2;            // SettingMsg.MSG_SET_CHANNEL_INFO
        public const int ACT_INCLUDE_A_LIST = WM_APP + 16;            // SettingMsg.MSG_ADD_PLAYLIST
        public const int ACT_MESSAGECENTER_MODE = WM_APP + 5;         // SettingMsg.MSG_GET_GENERAL_SETTING (the settings' answer ends the import)
        public const int ACT_STREAMING_LIVE_TO_STANDBY = WM_APP + 7;  // SettingMsg.MSG_DELETE_CHANNEL (the live channels an import replaces)
    }
}
