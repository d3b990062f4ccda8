/*
 * Integer status codes for per-device sync threads; SyncThread acts on the pause and cancel
 * values.
 */
namespace DigitalFrameServer
{
    public class SyncThreadStatus
    {
        public const int Thread_PLAY = 0;
        public const int Thread_PAUSE = 1;
        public const int Thread_CANCEL = 2;

        public SyncThreadStatus()
        {

        }
    }
}
