/*
 * Defines the integer message ids, error codes and callback delegate shapes that the frame's
 * modules use to address one another. Most ids are fixed offsets from the Windows WM_APP base
 * (0x8000), and each class keeps its own band of offsets, so for example WM_APP + 1 = 0x8001 names
 * exactly one command. KeyEvent instead asks Windows at run time for registered message ids tied
 * to fixed names, which lets separate processes agree on a number without sharing a constant. The
 * delegates carry commands and payloads as object, so sender and receiver must agree on the
 * concrete types themselves.
 */
namespace DigitalFrame.MessageDefine
{
    public partial class SettingMsg
    {
        /// <summary>
        /// WM_APP is the start of the Windows range set aside for private application messages
        /// (0x8000 through 0xBFFF). Every offset in this class stays well inside it; the largest is
        /// 0x8000 + 100 = 0x8064. The constant is private, so each class below declares its own
        /// copy of the same base.
        /// </summary>
        const int WM_APP = 0x8000;
        /// <summary>
        /// Requests and their replies have separate ids that are not adjacent. MSG_GET_CHANNEL_INFO
        /// is offset 1 (0x8001), but MSG_GET_CHANNEL_INFO_RES is offset 11 (0x800B), so a handler
        /// cannot find a reply id by adding one to the request id.
        /// </summary>
        public const int MSG_GET_CHANNEL_INFO = WM_APP + 1;
        public const int MSG_SET_CHANNEL_INFO = WM_APP + 2;
        public const int MSG_MODIFY_CHANNEL_INFO = WM_APP + 3;
        public const int MSG_GET_SINGLE_CHANNEL_INFO = WM_APP + 4;
        public const int MSG_GET_GENERAL_SETTING = WM_APP + 5;
        public const int MSG_SET_GENERAL_SETTING = WM_APP + 6;
        public const int MSG_DELETE_CHANNEL = WM_APP + 7;
        public const int MSG_MOVE_CHANNEL = WM_APP +8;
        /// <summary>
        /// The reply ids at offsets 9 to 11 answer the requests at offsets 5, 4 and 1 in that
        /// order, so matching a reply to its request depends on these exact values.
        /// </summary>
        public const int MSG_GET_GENERAL_SETTING_RES = WM_APP + 9;
        public const int MSG_GET_SINGLE_CHANNEL_INFO_RES = WM_APP + 10;
        public const int MSG_GET_CHANNEL_INFO_RES  = WM_APP + 11;
        public const int MSG_SET_CHANNEL_INUSE = WM_APP + 12;
        public const int MSG_MODIFY_CHANNEL_NAME = WM_APP + 13;
        public const int MSG_DOWNLOAD_CHANNEL_STATUS = WM_APP + 14;
        public const int MSG_SNAPSHOT_PHOTO = WM_APP + 15;
        public const int MSG_ADD_PLAYLIST = WM_APP + 16;
        public const int MSG_DELETE_PLAYLIST = WM_APP + 17;
        public const int MSG_UPDATE_PLAYLIST = WM_APP + 18;
        public const int MSG_GET_PLUGINS = WM_APP + 19;
        public const int MSG_GET_PLUGINS_RES = WM_APP + 20;
        public const int MSG_PLUGIN_ADD_CHANNEL = WM_APP + 21;
        public const int MSG_PLUGIN_MODIFY_CHANNEL = WM_APP + 22;
        public const int MSG_GET_DEVICE_LIST = WM_APP + 23;
        public const int MSG_GET_DEVICE_LIST_RES = WM_APP + 24;
        public const int MSG_LINK_DEVICE = WM_APP + 25;
        public const int MSG_DEVICE_MODIFY = WM_APP + 26;
        public const int MSG_SET_DEVICE_INFO = WM_APP + 27;
        public const int MSG_GET_DEVICE_INFO = WM_APP + 28;
        public const int MSG_GET_DEVICE_INFO_RES = WM_APP + 29;
        public const int MSG_CHECK_PLAYING = WM_APP + 30;
        public const int MSG_CHECK_PLAYING_RES = WM_APP + 31;
        public const int MSG_SHOW_MESSAGE = WM_APP + 32;
        public const int MSG_SET_PAIRED_DEVICE = WM_APP + 33;
        public const int MSG_AUTO_LINK_DEVICE = WM_APP + 34;
        public const int MSG_DISCONNECT_DEVICE = WM_APP + 35;
        /// <summary>
        /// The hardware sync ids follow a set order of steps: set, result, ready, then play, pause
        /// or cancel at offsets 37 through 43. A receiver that tells steps apart by value needs all
        /// of them to stay unique.
        /// </summary>
        public const int MSG_SYNC_CHANNEL_STATUS = WM_APP + 36;
        public const int MSG_HARDWARE_SET_SYNC = WM_APP + 37;
        public const int MSG_HARDWARE_SET_SYNC_RES = WM_APP + 38;
        public const int MSG_HARDWARE_SET_SYNC_READY = WM_APP + 39;
        public const int MSG_NEED_SEND_PHOTO = WM_APP + 40;
        public const int MSG_HARDWARE_SYNC_PLAY = WM_APP + 41;
        public const int MSG_HARDWARE_SYNC_PAUSE = WM_APP + 42;
        public const int MSG_HARDWARE_SYNC_CANCEL = WM_APP + 43;
        public const int MSG_DEVICE_REMOVAL = WM_APP + 44;
        public const int MSG_REGET_DEVICE_INFO = WM_APP + 45;
        public const int MSG_MODIFY_DEVICE_INFO = WM_APP + 46;
        public const int MSG_REGET_ANGLE_INFO = WM_APP + 47;
        public const int MSG_REGET_CHANNEL_INFO = WM_APP + 48;
        public const int MSG_DEVICE_DISCONNECT = WM_APP + 49;
        public const int MSG_UNPAIR_DEVICE = WM_APP + 50;
        public const int MSG_SEND_PHOTO_COMPLETE = WM_APP + 51;
        public const int MSG_LINK_DEVICE_RES = WM_APP + 52;
        public const int MSG_DELETE_GALLERY_ALBUM = WM_APP + 53;
        public const int MSG_DELETE_GALLERY_PHOTO = WM_APP + 54;
        /// <summary>
        /// Card gallery operations come as three parallel triples in the same order: check size,
        /// delete and move at 55–57, their results at 58–60, and their stop requests at 61–63.
        /// Adding 3 to an operation's offset gives its result id, and adding 6 gives its stop id.
        /// </summary>
        public const int MSG_CHECK_CARD_GALLERY_SIZE = WM_APP + 55;
        public const int MSG_DELETE_CARD_GALLERY = WM_APP + 56;
        public const int MSG_MOVE_CARD_GALLERY = WM_APP + 57;
        public const int MSG_CHECK_CARD_GALLERY_SIZE_RES = WM_APP + 58;
        public const int MSG_DELETE_CARD_GALLERY_RES = WM_APP + 59;
        public const int MSG_MOVE_CARD_GALLERY_RES = WM_APP + 60;
        public const int MSG_STOP_CHECK_CARD_GALLERY_SIZE = WM_APP + 61;
        public const int MSG_STOP_DELETE_CARD_GALLERY = WM_APP + 62;
        public const int MSG_STOP_MOVE_CARD_GALLERY = WM_APP + 63;
        public const int MSG_START_MOVING_DEVICE_GALLERY = WM_APP + 64;
        public const int MSG_STOP_MOVING_DEVICE_GALLERY = WM_APP + 65;
        public const int MSG_STOP_MOVING_DEVICE_GALLERY_RES = WM_APP + 66;

        public const int MSG_DEVICE_ROTATE_NEED_SEND_PHOTO = WM_APP + 67;

        /// <summary>
        /// Offset 100 (0x8064) sits directly below UIActionMsg's first offset 101. The two bands
        /// stay apart only while new setting ids remain below 100.
        /// </summary>
        public const int MSG_SET_MAINWINDOW = WM_APP + 100;


    }

    public partial class UIActionMsg
    {
        /// <summary>
        /// This is a second private copy of the base. Changing one copy without the others would
        /// shift that class's whole band against the rest.
        /// </summary>
        const int WM_APP = 0x8000;
        /// <summary>
        /// UI action ids take offsets 101 upward. For example, MSG_GOTO is 0x8000 + 101 = 0x8065
        /// (32869).
        /// </summary>
        public const int MSG_GOTO = WM_APP + 101;      
        public const int MSG_SAVE = WM_APP + 102;
        public const int MSG_RROTATE = WM_APP + 103;
        public const int MSG_HIDE = WM_APP +104;
        public const int MSG_START_PLAY =WM_APP + 105;
        public const int MSG_PAUSE = WM_APP + 106;
        public const int MSG_PLAY = WM_APP + 107;
        public const int MSG_NEXT = WM_APP + 108;
        public const int MSG_PREVIOUS = WM_APP + 109;       
        public const int MSG_EXIT = WM_APP + 110;
        public const int MSG_SET_WINDOW_SIZE = WM_APP + 111;
        public const int MSG_GET_WINDOW_SIZE = WM_APP + 112;
        public const int MSG_ERROR_REPORT = WM_APP + 113;
        public const int MSG_INITIALIZE = WM_APP + 114;
        public const int MSG_SPECIFY_CHANNEL = WM_APP + 115;
        public const int MSG_SPECIFY_CHANNEL_BY_GUID = WM_APP + 116;
        public const int MSG_NEXT_CHANNEL = WM_APP + 117;
        public const int MSG_PREVIOUS_CHANNEL = WM_APP + 118;
        public const int MSG_CHANGE_ALBUM = WM_APP + 119;
        public const int MSG_SHOW_CHANNEL_INFO = WM_APP + 120;
        public const int MSG_SHOW_PHOTO_INFO = WM_APP + 121;
        public const int MSG_CHANGE_SPECIFY_ALBUM = WM_APP + 122;
        public const int MSG_CHECK_ALBUM = WM_APP + 123;
        public const int MSG_DOWNLOAD_CHANNEL = WM_APP + 124;
        public const int MSG_UPDATE_CHANNEL = WM_APP + 125;
        public const int MSG_UPDATE_ALL_CHANNEL = WM_APP + 126;
        public const int MSG_SUSPEND_DOWNLOAD_CHANNEL = WM_APP + 127;
        public const int MSG_RESUME_DOWNLOAD_CHANNEL = WM_APP + 128;
        public const int MSG_CANCEL_DOWNLOAD_CHANNEL = WM_APP + 129;
        public const int MSG_GOTO_CHANNEL = WM_APP + 130;
        public const int MSG_GOTO_ALBUM = WM_APP + 131;
        public const int MSG_GOTO_PHOTO = WM_APP + 132;
        public const int MSG_CHANGE_SPECIFY_PHOTO = WM_APP + 133;
       public const int MSG_MODIFY_ALBUMINFO = WM_APP + 134;
        public const int MSG_REFRESH_CHANNEL = WM_APP + 135;
        public const int MSG_LROTATE = WM_APP + 136;
        public const int MSG_SPIN = WM_APP + 137;
        public const int MSG_REPEAT = WM_APP + 138;
        public const int MSG_SHOW_BITMAP_ARRAY = WM_APP + 151;
        public const int MSG_CHECK_ACCOUNT = WM_APP + 152;
        public const int MSG_CHECK_ACCOUNT_RES = WM_APP + 153;
        public const int MSG_GET_ACCOUNT_ALBUM = WM_APP + 154;
        public const int MSG_GET_ACCOUNT_ALBUM_RES = WM_APP + 155;
        public const int MSG_CHECK_KEYWORD = WM_APP + 156;
        public const int MSG_CHECK_KEYWORD_RES = WM_APP + 157;
        public const int MSG_SEND_CHANNEL_IN_USE = WM_APP + 158;
        public const int MSG_SET_PLAYLIST_IN_USE = WM_APP + 159;
        public const int MSG_SET_PLAYLIST_IN_USE_BY_GUID = WM_APP + 160;
        public const int MSG_GET_THUMBNAIL = WM_APP + 161;
        public const int MSG_GET_THUMBNAIL_RES = WM_APP + 162;
        public const int MSG_GET_ALBUM_THUMBNAIL = WM_APP + 163;
        public const int MSG_GET_ALBUM_THUMBNAIL_RES = WM_APP + 164;

        public const int MSG_GET_PLAYLIST = WM_APP + 165;
        public const int MSG_GET_PLAYLIST_RES = WM_APP + 166;
        public const int MSG_PLAY_PLAYLIST = WM_APP + 167;

        public const int MSG_GET_PLAYING_LOCATION = WM_APP + 168;
        public const int MSG_GET_PLAYING_LOCATION_RES = WM_APP + 169;

        /// <summary>
        /// The sync control ids sit together at offsets 170–176, from setting up a sync through
        /// pause, resume, cancel and finishing the download.
        /// </summary>
        public const int MSG_SET_SYNC = WM_APP + 170;
        public const int MSG_SET_SYNC_RES = WM_APP + 171;
        public const int MSG_FINISH_SYNC = WM_APP + 172;
        public const int MSG_PAUSE_SYNC = WM_APP + 173;
        public const int MSG_RESUME_SYNC = WM_APP + 174;
        public const int MSG_CANCEL_SYNC = WM_APP + 175;
        public const int MSG_FINISH_DOWNLOAD = WM_APP + 176;




        public const int MSG_GET_MODE_INFO = WM_APP + 177;
        public const int MSG_GET_MODE_INFO_RES = WM_APP + 178;

        public const int MSG_SET_READING = WM_APP + 179;
        public const int MSG_CANCEL_READING = WM_APP + 180;
        public const int MSG_SYNC_FAILED = WM_APP + 181;
        public const int MSG_HIDE_DEVICE_OSD = WM_APP + 182;

        public const int MSG_EXPORT = WM_APP + 183;
        public const int MSG_IMPORT = WM_APP + 184;
        public const int MSG_IMPORT_FILEPATH = WM_APP + 185;

        public const int MSG_SET_DEVICE_STREAMING = WM_APP + 186;
        public const int MSG_SET_DEVICE_SHOW_OSD_ICON = WM_APP + 187;
        
        /// <summary>
        /// Offset 200 (0x80C8) is the top of the UI band and lies directly below HDMsg's first
        /// offset 201.
        /// </summary>
        public const int MSG_KEY_EVENT = WM_APP +200;
    }

    /// <summary>
    /// HDMsg ids take offsets 201–203. Unlike the first two classes it is not partial, so all its
    /// members are defined in one place.
    /// </summary>
    public class HDMsg
    {
        const int WM_APP = 0x8000;
        public const int MSG_SEND_IMAGE_TO_IPVSW = WM_APP + 201;
        public const int MSG_GET_RESOLUTION = WM_APP + 202;
        public const int MSG_SEND_IMAGE_TO_I = WM_APP + 203;
    }
  
    /// <summary>
    /// Result and error ids start at offset 256. MSG_OK is 0x8100 (33024) and MSG_FALSE is 0x8101.
    /// This top-level class is a different type from the ErrorMsg enum nested in ErrorCode below.
    /// </summary>
    public class ErrorMsg
    {
        const int WM_APP = 0x8000;
        public const int MSG_OK = WM_APP + 256;
        public const int MSG_FALSE = WM_APP + 257;
        public const int MSG_CONNECTION_FAIL = WM_APP + 258;
        public const int MSG_CONNECTION_TIMEOUT = WM_APP + 259;
        public const int MSG_UNSUPPORT_PHOTOWEB = WM_APP + 260;
        public const int MSG_CREATE_FOLDER_FAIL = WM_APP + 261;
        public const int MSG_LOGIN_FAIL = WM_APP + 262;
        public const int MSG_UNKNOWN_ACCOUNT = WM_APP + 263;
        public const int MSG_IMPORT_DISK_FULL = WM_APP + 264;
        public const int MSG_IMPORT_DISK_PROTECTED = WM_APP + 265;
        public const int MSG_IMPORT_DISK_NOT_EXIST = WM_APP + 266;
        public const int MSG_IMPORT_FAILED = WM_APP + 267;     
        public const int MSG_MY_GALLERY_DISK_NOT_EXIST = WM_APP + 268;
        public const int MSG_DISK_FULL = WM_APP + 269;
        public const int MSG_GET_ALBUM_RETRY = WM_APP + 270;
        public const int MSG_GET_PHOTO_RETRY = WM_APP + 271;

        public const int MSG_GET_ALBUM_TIMEOUT = WM_APP + 272;
        public const int MSG_GET_PHOTO_TIMEOUT = WM_APP + 273;

        public const int MSG_SYNC_DISK_READONLY = WM_APP + 274;
        public const int MSG_SYNC_DISK_FULL = WM_APP + 275;
        public const int MSG_SYNC_DISK_INTERNAL_ERROR = WM_APP + 276;
        public const int MSG_SYNC_DISK_FIRMWARE_READONLY = WM_APP + 277;
        public const int MSG_IMPORT_EXPORT_ERROR = WM_APP + 278;

        public const int MSG_DEVICE_FIRWAREVERSION_ERROR = WM_APP + 279;
    }

    /// <summary>
    /// Each property asks Windows for the message id registered under a fixed name. Another process
    /// that registers the same string gets the same number, which is how such messages can be
    /// recognised across process boundaries.
    /// </summary>
    public class KeyEvent
    {
        /// <summary>
        /// With default DllImport settings the string is marshaled as ANSI and the ANSI entry point
        /// is bound. The call returns a value in 0xC000–0xFFFF, or 0 if registration fails.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern int RegisterWindowMessage(string lpString);
        /// <summary>
        /// Each getter makes a fresh native call and caches nothing. Windows returns the same id
        /// for a given name for the whole session, so repeated reads agree, but every comparison
        /// against an incoming message costs one call.
        /// </summary>
        public static int WM_KEY_STOP
        {
            get { return RegisterWindowMessage("IPEVOSTOP"); }
        }
        public static int WM_KEY_UP
        {
            get { return RegisterWindowMessage("IPEVOUP"); }
        }
        public static int WM_KEY_DOWN 
        {
            get { return RegisterWindowMessage("IPEVODOWN"); }
        }
        public static int WM_KEY_PRE
        {
            get { return RegisterWindowMessage("IPEVOPRE"); }
        }
        public static int WM_KEY_NEXT
        {
            get { return RegisterWindowMessage("IPEVONEXT"); }
        }
        public static int WM_KEY_PLAY 
        {
            get { return RegisterWindowMessage("IPEVOPLAY"); }
        }
        public static int WM_KEY_PAUSE
        {
            get { return RegisterWindowMessage("IPEVOPAUSE"); }
        }
        public static int WM_KEY_MENU
        {
            get { return RegisterWindowMessage("IPEVOMENU"); }
        }
        public static int WM_KEY_SAVE
        {
            get { return RegisterWindowMessage("IPEVOSAVE"); }
        }
        public static int WM_KEY_TEXT
        {
            get { return RegisterWindowMessage("IPEVOTEXT"); }
        }
        public static int WM_KEY_GOTO
        {
            get { return RegisterWindowMessage("IPEVOGOTO"); }
        }
        /// <summary>
        /// The registered name here does not follow the property name. A sender must register the
        /// exact string used in the getter to produce a matching id.
        /// </summary>
        public static int WM_KEY_DORMETRO
        {
            get { return RegisterWindowMessage("IPEVOIPEVO"); }
        }
        public static int WM_KEY_PRESS
        {
            get { return RegisterWindowMessage("IPEVOKEYPRESS"); }
        }
        public static int WM_SHOW_INFO
        {
            get { return RegisterWindowMessage("IPEVOSHOWINFO"); }
        }

        /// <summary>
        /// These registered ids are separate from the fixed SettingMsg ids MSG_DEVICE_REMOVAL
        /// (0x802C) and MSG_LINK_DEVICE (0x8019). Registered ids are at least 0xC000, so they can
        /// never equal those constants, and the two kinds cannot be used in place of each other.
        /// </summary>
        public static int WM_DEVICE_REMOVAL
        {
            get { return RegisterWindowMessage("IPEVODEVICEREMOVAL"); }
        }
        public static int WM_DEVICE_ARRIVAL
        {
            get { return RegisterWindowMessage("IPEVODEVICEARRIVAL"); }
        }
        public static int WM_LINK_DEVICE
        {
            get { return RegisterWindowMessage("IPEVOLINKDEVICE"); }
        }
        public static int WM_UNLINK_DEVICE
        {
            get { return RegisterWindowMessage("IPEVOUNLINKDEVICE"); }
        }
        public static int WM_LIST_DEVICE_RES
        {
            get { return RegisterWindowMessage("IPEVOLISTDEVICERES"); }
        }

       public static int WM_KEY_ROTATE
        {
            get { return RegisterWindowMessage("IPEVOROTATE"); }
        }


       public static int WM_KEY_REFRESH
        {
            get { return RegisterWindowMessage("IPEVOREFRESH"); }
        }

    }

    /// <summary>
    /// Module ids take offsets 301–303. For example, DigitalFrame_Server is 0x8000 + 302 = 0x812E
    /// (33070). This band does not overlap any message band above.
    /// </summary>
    public class ModuleList
    {
        const int WM_APP = 0x8000;
        public const int DigitalFrame_ControlCenter = WM_APP + 301;
        public const int DigitalFrame_Server = WM_APP + 302;      
        public const int DigitalFrame_WPFUI = WM_APP + 303;     
    }


    /// <summary>
    /// These codes are plain small integers with no WM_APP base. They match the first nine members
    /// of the nested enum by name and value, so (ErrorCode.ErrorMsg)ErrorCode.E_DEVICE_NO_CONNECT
    /// yields E_DEVICE_NO_CONNECT, value 5.
    /// </summary>
    public class ErrorCode
    {
        public const int E_NO_CHANNEL_AVAILABLE = 0;
        public const int  E_NO_ALBUM_AVAILABLE = 1;
        public const int  E_NO_PHOTO_AVAILABLE = 2;
        public const int  E_WEB_SERVER_NO_RESPONSE = 3;
        public const int  E_DEVICE_NO_RESPONSE = 4;
        public const int E_DEVICE_NO_CONNECT = 5;
        public const int E_DEVICE_NOT_READY = 6;
        public const int E_DEVICE_NOT_ENOUGH_SIZE = 7;
        public const int E_NO_SPECIFY_CHANNEL = 8;


        /// <summary>
        /// Inside ErrorCode this nested enum hides the top-level ErrorMsg class, and code outside
        /// must call it ErrorCode.ErrorMsg. Its underlying type is int and its values run without
        /// gaps from 0 to 15. An int in that range casts to a named member, while any other int
        /// casts to an unnamed value without raising an error.
        /// </summary>
        public enum ErrorMsg{
            E_NO_CHANNEL_AVAILABLE = 0,
            E_NO_ALBUM_AVAILABLE = 1,
            E_NO_PHOTO_AVAILABLE = 2,
            E_WEB_SERVER_NO_RESPONSE = 3,
            E_DEVICE_NO_RESPONSE = 4,
            E_DEVICE_NO_CONNECT = 5,
            E_DEVICE_NOT_READY = 6,
            E_DEVICE_NOT_ENOUGH_SIZE = 7,
            E_NO_SPECIFY_CHANNEL = 8,
            /// <summary>
            /// Members 9 through 15 have no matching int constant above, so code that works with
            /// the constants cannot express these cases without the enum.
            /// </summary>
            INVALID_XML = 9,
            NULL_XML = 10,
            VERSION_ERROR = 11,
            UNEXPECTED_ERROR = 12,
            UNSUPPORTED_INTERFACE = 13,
            UNSUPPORTED_CONTENT = 14,
            SERVER_BUSY = 15,
        };
    }
    /// <summary>
    /// Both parameters are object, so the compiler checks nothing about the command or target
    /// types. The int result is whatever the handler returns.
    /// </summary>
    public delegate int SendMsgDelegate(object cmd, object target);
    /// <summary>
    /// This form adds sender and receiver identities and two free payload slots, all as object. The
    /// caller must cast each of them back to the type the handler expects.
    /// </summary>
    public delegate int SendMsgDelegateEx(object cmd, object target, object from,object to, object param1,  object param2);
    /// <summary>
    /// This delegate takes one of the int message ids and returns the matching data as object, so
    /// the caller must cast it before use.
    /// </summary>
    public delegate object ServerDataDelegate(int msg);
}
