/*
 * Declares an abstract base class whose subclasses must implement message sending.
 */
namespace DigitalFrame.Base
{
    public abstract class DFBase
    {
        /// <summary>
        /// Both arguments are plain objects, and each subclass decides what the returned int means.
        /// </summary>
        public abstract int SendMsg(object cmd, object target);
    }
}
