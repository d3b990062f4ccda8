using DigitalFrame.MessageDefine;

namespace DigitalFrame.PluginInterface
{
    /// <summary>
    /// Result codes of the plug-ins. They are compared with plain ints (and with the literals
    /// 33024... that other plug-ins and the host use), so they are int constants, numbered as
    /// ErrorMsg: SUCCESS is the only code the host and the plug-ins take as success.
    /// </summary>
    public class ERRORCODE
    {
        public const int SUCCESS = ErrorMsg.MSG_OK;
        /// <summary>
        /// A service call that failed (015 returns it when its requests throw; its windows show the
        /// connection warning for 33026).
        /// </summary>
        public const int ERROR_GENERAL = ErrorMsg.MSG_CONNECTION_FAIL;
        /// <summary>
        /// Nothing found (no channel, no photo); 015's account page shows "Error" for 33028.
        /// </summary>
        public const int NOTFOUND_ERROR = ErrorMsg.MSG_UNSUPPORT_PHOTOWEB;
        /// <summary>
        /// The photo folder cannot be created: the code 014 and 019 return from CheckDirectory.
        /// </summary>
        public const int ERROR_NOACCESS = ErrorMsg.MSG_CREATE_FOLDER_FAIL;
    }

    /// <summary>
    /// Rotation in degrees clockwise, as the host passes it to ProcessPhoto (up, right, down, left).
    /// </summary>
    public enum ANGLE
    {
        U = 0,
        R = 90,
        D = 180,
        L = 270
    }
}
