/*
 * Result codes, event kinds and pairing states, where success is zero and each failure has its own
 * negative number.
 */
namespace Provences
{
    public enum Error
    {
        PLERROR_SUCCESS = 0,
        PLERROR_INVALID_OS = -1,
        PLERROR_INSUFFICIENT_BUFFER = -2,
        PLERROR_EXECUTE_COMMAND = -3,
        PLERROR_TIMEOUT = -4,
        PLERROR_INVALID_PARAMETER = -5,
        PLERROR_DEVICE_STATE = -6,
        PLERROR_INVALID_CHIP = -7,
        PLERROR_SINGLE_PARTITION = -8,// not partitioned.
        PLERROR_WRITE_PROTECT = -9,
        PLERROR_INVALID_DRIVE = -10, // no such device such address
        PLERROR_LOAD_LIBRARY = -11,
        PLERROR_INVALID_STATE = -12, //occurs when writing and stopping. 
        PLERROR_DISK_READONLY = -13,
        PLERROR_DISK_FULL = -14,
        PLERROR_DISK_INTERNAL_ERROR = -15
    };

    /// <summary>
    /// Values start at 1, so a default zero value names no event.
    /// </summary>
    public enum ProvenceEvent
    {
        EVENT_DISCONNECT = 1,
        EVENT_REQUEST = 2,
        EVENT_KEY = 3,
        EVENT_CARD_CHG = 4,
        EVENT_ROTATE = 5
    };


    /// <summary>
    /// UNPAIR is zero, so a default value reads as unpaired; the others count up implicitly to
    /// PAIRING = 3.
    /// </summary>
    public enum Pair_Status
    {
        UNPAIR = 0,
        MATCH,
        UNMATCH,
        PAIRING,
    }
}
