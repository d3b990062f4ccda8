/*
 * Defines layout mode flags as integer constants, together with a lazily created shared instance.
 * The constants carry all the values, and the instance holds no state of its own.
 */
namespace DigitalFrame.StructureDefine
{
    public class ImageLayoutMode
    {
        private static ImageLayoutMode _instance;

        /// <summary>
        /// Each constant is a different single bit, from 0x00010000 up to 0x00800000, so no two
        /// values overlap.
        /// </summary>
        public const int SHOW_NORMAL_LAYOUT = 0x00010000;
        public const int SHOW_SUBTITLE_LAYOUT = 0x00020000;
        public const int SHOW_BROWSE_LAYOUT = 0x00040000;
        public const int SHOW_SINGLEBROWSE_LAYOUT = 0x00080000;
        public const int SHOW_RSSNORMAL_LAYOUT = 0x00100000;
        public const int SHOW_RSSSUBTITLE_LAYOUT = 0x00200000;
        public const int SHOW_RSSBROWSE_LAYOUT = 0x00400000;
        public const int SHOW_RSSSINGLEBROWSE_LAYOUT = 0x00800000;

        /// <summary>
        /// Creates the shared instance on first read and then keeps returning it. The public
        /// constructor still allows other instances to be made.
        /// </summary>
        public static ImageLayoutMode Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ImageLayoutMode();
                }

                return _instance;
            }
        }

        public ImageLayoutMode()
        {
        }

    }
}
