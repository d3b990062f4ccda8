using System;
using System.Windows.Media.Imaging;

namespace EvtaTix
{
    /// <summary>The four layouts of the player, in the order the mode button steps through.</summary>
    public enum DisplayMode
    {
        Mode1,
        Mode2,
        Mode3,
        Mode4,
    }

    public enum RepeatMode
    {
        RepeatAllChannels,
        RepeatCurrentChannel,
    }

    public enum ScreenMode
    {
        LandScape,
        Portrait,
    }

    /// <summary>The slide-in state of the player's control and box panels.</summary>
    public enum PanelState
    {
        Opening,
        Opened,
        Closing,
        Closed,
    }

    public enum CustomCanvasState
    {
        Normal,
        Minimized,
        Resizing,
    }

    public partial class PlayerWindow
    {
        /// <summary>SetWindowPos flags (the box and control panel windows pass them).</summary>
        public enum SetWindowPosFlag : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOACTIVATE = 0x0010,
            SWP_SHOWWINDOW = 0x0040,
        }
    }

    /// <summary>The player's button pictures, Images/Player/&lt;name&gt;.bmp in this assembly.</summary>
    public static class Utility
    {
        public static BitmapImage LoadIcon(string uriString)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(uriString);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }

        private static BitmapImage Icon(string iconBase)
        {
            return LoadIcon("pack://application:,,,/" + typeof(Utility).Assembly.GetName().Name + ";component/Images/Player/" + iconBase + ".bmp");
        }

        /// <summary>One picture for every state of the box (normal, pressed, mouse over).</summary>
        public static void SetupButton(CustomBox box, string iconBase)
        {
            BitmapImage icon = Icon(iconBase);
            box.BigClickImage = icon;
            box.MouseOverImage = icon;
            box.BigImage = icon;
        }

        /// <summary>One picture for the button in both sizes, pressed or not.</summary>
        public static void SetupButton(CustomButton button, string iconBase)
        {
            BitmapImage icon = Icon(iconBase);
            button.SmallBitmap = icon;
            button.SmallClickBitmap = icon;
            button.BigBitmap = icon;
            button.BigClickBitmap = icon;
            button.UpdateTemplate();
        }
    }
}
