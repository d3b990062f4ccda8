namespace DigitalFrame.MessageDefine
{
    /// <summary>
    /// Key definitions of the frames. Provences compares these with the mode byte of a key
    /// event's ItemHead. 0 is left out: a handler pass that carries no key keeps mode 0 and
    /// must match no mode.
    /// </summary>
    public class KeyDef
    {
        public enum KEY_MODE
        {
            MODE_VIEWER = 1,
            MODE_QUICKKEY = 2,
            MODE_SETTING = 3,
            MODE_SLIDESHOW = 4,
            MODE_EDITOR = 5,
            MODE_SETTIME = 6,
        }
    }
}
