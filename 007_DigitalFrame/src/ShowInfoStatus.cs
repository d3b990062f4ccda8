namespace DigitalFrame
{
    /// <summary>
    /// 显示窗体状态类，主要用于程序的指示信息的显示与隐藏
    /// </summary>
    public class ShowInfoStatus
    {
        //显示状态执值常量
        //*************无状态时显示公告**************//
        public const int SHOW_NONE = 0x00; // 0x00000000

        //*************在首页显示频道状态**************//
        public const int SHOW_CHANNEL_INFO = 1;  // 0x00000001
        /// <summary>
        /// Every constant is a single distinct bit, so flags are combined with | and never overlap.
        /// The shift count in each IS_ method must equal that bit's position, so a new or moved
        /// constant needs its check updated to match.
        /// </summary>
        public const int SHOW_CHANNEL_ALBUM_INFO = 2;  // 0x00000002
        //*************在照片浏览页显示**************//
        public const int SHOW_PHOTO_INFO_BOTTOM = 4;  // 0x00000004
        public const int SHOW_PHOTO_INFO_LEFT = 8;  // 0x00000008
        public const int SHOW_HIDE = 16; //0x00000010
        public const int SHOW_SAVE = 32; //0x00000020
        public const int SHOW_READING = 64; //0x00000040
        public const int SHOW_REFREASH = 128; //0x00000080
        public const int SHOW_GOTO = 256; //0x00000100
        public const int SHOW_PLAY = 512; // 0x00000200
        public const int SHOW_PAUSE = 1024;// 0x00000400
        //********************提示信息************************//
        public const int SHOW_NO_SETTING_CHANNEL = 2048;// 0x00000800
        public const int SHOW_NO_CHOOSED_CHANNEL = 4096; // 0x00001000
        public const int SHOW_NO_CONNECTION = 8192; // 0x00002000
        public const int SHOW_CONNECTION_TIMEOUT = 16384; // 0x00004000
        /// <summary>
        /// The hint bits jump from bit 14 to bits 28, 29 and 30, above the layout bits 16 to 26.
        /// Bits 27 and 31 have no constant; bit 15 is SHOW_CHANGE_LAYOUT below.
        /// </summary>
        public const int SHOW_NO_ALBUM = 0x10000000;// 0x10000000 
        public const int SHOW_NO_PHOTO = 0x20000000; // 0x20000000
        public const int SHOW_NO_SPECIFY_CHANNEL = 0x40000000; // 0x40000000

        //主界面布局模式
        //*****************主界面布局********************//
        public const int SHOW_NORMAL_LAYOUT = 65536;// 0x00010000
        public const int SHOW_SUBTITLE_LAYOUT = 131072;// 0x00020000;
        public const int SHOW_BROWSE_LAYOUT = 262144;// 0x00040000
        public const int SHOW_SINGLEBROWSE_LAYOUT = 524288;// 0x00080000;
        public const int SHOW_RSSNORMAL_LAYOUT = 1048576;// 0x00100000
        public const int SHOW_RSSSUBTITLE_LAYOUT = 2097152;// 0x00200000;
        public const int SHOW_RSSBROWSE_LAYOUT = 4194304;// 0x00400000
        public const int SHOW_RSSSINGLEBROWSE_LAYOUT = 8388608;// 0x00800000;
        //*******************模式5*********************//
        public const int SHOW_MODE2_LAYOUT = 16777216;// 0x01000000
        /// <summary>
        /// No hex comment is given here: 33554432 is 0x02000000 (bit 25) and 67108864 on the next
        /// line is 0x04000000 (bit 26). These match the shifts in IS_SHOW_MODE3_LAYOUT and
        /// IS_SHOW_MODE4_LAYOUT.
        /// </summary>
        public const int SHOW_MODE3_LAYOUT = 33554432;
        public const int SHOW_MODE4_LAYOUT = 67108864;
        // The names the control center gives the same bits: the four modes' layouts, the play and
        // pause state, the save message, and an album with no photo (as NoPictureCanPlay).
        public const int SHOW_MODE1_LAYOUT_NORMAL = SHOW_NORMAL_LAYOUT;
        public const int SHOW_MODE2_LAYOUT_1X1 = SHOW_MODE2_LAYOUT;
        public const int SHOW_MODE3_LAYOUT_1X2 = SHOW_MODE3_LAYOUT;
        public const int SHOW_MODE4_LAYOUT_HORIZONTAL = SHOW_MODE4_LAYOUT;
        public const int SHOW_PLAY_PROGRESSBAR = SHOW_PLAY;
        public const int SHOW_PAUSE_PROGRESSBAR = SHOW_PAUSE;
        public const int SHOW_SAVE_IMAGE_SUCCESS = SHOW_SAVE;
        public const int SHOW_ALL_EMPTY_ALBUM = SHOW_NO_PHOTO;
        public const int SHOW_CHANGE_LAYOUT = 0x00008000;
     
        #region 单件实现
        /// <summary>
        /// Created on first read of Instance and kept for the rest of the process. The class holds
        /// no fields besides this one, so every check depends only on its argument.
        /// </summary>
        private static ShowInfoStatus _instance;

        /// <summary>
        /// The IS_ methods are instance methods, so callers reach them through this property.
        /// </summary>
        public static ShowInfoStatus Instance
        {
            get
            {
                // There is no lock around this check.
                if (_instance == null)
                {
                    _instance = new ShowInfoStatus();
                }
                return _instance;
            }
        }
        #endregion

        #region 状态规划

        /// <summary>
        /// 判断是否全部为空，也说说说显示公告信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NONE(int status)
        {
            // Only an exact zero counts as "none". Any set bit, including a layout bit on its own,
            // makes this false.
            if (status == SHOW_NONE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否显示频道信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_CHANNEL_INFO(int status)
        {
            // Each check moves its flag's bit down to bit 0 and masks off everything else, so
            // other flags set in the same value never affect the result. For example, status 0x204
            // (PHOTO_INFO_BOTTOM | PLAY) gives 0x204 >> 9 = 1, so IS_SHOW_PLAY is true, and 0x204
            // >> 10 = 0, so IS_SHOW_PAUSE is false.
            if (((status >> 0) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否显示频道图集信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_CHANNEL_ALBUM_INFO(int status)
        {
            if (((status >> 1) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示照片底部信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_PHOTO_INFO_BOTTOM(int status)
        {
            if (((status >> 2) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示照片窗体左侧信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_PHOTO_INFO_LEFT(int status)
        {
            if (((status >> 3) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示图标隐藏 (照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_HIDE(int status)
        {
            if (((status >> 4) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示图标图片保存(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_SAVE(int status)
        {
            if (((status >> 5) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示图标图片正在读取(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_READING(int status)
        {
            if (((status >> 6) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示图片图标状态栏频道刷新（照片浏览）
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_REFREASH(int status)
        {
            if (((status >> 7) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示切换图标跳转(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_GOTO(int status)
        {
            if (((status >> 8) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示切换图标播放(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_PLAY(int status)
        {
            if (((status >> 9) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示切换图标暂停(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_PAUSE(int status)
        {
            if (((status >> 10) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示未设置频道的提示信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NO_SETTING_CHANNEL(int status)
        {
            if (((status >> 11) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示未选择频道的提示信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NO_CHOOSED_CHANNEL(int status)
        {
            if (((status >> 12) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示无法连接网络的提示信息
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NO_CONNECTION(int status)
        {
            if (((status >> 13) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示无法连接服务器的提示
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_CONNECTION_TIMEOUT(int status)
        {
            if (((status >> 14) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断无图集的提示(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NO_ALBUM(int status)
        {
            // Right shift of an int is arithmetic, but the largest shift used is 30 and the & 1
            // mask keeps only one bit. A negative status, with bit 31 set, therefore still gives
            // the right answer for every check.
            if (((status >> 28) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断无图片的提示(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NO_PHOTO(int status)
        {
            if (((status >> 29) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断没有指定频道的提示信息(照片浏览)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NO_SPECIFY_CHANNEL(int status)
        {
            // Bit 30 (0x40000000) is the highest flag in use. Shifting by 30 leaves bit 31 as the
            // sign bit, and the mask discards it.
            if (((status >> 30) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示为普通布局(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_NORMAL_LAYOUT(int status)
        {
            // The shift count here is SHOW_HIDE, whose value 16 happens to be the bit position of
            // SHOW_NORMAL_LAYOUT (0x00010000 = 1 << 16). Changing SHOW_HIDE would silently change
            // which bit this method tests.
            if (((status >> SHOW_HIDE) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示为带字幕布局(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_SUBTITLE_LAYOUT(int status)
        {
            if (((status >> 17) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示为相册模式(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_BROWSE_LAYOUT(int status)
        {
            if (((status >> 18) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示为单张浏览模式(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_SINGLEBROWSE_LAYOUT(int status)
        {
            if (((status >> 19) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断显示为普通Rss布局(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_RSSNORMAL_LAYOUT(int status)
        {
            if (((status >> 20) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断显示为带字幕Rss布局(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_RSSSUBTITLE_LAYOUT(int status)
        {
            if (((status >> 21) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断显示为RSS频道相册模式(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_RSSBROWSE_LAYOUT(int status)
        {
            if (((status >> 22) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断显示为RSS频道单张浏览模式(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_RSSSINGLEBROWSE_LAYOUT(int status)
        {
            if (((status >> 23) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 判断显示模式2(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_MODE2_LAYOUT(int status)
        {
            // MODE2 to MODE4 take bits 24 to 26, directly after the RSS layouts at bits 20 to 23.
            if (((status >> 24) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示模式3(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_MODE3_LAYOUT(int status)
        {
            if (((status >> 25) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断显示模式4(主界面)
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IS_SHOW_MODE4_LAYOUT(int status)
        {
            if (((status >> 26) & 0x00000001) == 0x00000001)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
