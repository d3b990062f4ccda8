using DigitalFrame.MessageDefine;

namespace PicasaPlugin
{
    /// <summary>
    /// PlugIn's result codes, numbered as ErrorMsg: NOERROR is the only code the host and the
    /// pages take as success. The pages compare CheckValid's result with these numbers
    /// (My_Login: 33026 connection, 33030 login; Keyword_Input: 33025 no photo for the keyword).
    /// </summary>
    public enum DFPLUGININFOR
    {
        NOERROR = ErrorMsg.MSG_OK,
        R_FEED_NULL = ErrorMsg.MSG_FALSE,
        ERROR_NETWORK_PROBLEM = ErrorMsg.MSG_CONNECTION_FAIL,
        R_CHANNEL_NULL = ErrorMsg.MSG_UNSUPPORT_PHOTOWEB,
        ERROR_DIRECTORY_FAIL = ErrorMsg.MSG_CREATE_FOLDER_FAIL,
        ERROR_LOGIN_FAILED = ErrorMsg.MSG_LOGIN_FAIL
    }

    /// <summary>
    /// CheckValid's results as My_Modify names them.
    /// </summary>
    public enum PicasaErrorCode
    {
        ALBUMCORRECT = DFPLUGININFOR.NOERROR,
        CONNECTFAIL = DFPLUGININFOR.ERROR_NETWORK_PROBLEM,
        NOTFOUND = DFPLUGININFOR.R_CHANNEL_NULL,
        AUTHFAIL = DFPLUGININFOR.ERROR_LOGIN_FAILED
    }
}
