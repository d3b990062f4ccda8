using System;
using System.Collections;
using System.Runtime.InteropServices;
using DigitalFrame.MessageDefine;

namespace DigitalFrame.TerminalManager
{
    /// <summary>
    /// The hub between the UI (011), the control center (007) and the server (008). The UI sends
    /// every command through SendMsg and gets the replies through ipvWPF. The control center gets
    /// this hub's SendMsg, SendMsgEx and ServerData through GetServerHandle, which hands back the
    /// window of the server; the server gets the same three.
    /// </summary>
    public class DFTM
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private static DFTM _instance;

        private SendMsgDelegate _ipvWPF;

        private DFControlCenter ControlCenter;
        private IntPtr ServerHandle;
        /// <summary>The last data sent to the server with each message, read back by ServerData.</summary>
        private Hashtable ServerDataTable = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Created on first access, on the thread that will run the UI: the control center's
        /// window and the server's window live on that thread.
        /// </summary>
        public static DFTM Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DFTM();
                }
                return _instance;
            }
        }

        private DFTM()
        {
            ControlCenter = DFControlCenter.Instance;
            ServerHandle = ControlCenter.GetServerHandle(SendMsg, SendMsgEx, ServerData);
        }

        /// <summary>
        /// The UI's receiver (evtaTixMain.SendMsg); replies that come while it is null are
        /// dropped. Once the UI listens, the control center is started (MGS_INITDATA: first
        /// channel, timers, the UI told the channel and the paused state) and the UI gets the
        /// general settings with the groups (MSG_INIT_SETTING from the task manager), which none of
        /// the UI's own start-up requests brings.
        /// </summary>
        public SendMsgDelegate ipvWPF
        {
            get { return _ipvWPF; }
            set
            {
                bool first = _ipvWPF == null;
                _ipvWPF = value;
                if (first && value != null)
                {
                    ControlCenter.SendMsg(UIActionMsg.MGS_INITDATA, null, DFWinMsg.FROM_UI, DFWinMsg.FROM_UI, null, null);
                    ControlCenter.SendMsg(UIActionMsg.MSG_INIT_SETTING, null, DFWinMsg.DFTaskMgr, DFWinMsg.DFTaskMgr, null, null);
                }
            }
        }

        /// <summary>
        /// A command of the UI, or of the control center about itself. cmd is any number type or
        /// enum; the receivers take it as int. The device requests go to the server's window, all
        /// others to the control center. The control center answers to the from and to it was
        /// given, so both name the UI: its answers come back to ipvWPF.
        /// </summary>
        public int SendMsg(object cmd, object target = null)
        {
            int code = Convert.ToInt32(cmd);
            switch (code)
            {
                case (int)DEVICE_MSG.DEVICE_LIST_REQ:
                case (int)SETTING_MSG.MSG_CONNECT_DEVICE_REQ:
                case (int)DEVICE_MSG.DEVICE_DISCONNECT_ALL_RES:
                case (int)DEVICE_MSG.DEVICE_UNPAIR_REQ:
                case (int)THREAD_COMMAND.REQUEST_SUSPEND:
                case (int)THREAD_COMMAND.REQUEST_RESUME:
                case (int)THREAD_COMMAND.REMOVE_SYNC_THREAD:
                case (int)SETTING_MSG.MSG_GET_DEVICE_SPACE_REQ:
                case (int)SETTING_MSG.MSG_DELETE_SPACE_REQ:
                case (int)SETTING_MSG.MSG_STOP_GET_DEVICE_SPACE_REQ:
                case (int)SETTING_MSG.MSG_SET_STOP_DELETE_SPACE_REQ:
                case SettingMsg.MSG_STOP_MOVE_CARD_GALLERY:
                case (int)SETTING_MSG.MSG_SET_UPDATE_REQ:
                case (int)SETTING_MSG.MSG_EMPTY_DEVICE_TASK_REQ:
                    // The server reads the frame's id from wParam (a card name from lParam) and
                    // the rest through ServerData. The UI sends the id, or {id: card name}.
                    if (target is Hashtable)
                    {
                        foreach (DictionaryEntry entry in (Hashtable)target)
                            return ToServer(code, target, entry.Key, entry.Value);
                    }
                    return ToServer(code, target, target as string, null);
                case (int)SETTING_MSG.MSG_SET_MOVE_SPACE_REQ:
                    Hashtable move = (Hashtable)target;
                    return ToServer(code, move["DESTINATIONCARDNAME"], move["DEVICEGUID"], move["SOURCECARDNAME"]);
                case (int)SETTING_MSG.MSG_GET_SYNC_SIZE_REQ:
                    // The UI sends {frame id: the channels chosen}; the server reads the frame from
                    // wParam and {channels: general settings}, the settings it was last sent.
                    foreach (DictionaryEntry entry in (Hashtable)target)
                    {
                        Hashtable sync = new Hashtable();
                        sync.Add(entry.Value, ServerDataTable[(int)SETTING_MSG.MSG_SET_GENERAL_SETTING_REQ]);
                        ToServer(code, sync, entry.Key, null);
                    }
                    return 0;
                case SettingMsg.MSG_MODIFY_DEVICE_INFO:
                case (int)DEVICE_MSG.DEVICE_INFO_SET:
                    // A frame renamed, or its library moved to another card (the devices page's
                    // 32814): the server renames it or moves it on the frame, the control center
                    // keeps the name in the settings (and tells the UI).
                    code = (int)DEVICE_MSG.DEVICE_INFO_SET;
                    ToServer(code, target, null, null);
                    return ControlCenter.SendMsg(code, target, DFWinMsg.FROM_UI, DFWinMsg.FROM_UI, null, null);
                default:
                    return ControlCenter.SendMsg(code, target, DFWinMsg.FROM_UI, DFWinMsg.FROM_UI, null, null);
            }
        }

        /// <summary>
        /// A message of the control center or the server, routed by its receiver (to): the control
        /// center, the server, this hub (the UI gets it, the server too when the control center
        /// sends it), or a frame's key. Everything else is for the UI. The control center
        /// answers to the from and to of the request, so what it gets names the sender in both;
        /// for the server (the frames' requests and settings) that is the task manager, whose
        /// requests the control center knows by that name.
        /// </summary>
        private int SendMsgEx(object cmd, object target, object from, object to, object param1, object param2)
        {
            int code = Convert.ToInt32(cmd);
            if (to is string)
            {
                // A frame's request comes from the server; the control center answers the task
                // manager, and its answer, addressed to the same frame, goes back to the server.
                if (Module(from) == ModuleList.DigitalFrame_Server)
                {
                    return ControlCenter.SendMsg(code, target, DFWinMsg.DFTaskMgr, to, param1, param2);
                }
                return ToServer(code, target, to, param1);
            }
            switch (Module(to))
            {
                case ModuleList.DigitalFrame_ControlCenter:
                    object sender = Module(from) == ModuleList.DigitalFrame_Server ? DFWinMsg.DFTaskMgr : (Module(from) ?? from);
                    return ControlCenter.SendMsg(code, target, sender, sender, param1, param2);
                case ModuleList.DigitalFrame_Server:
                    return ToServer(code, target, param1, param2);
                case DFWinMsg.DFTaskMgr:
                    // A frame's key (its key message, the frame's photo number in param1) goes to
                    // the control center's case for it, and a pause or play to the UI as well, as
                    // the control center tells it its own.
                    if (code == UIActionMsg.MSG_KEY_EVENT)
                    {
                        int command = KeyCommand(Convert.ToInt32(target));
                        if (command == UIActionMsg.MSG_STOP_NEXT_PHOTO || command == UIActionMsg.MSG_CONTINUE_NEXT_PHOTO)
                            ToUI(command, null);
                        return ControlCenter.SendMsg(command, null, DFWinMsg.DFTaskMgr, DFWinMsg.DFTaskMgr, param1, null);
                    }
                    // A frame unpaired (the control center drops it from the paired frames) or
                    // turned (it sends the picture again): the control center's case for it.
                    if (code == (int)DEVICE_MSG.DEVICE_DISCONNECT_DFMC_REQ || code == (int)DEVICE_MSG.DEVICE_ANGLE_RES)
                        return ControlCenter.SendMsg(code, target, DFWinMsg.DFTaskMgr, DFWinMsg.DFTaskMgr, param1, param2);
                    // The server's own news (it names the UI as sender) is not sent back to it:
                    // several of its handlers pass on the number they handle. Some carry their
                    // data in param1 (a sync's error table).
                    if (Module(from) == ModuleList.DigitalFrame_ControlCenter)
                        ToServer(code, target, param1, param2);
                    return ToUI(code, target ?? param1);
                default:
                    return ToUI(code, target);
            }
        }

        /// <summary>
        /// The control center's command for a frame's key: next, previous, pause and play; 0 (no
        /// case) for the others.
        /// </summary>
        private static int KeyCommand(int key)
        {
            if (key == KeyEvent.WM_KEY_NEXT)
                return UIActionMsg.MGS_HDD_MOVE_NEXT;
            if (key == KeyEvent.WM_KEY_PRE)
                return UIActionMsg.MGS_HDD_MOVE_PREVIOUS;
            if (key == KeyEvent.WM_KEY_PAUSE)
                return UIActionMsg.MSG_STOP_NEXT_PHOTO;
            if (key == KeyEvent.WM_KEY_PLAY)
                return UIActionMsg.MSG_CONTINUE_NEXT_PHOTO;
            return 0;
        }

        /// <summary>What the server asks for with a message: the data last sent with it.</summary>
        private object ServerData(int msg)
        {
            return ServerDataTable[msg];
        }

        private int ToUI(int code, object target)
        {
            SendMsgDelegate ui = ipvWPF;
            return ui == null ? 0 : ui(code, target);
        }

        /// <summary>
        /// Sends msg to the server's window and waits for it. The data stays for ServerData; text
        /// parameters travel as native strings in wParam and lParam, numbers as they are.
        /// </summary>
        private int ToServer(int msg, object target, object wParam, object lParam)
        {
            ServerDataTable[msg] = target;
            IntPtr w = Param(wParam);
            IntPtr l = Param(lParam);
            try
            {
                return SendMessage(ServerHandle, msg, w, l).ToInt32();
            }
            finally
            {
                if (wParam is string) Marshal.FreeHGlobal(w);
                if (lParam is string) Marshal.FreeHGlobal(l);
            }
        }

        private static IntPtr Param(object value)
        {
            if (value is string)
                return Marshal.StringToHGlobalAuto((string)value);
            if (value is int || value is uint)
                return new IntPtr(Convert.ToInt64(value));
            return IntPtr.Zero;
        }

        /// <summary>A module id given as int or UInt32, or null for anything else.</summary>
        private static int? Module(object id)
        {
            if (id is int || id is uint)
                return Convert.ToInt32(id);
            return null;
        }
    }
}
