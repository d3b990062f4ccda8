namespace DigitalFrameServer
{
    public class DataConstant
    {
        /// <summary>
        /// The status codes the control center (007) hands to changepic(int, string): its
        /// ShowInfoStatus bits, which its own SetShowMode switches on too. ABOUT and ABOUT_HIDE
        /// take bits that no ShowInfoStatus constant uses; 007 never sends them.
        /// </summary>
        public enum ShowInfoStatusData
        {
            NORMAL = 0,
            HIDE = 16,                  // SHOW_HIDE
            SAVE = 32,                  // SHOW_SAVE
            PHOTO_NAME = 64,            // SHOW_READING
            REFRESH = 128,              // SHOW_REFREASH
            GOTO = 256,                 // SHOW_GOTO
            NO_SETTING = 2048,          // SHOW_NO_SETTING_CHANNEL
            NO_CHOOSED_CHANNEL = 4096,  // SHOW_NO_CHOOSED_CHANNEL
            NO_CONNECTION = 8192,       // SHOW_NO_CONNECTION
            TIMEOUT = 16384,            // SHOW_CONNECTION_TIMEOUT
            ABOUT = 0x8000,
            ABOUT_HIDE = 0x08000000,
            SHOW_NO_ALBUM = 0x10000000,
            SHOW_NO_PHOTO = 0x20000000,
            NO_SUCH_CHANNEL = 0x40000000, // SHOW_NO_SPECIFY_CHANNEL
        }
    }
}
