/*
 * Declares a two-value timer run state and per-slide interval choices.
 */
namespace EvtaTix
{
    public enum TimerState
    {
        Stopped,
        Running
    }

    public enum TimerPerSlide
    {
        /// <summary>
        /// Explicit values run from 0 to 7, shortest interval to longest.
        /// </summary>
        ThreeSec = 0,
        FiveSec = 1,
        TenSec = 2,
        ThirtySec = 3,
        OneMin = 4,
        TenMin = 5,
        OneHour = 6,
        OneDay = 7
    }
}
