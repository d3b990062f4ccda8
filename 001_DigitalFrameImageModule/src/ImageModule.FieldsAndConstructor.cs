/*
 * Holds the state of a WPF photo-frame control. Its fields cover three image areas, each with its
 * own source path, transition duration and animation-controller dictionaries, plus the settings
 * and host labels for several text overlays, the menu panels and one set of layout grids per
 * display mode. The private constructor styles the fog label, the menu title and the browser
 * comment label, then calls _InitMenu and _LoadLayout in that order. _LoadMessage turns Message
 * into a GDI+ bitmap, adds a glow, draws the result into a DrawingVisual, and makes it the
 * background of a new label that becomes _fog's content.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        #region General Property
        /// <summary>
        /// Layout angle kept as a string; _LoadMessage compares it with "90" to decide whether the
        /// message bitmap is drawn with width and height swapped.
        /// </summary>
        private string _layoutangle = "0";
        private string _sourcePath = string.Empty;
        private double _transitionDuration = 1;
        /// <summary>
        /// Running clocks of the first image area, keyed by the animated object, so each transition
        /// or rotation can be found and controlled later.
        /// </summary>
        private Dictionary<Animatable, ClockController> _transitionAnimControllers = new Dictionary<Animatable, ClockController>();
        private Dictionary<DoubleAnimation, ClockController> _rotationAnimControllers = new Dictionary<DoubleAnimation, ClockController>();
        /// <summary>
        /// Defaults to 800x480, the same size as _outputSize.
        /// </summary>
        private System.Windows.Size imagesize = new System.Windows.Size(800, 480);

        /// <summary>
        /// Second image area: same field kinds as the first, with its own controller dictionaries
        /// so its animations are tracked apart from the first area's.
        /// </summary>
        private string _sourcePath2 = string.Empty;
        private double _transitionDuration2 = 1;
        private Dictionary<Animatable, ClockController> _transitionAnimControllers2 = new Dictionary<Animatable, ClockController>();
        private Dictionary<DoubleAnimation, ClockController> _rotationAnimControllers2 = new Dictionary<DoubleAnimation, ClockController>();

        /// <summary>
        /// Third image area, set up like the second.
        /// </summary>
        private string _sourcePath3 = string.Empty;
        private double _transitionDuration3 = 1;
        private Dictionary<Animatable, ClockController> _transitionAnimControllers3 = new Dictionary<Animatable, ClockController>();
        private Dictionary<DoubleAnimation, ClockController> _rotationAnimControllers3 = new Dictionary<DoubleAnimation, ClockController>();
        #endregion General Property

        #region Display
        /// <summary>
        /// Root Viewbox, which scales its single child to the space it is given.
        /// </summary>
        private Viewbox _rootDisplay = new Viewbox();
        private Grid _container = new Grid();
        private Grid _ImageContainer = new Grid();
        private Grid _ImageContainer2 = new Grid();
        private Grid _ImageContainer3 = new Grid();
        private Grid _TDContainer = new Grid();
        private Grid _INAContainer = new Grid();
        /// <summary>
        /// Main output size, 800x480 by default; _LoadMessage uses OutputSize to size both the
        /// message bitmap and its layout rectangle.
        /// </summary>
        private System.Windows.Size _outputSize = new System.Windows.Size(800, 480);
        /// <summary>
        /// The second and third output sizes start at a 10x10 placeholder rather than at the main
        /// output size.
        /// </summary>
        private System.Windows.Size _outputSize2 = new System.Windows.Size(10, 10);
        private System.Windows.Size _outputSize3 = new System.Windows.Size(10, 10);
        /// <summary>
        /// Background brushes for the three areas start transparent.
        /// </summary>
        private System.Windows.Media.Brush _bgBrush = System.Windows.Media.Brushes.Transparent;
        private System.Windows.Media.Brush _bgBrush2 = System.Windows.Media.Brushes.Transparent;
        private System.Windows.Media.Brush _bgBrush3 = System.Windows.Media.Brushes.Transparent;
        #endregion Display

        #region ChannelIndex
        /// <summary>
        /// Channel-index overlay: the text with its GDI+ font and color, its glow color and its
        /// animation timing.
        /// </summary>
        private string _chIndexText = string.Empty;
        private System.Drawing.Font _chIndexFont = new System.Drawing.Font("Arial", 20);
        private System.Drawing.Color _chIndexColor = System.Drawing.Color.White;
        private System.Windows.Media.Color _chIndexGlowColor = Colors.DarkGray;
        private double _chIndexDurationPerLine = 3.0D;
        /// <summary>
        /// -1 here, while most other overlays use 1; for the message, _LoadMessage reads -1 as
        /// "show as many lines as there are layout rectangles".
        /// </summary>
        private int _chIndexLinesShownOnce = -1;
        private System.Windows.Media.Animation.RepeatBehavior _chIndexRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        private Label _chIndex = new Label();
        /// <summary>
        /// Clocks of the channel-index animations, kept apart from the other overlays' clocks.
        /// </summary>
        private Dictionary<Animatable, ClockController> _chIndexAnimControllers = new Dictionary<Animatable, ClockController>();
        #endregion ChannelIndex

        #region Description
        private string _descriptionText = string.Empty;
        /// <summary>
        /// GraphicsUnit.World makes the size 20 a value in world units rather than in points.
        /// </summary>
        private System.Drawing.Font _descriptionFont = new System.Drawing.Font(new System.Drawing.FontFamily("Arial"), 20, System.Drawing.FontStyle.Bold, GraphicsUnit.World);
        private System.Drawing.Color _descriptionFgColor = System.Drawing.Color.White;
        private System.Windows.Media.Color _descriptionGlowColor = Colors.DarkGray;
        private double _descriptionDurationPerLine = 5.0D;
        private int _descriptionLinesShownOnce = 1;
        private System.Windows.Media.Animation.RepeatBehavior _descriptionRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        private Label _description = new Label();
        private Dictionary<Animatable, ClockController> _descriptionAnimControllers = new Dictionary<Animatable, ClockController>();

        /// <summary>
        /// Uninitialized, so it stays at the struct default of 0x0 until it is assigned.
        /// </summary>
        private System.Drawing.Size _descriptionSize;
        #endregion Description

        #region Avatar
        /// <summary>
        /// Avatar host grid and the path of the avatar image.
        /// </summary>
        private Grid _AvatarGrid = new Grid();
        private string _Avatarpath = string.Empty;
        #endregion Avatar

        #region EXIFTime
        private string _eXIFTimeText = string.Empty;
        /// <summary>
        /// EXIF time overlay, using an 18-unit bold font, slightly smaller than the 20 used by most
        /// other overlays.
        /// </summary>
        private System.Drawing.Font _eXIFTimeFont = new System.Drawing.Font(new System.Drawing.FontFamily("Arial"), 18, System.Drawing.FontStyle.Bold, GraphicsUnit.World);
        private System.Drawing.Color _eXIFTimeColor = System.Drawing.Color.White;
        private System.Windows.Media.Color _eXIFTimeGlowColor = Colors.DarkGray;
        private double _eXIFTimeDurationPerLine = 3.0D;
        private int _eXIFTimeLinesShownOnce = 1;
        private System.Windows.Media.Animation.RepeatBehavior _eXIFTimeRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        private Label _eXIFTime = new Label();
        private Dictionary<Animatable, ClockController> _eXIFTimeAnimControllers = new Dictionary<Animatable, ClockController>();

        /// <summary>
        /// Starts at 0x0, like the other measured text sizes.
        /// </summary>
        private System.Drawing.Size _eXIFTimeSize;
        #endregion EXIFTime

        #region ChannelName
        private string _chNameText = string.Empty;
        /// <summary>
        /// Channel-name overlay, built from the same field pattern as the other text overlays.
        /// </summary>
        private System.Drawing.Font _chNameFont = new System.Drawing.Font(new System.Drawing.FontFamily("Arial"), 20, System.Drawing.FontStyle.Bold, GraphicsUnit.World);
        private System.Drawing.Color _chNameColor = System.Drawing.Color.White;
        private System.Windows.Media.Color _chNameGlowColor = Colors.DarkGray;
        private double _chNameDurationPerLine = 3.0D;
        private int _chNameLinesShownOnce = 1;
        private System.Windows.Media.Animation.RepeatBehavior _chNameRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        private Label _chName = new Label();
        private Dictionary<Animatable, ClockController> _chNameAnimControllers = new Dictionary<Animatable, ClockController>();

        private System.Drawing.Size _chnameSize;
        #endregion ChannelName

        #region Menu
        /// <summary>
        /// Menu state starts with no menu type.
        /// </summary>
        private MenuType _menuType = DigitalFrame.ImageModule.MenuType.None;
        /// <summary>
        /// Panels and labels from which the main, sub and browser menus are built.
        /// </summary>
        private StackPanel _currentMenu = new StackPanel();
        private Grid _menuHintPanel = new Grid();
        private Label _menuTitle = new Label();
        private StackPanel _mainMenuItemsPanel = new StackPanel();
        private StackPanel _subMenuItemsPanel = new StackPanel();
        private Grid _browserMenuItemsPanel = new Grid();
        private Label _browserMenuComment = new Label();
        private DockPanel _menuNavPanel = new DockPanel();
        private DockPanel _menuStatePanel = new DockPanel();
        /// <summary>
        /// Selection indices start at -1, which lies outside any valid item index.
        /// </summary>
        private int _selectedMainMenuItem = -1;
        private int _selectedSubMenuItem = -1;
        private int _selectedBrowserMenuItem = -1;
        /// <summary>
        /// Grid that hosts the menu.
        /// </summary>
        private Grid _menuGrid = new Grid();
        #endregion Menu

        #region PhotoIndicator
        private string _photoIndicatorText = string.Empty;
        /// <summary>
        /// Photo indicator overlay, using the same fields as the EXIF time overlay.
        /// </summary>
        private System.Drawing.Font _photoIndicatorFont = new System.Drawing.Font(new System.Drawing.FontFamily("Arial"), 18, System.Drawing.FontStyle.Bold, GraphicsUnit.World);
        private System.Drawing.Color _photoIndicatorColor = System.Drawing.Color.White;
        private System.Windows.Media.Color _photoIndicatorGlowColor = Colors.DarkGray;
        private double _photoIndicatorDurationPerLine = 3.0D;
        private int _photoIndicatorLinesShownOnce = 1;
        private System.Windows.Media.Animation.RepeatBehavior _photoIndicatorRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        private Label _photoIndicator = new Label();
        private Dictionary<Animatable, ClockController> _photoIndicatorAnimControllers = new Dictionary<Animatable, ClockController>();

        private System.Drawing.Size _photoIndicatorSize;
        #endregion PhotoIndicator

        #region Resource
        private string _resourceText = string.Empty;
        /// <summary>
        /// Resource overlay, with the same defaults as the channel name.
        /// </summary>
        private System.Drawing.Font _resourceFont = new System.Drawing.Font(new System.Drawing.FontFamily("Arial"), 20, System.Drawing.FontStyle.Bold, GraphicsUnit.World);
        private System.Drawing.Color _resourceColor = System.Drawing.Color.White;
        private System.Windows.Media.Color _resourceGlowColor = Colors.DarkGray;
        private double _resourceDurationPerLine = 3.0D;
        private int _resourceLinesShownOnce = 1;
        private System.Windows.Media.Animation.RepeatBehavior _resourceRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        private Label _resource = new Label();
        private Dictionary<Animatable, ClockController> _resourceAnimControllers = new Dictionary<Animatable, ClockController>();

        private System.Drawing.Size _resourceSize;
        #endregion Resource

        #region Message
        /// <summary>
        /// Message overlay rendered by _LoadMessage; it has no glow-color field, and the glow color
        /// is passed there as a fixed value.
        /// </summary>
        private string _message = string.Empty;
        private System.Drawing.Font _messageFont = new System.Drawing.Font(new System.Drawing.FontFamily("Arial"), 20, System.Drawing.FontStyle.Bold, GraphicsUnit.World);
        private System.Drawing.Color _messageColor = System.Drawing.Color.White;
        /// <summary>
        /// 30 seconds per line, much longer than the 3 to 5 used by the other overlays.
        /// </summary>
        private double _messageDurationPerLine = 30D;
        private int _messageLinesShownOnce = -1;
        /// <summary>
        /// A count of 1 makes the message animation play once, while the other overlays default to
        /// Forever.
        /// </summary>
        private System.Windows.Media.Animation.RepeatBehavior _messageRepeatBehavior = new System.Windows.Media.Animation.RepeatBehavior(1);
        #endregion Message

        //Fog fields
        private Label _fog = new Label();
        /// <summary>
        /// Clocks of the message animation; _LoadMessage hands this dictionary to the chosen text
        /// effect.
        /// </summary>
        private Dictionary<Animatable, ClockController> _messageAnimControllers = new Dictionary<Animatable, ClockController>();

        /// <summary>
        /// Message size, defaulting to 800x480.
        /// </summary>
        private System.Windows.Size _msgsize = new System.Windows.Size(800, 480);

        /// <summary>
        /// Private, so only code inside ImageModule can create an instance.
        /// </summary>
        private ImageModule()
        {
            // The fog label hosts the message label that _LoadMessage creates; with no padding and
            // centered content alignment, that label sits in the middle of _fog.
            _fog.Padding = new Thickness(0, 0, 0, 0);
            _fog.HorizontalContentAlignment = HorizontalAlignment.Center;
            _fog.VerticalContentAlignment = VerticalAlignment.Center;

            // Menu title styling: 22 high, 16-point white Arial, centered content.
            _menuTitle.Height = 22;
            _menuTitle.HorizontalContentAlignment = HorizontalAlignment.Center;
            _menuTitle.VerticalContentAlignment = VerticalAlignment.Center;
            _menuTitle.Padding = new Thickness(0, 0, 0, 0);
            _menuTitle.Foreground = System.Windows.Media.Brushes.White;
            _menuTitle.FontSize = 16;
            _menuTitle.FontFamily = new System.Windows.Media.FontFamily("Arial");
            _menuTitle.BorderBrush = System.Windows.Media.Brushes.Gray;

            // Browser comment label: 32 high, with 10 units of left padding and a transparent
            // background, so the text is inset over whatever lies behind it.
            _browserMenuComment.Height = 32;
            _browserMenuComment.VerticalContentAlignment = VerticalAlignment.Center;
            _browserMenuComment.Padding = new Thickness(10, 0, 0, 0);
            _browserMenuComment.FontSize = 15;
            _browserMenuComment.Background = System.Windows.Media.Brushes.Transparent;
            _browserMenuComment.Foreground = System.Windows.Media.Brushes.White;
            _browserMenuComment.Content = string.Empty;

            // Both labels are styled before _InitMenu and _LoadLayout run, so any use of them in
            // those calls already sees these settings.
            _InitMenu();
            _LoadLayout();
        }

        /// <summary>
        /// Rebuilds the message overlay. It renders the text to a bitmap, adds a glow, wraps the
        /// result in a DrawingVisual and uses that as the background of a fresh label, which
        /// replaces _fog's content.
        /// </summary>
        private void _LoadMessage()
        {
            // Runs before anything is rendered, including on the paths that later return early.
            FinishMessageTransition();
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour, so a width of 800.5 gives 800 and 801.5 gives 802.
            System.Drawing.Size size = new System.Drawing.Size(Convert.ToInt32(OutputSize.Width), Convert.ToInt32(OutputSize.Height));
            List<RectangleF> layout = null;
            Bitmap fogImage = null;
            switch (MessageEffect)
            {
                case TextTransitionEffect.MARQUEE:
                    // The marquee effect draws the text as a cascaded bitmap at the full output
                    // size.
                    fogImage = Text2CascadedBitmap(Message, size, MessageFont, MessageColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Center, out layout);
                    break;
                default:
                    // With _layoutangle "90" the bitmap is drawn with width and height swapped;
                    // for example, a 800x480 output gives a 480x800 bitmap.
                    if (_layoutangle == "90")
                    {
                        fogImage = Fog2Bitmap(Message, new System.Drawing.Size(size.Height, size.Width), MessageFont, MessageColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near);
                    }
                    else
                    {
                        fogImage = Fog2Bitmap(Message, new System.Drawing.Size(size.Width, size.Height), MessageFont, MessageColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near);
                    }
                    // This check reads LayoutAngle, not _layoutangle. Rotating the swapped 480x800
                    // bitmap by 90 degrees turns it back into 800x480.
                    if (LayoutAngle == "90")
                    {
                        try
                        {
                            fogImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        }
                        catch (Exception)
                        {
                            // If the rotation throws, the method returns at once, and _fog keeps
                            // its previous content.
                            return;
                        }
                        
                    }
                    break;
            }

            // The cast truncates, so a width of 800.7 gives 800 here, while the rounding above
            // gives 801.
            RectangleF originalLayout = new RectangleF(0, 0, (int)OutputSize.Width, (int)OutputSize.Height);
            
            // Whichever effect was chosen, layout ends up as this single rectangle, so
            // layout.Count is 1 from here on.
            layout = new List<RectangleF>();
            layout.Add(originalLayout);

            // A null bitmap ends the method before any glow is applied or any label is built.
            if (fogImage == null) return;
            // The glow color passed here is always DarkGray, and the layout angle goes with it.
            Bitmap glowBitmap = ApplyOuterGlowEffect(fogImage, Colors.DarkGray, LayoutAngle);

            try
            {
                if (glowBitmap == null) return;
                // -1 means one line per layout rectangle, which gives 1 here; a positive value is
                // used as it stands, so 3 gives 3.
                int linesShown = MessageLinesShownOnce == -1 ? layout.Count : MessageLinesShownOnce;
                DrawingVisual txtDV = new DrawingVisual();
                using (DrawingContext dc = txtDV.RenderOpen())
                {
                    // The glow bitmap is drawn at its own pixel size, starting at the visual's
                    // origin.
                    dc.DrawImage(Bitmap2BitmapSource(glowBitmap), new Rect(new System.Windows.Point(0, 0), new System.Windows.Size(glowBitmap.Width, glowBitmap.Height)));
                }

                // Chooses the brush builder from MessageEffect; any value other than SCROLL,
                // FADEIN or MARQUEE falls back to NoEffectText.
                TextEffectDelegate teDelegate;
                switch (MessageEffect)
                {
                    case TextTransitionEffect.SCROLL:
                        teDelegate = ScrollText;
                        break;
                    case TextTransitionEffect.FADEIN:
                        teDelegate = FadeText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        teDelegate = MarqueeText;
                        break;
                    default:
                        teDelegate = NoEffectText;
                        break;
                }

                Label lastfog = new Label();
                // In the 90-degree layout the label gets a plain VisualBrush sized to the rotated
                // bitmap, so the effect delegate is not called and no message animation starts.
                if (LayoutAngle == "90")
                {
                    lastfog.Background = new VisualBrush(txtDV);
                    lastfog.Width = fogImage.Width;
                    lastfog.Height = fogImage.Height;
                    lastfog.Padding = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    // Otherwise the label is linesShown layout rows tall; for example, with a
                    // 480-high output, 1 line gives 480 and 3 lines give 1440.
                    lastfog.Height = linesShown * layout[0].Height;
                    lastfog.Width = layout[0].Width;
                    // The delegate gets MessageLinesShownOnce as set, which may be -1, rather than
                    // linesShown, and it registers its clocks in _messageAnimControllers.
                    lastfog.Background = teDelegate(layout, txtDV, MessageDurationPerLine, MessageLinesShownOnce, MessageRepeatBehavior, _messageAnimControllers);
                }

                // The new label replaces whatever _fog held before.
                _fog.Content = lastfog;
            }
            finally
            {
                // The glow bitmap is disposed after Bitmap2BitmapSource has been called on it,
                // whether the try block ends normally or throws.
                if (glowBitmap != null) glowBitmap.Dispose();
            }
            // The source bitmap is disposed only after the try block ends normally.
            fogImage.Dispose();
                       
        }

        //TitleText
        #region Title
        private string _titleText = string.Empty;
        /// <summary>
        /// Main title overlay: GreenYellow text with a DarkGray glow and a -1 line count.
        /// </summary>
        private System.Drawing.Font _titleFont = new System.Drawing.Font("Arial", 20);
        private System.Drawing.Color _titleFgColor = System.Drawing.Color.GreenYellow;
        private System.Windows.Media.Color _titleGlowColor = Colors.DarkGray;
        private double _titleDurationPerLine = 5.0D;
        private int _titleLinesShownOnce = -1;
        private System.Windows.Media.Animation.RepeatBehavior _titleRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        Label _title = new Label();
        private Dictionary<Animatable, ClockController> _titleAnimControllers = new Dictionary<Animatable, ClockController>();

        private System.Drawing.Size _titleSize;
        #endregion Title

        #region TopAreaTitle
        /// <summary>
        /// Top-area title (suffix 3) has its own effect field defaulting to FADEIN and a black glow
        /// color.
        /// </summary>
        private string _titleText3 = string.Empty;
        private System.Drawing.Font _titleFont3 = new System.Drawing.Font("Arial", 20);
        private System.Drawing.Color _titleFgColor3 = System.Drawing.Color.GreenYellow;
        private System.Windows.Media.Color _titleGlowColor3 = Colors.Black;
        private TextTransitionEffect _titleEffect3 = TextTransitionEffect.FADEIN;
        private double _titleDurationPerLine3 = 5.0D;
        private int _titleLinesShownOnce3 = -1;
        private System.Windows.Media.Animation.RepeatBehavior _titleRepeatBehavior3 =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        Label _title3 = new Label();
        private Dictionary<Animatable, ClockController> _titleAnimControllers3 = new Dictionary<Animatable, ClockController>();

        private System.Drawing.Size _titleSize3;
        #endregion TopAreaTitle

        #region BottomTitle
        /// <summary>
        /// Bottom title (suffix 2) mirrors the top-area title in every default.
        /// </summary>
        private string _titleText2 = string.Empty;
        private System.Drawing.Font _titleFont2 = new System.Drawing.Font("Arial", 20);
        private System.Drawing.Color _titleFgColor2 = System.Drawing.Color.GreenYellow;
        private System.Windows.Media.Color _titleGlowColor2 = Colors.Black;
        private TextTransitionEffect _titleEffect2 = TextTransitionEffect.FADEIN;
        private double _titleDurationPerLine2 = 5.0D;
        private int _titleLinesShownOnce2 = -1;
        private System.Windows.Media.Animation.RepeatBehavior _titleRepeatBehavior2 =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        Label _title2 = new Label();
        private Dictionary<Animatable, ClockController> _titleAnimControllers2 = new Dictionary<Animatable, ClockController>();

        private System.Drawing.Size _titleSize2;
                                
        #endregion BottomTitle

        #region AlbumName
        private string _albumNameText = string.Empty;
        /// <summary>
        /// Album name overlay: white bold text with a black glow.
        /// </summary>
        private System.Drawing.Font _albumNameFont = new System.Drawing.Font(new System.Drawing.FontFamily("Arial"), 20, System.Drawing.FontStyle.Bold, GraphicsUnit.World);
        private System.Drawing.Color _albumNameColor = System.Drawing.Color.White;
        private System.Windows.Media.Color _albumNameGlowColor = Colors.Black;
        private double _albumNameDurationPerLine = 3.0D;
        private int _albumNameLinesShownOnce = 1;
        private System.Windows.Media.Animation.RepeatBehavior _albumNameRepeatBehavior =
          System.Windows.Media.Animation.RepeatBehavior.Forever;

        Label _albumName = new Label();
        private Dictionary<Animatable, ClockController> _albumNameAnimControllers = new Dictionary<Animatable, ClockController>();

        private System.Drawing.Size _albumNameSize;
        #endregion AlbumName

        //layout

        Grid _main = new Grid();

        /// <summary>
        /// Layout grids for the normal mode: the image grid and the EXIF time grid.
        /// </summary>
        Grid _NormalLayout = new Grid();

        Grid _NormalImageGrid = new Grid();

        Grid NormalEXIFTimeGrid = new Grid();

        /// <summary>
        /// Grids for the subtitle mode, with a Border around the text area.
        /// </summary>
        Grid SubtitleLayout = new Grid();
        Grid SubtitleImageGrid = new Grid();
        Grid SubtitleTextBackgroundGrid = new Grid();
        Grid SubtitleTextGrid = new Grid();
        Grid SubtitleTextblockGrid = new Grid();
        Border SurroundBorder = new Border();

        /// <summary>
        /// Browser mode has three image slots, each with its own text grid.
        /// </summary>
        Grid BrowserLayout = new Grid();
        Grid BrowserImage01 = new Grid();
        Grid BrowserImage02 = new Grid();
        Grid BrowserImage03 = new Grid();
        Grid BrowserTextGrid1 = new Grid();
        Grid BrowserTextGrid2 = new Grid();
        Grid BrowserTextGrid3 = new Grid();

        /// <summary>
        /// Single-item RSS browser grids for the image, the title and the description.
        /// </summary>
        Grid RSSSingleBrowserLayout = new Grid();
        Grid RSSSingleBrowserImageGrid = new Grid();
        Grid RSSSingleBrowserTitleGrid = new Grid();
        Grid RSSSingleBrowserDescGrid = new Grid();

        /// <summary>
        /// Mode 2 grids; the channel name here lives in a TextBlock rather than in a label grid.
        /// </summary>
        Grid Mode2Layout = new Grid();
        Grid Mode2ImageGrid = new Grid();
        Grid Mode2ChannelNameGrid = new Grid();
        TextBlock Mode2ChannelNameTB = new TextBlock();
        Grid Mode2AlbumNameGrid = new Grid();
        Grid Mode2PhotoCountGrid = new Grid();
        Grid Mode2DateTimeGrid = new Grid();
        Grid Mode2LineGrid = new Grid();
        Grid Mode2IndicatorGrid = new Grid();
        Grid Mode2EXIFTimeGrid = new Grid();

        /// <summary>
        /// Mode 3 grids, including a photo description area.
        /// </summary>
        Grid Mode3Layout = new Grid();
        Grid Mode3ImageGrid = new Grid();
        Grid Mode3LineGrid = new Grid();
        Grid Mode3IndicatorGrid = new Grid();
        Grid Mode3PhotoDescGrid = new Grid();
        Grid Mode3EXIFTimeGrid = new Grid();

        /// <summary>
        /// Mode 4 grids, each with a matching line grid for the description, the channel name and
        /// the resource.
        /// </summary>
        Grid Mode4Layout = new Grid();
        Grid Mode4ImageGrid = new Grid();        
        Grid Mode4ChNameGrid = new Grid();
        Grid Mode4AlbumNameGrid = new Grid();
        Grid Mode4ResourceGrid = new Grid();
        Grid Mode4DrescriptionGrid = new Grid();

        Grid Mode4DescriptionLineGrid = new Grid();
        Grid Mode4ChNameLineGrid = new Grid();
        Grid Mode4ResourceLineGrid = new Grid();
        Grid Mode4IndicatorGrid = new Grid();
        Grid Mode4EXIFTimeGrid = new Grid();
        
    }

}
