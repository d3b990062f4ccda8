/*
 * Provides named integer codes for modes, events, errors, pairing states and function keys as
 * public instance fields, reached through one shared instance that Instance creates on first read
 * and reuses afterwards. The fields are neither static nor readonly, so an assignment through
 * Instance changes the value every later reader sees.
 */
namespace Provences
{
    public class ProvenceCMD
    {
      
        /// <summary>
        /// Mode codes run from 0 here through 7, continuing after the Instance property.
        /// </summary>
        public int MODE_LIST = 0;
        private static ProvenceCMD _instance; public static ProvenceCMD Instance
        {
            get { if (_instance == null) { _instance = new ProvenceCMD(); } return _instance; }
        }

        public int MODE_SLIDE = 1;
        public int MODE_THUMB = 2;
        public int MODE_F_SIZE = 3;
        public int MODE_SET_FILE_SYNC = 4;
        public int MODE_SET_TIME_SYNC = 5;
        public int MODE_PING = 6;
        public int MODE_SET_PACKET = 7;

        /// <summary>
        /// Event codes start at 1 and overlap the pairing-state values, so context decides which
        /// set a number belongs to.
        /// </summary>
        public int EVENT_DISCONNECT = (1);
        public int EVENT_REQUEST = (2);
        public int EVENT_KEY = (3);
        public  int EVENT_CARD_CHG = (4);
        public int EVENT_ROTATE = (5);

        /// <summary>
        /// Error codes are all negative, from -1 down to -11.
        /// </summary>
        public int PLERROR_INVALID_OS = (-1);
        public int PLERROR_INSUFFICIENT_BUFFER = (-2);
        public int PLERROR_EXECUTE_COMMAND = (-3);
        public int PLERROR_TIMEOUT = (-4);
        public int PLERROR_INVALID_PARAMETER = (-5);
        public int PLERROR_DEVICE_STATE = (-6);
        public int PLERROR_INVALID_CHIP = (-7);
        public int PLERROR_SINGLE_PARTITION = (-8);
        public int PLERROR_WRITE_PROTECT = (-9);
        public int PLERROR_INVALID_DRIVE = (-10);
        public int PLERROR_LOAD_LIBRARY = (-11);

        public int PS_UNPAIR = (1);
        public int PS_MATCH = (2);
        public int PS_UNMATCH = (3);
        public int PS_PAIRING = (4);

        /// <summary>
        /// Slide keys use 2 to 4 and sync keys 6 to 8.
        /// </summary>
        public int FKEY_SLIDE_PAUSE = (2);
        public int FKEY_SLIDE_RESUME = (3);
        public int FKEY_SLIDE_STOP = (4);
        public int FKEY_SYNC_PAUSE = (6);
        public int FKEY_SYNC_RESUME = (7);
        public int FKEY_SYNC_STOP = (8);


    }
}
