/*
 * Drives a player window that shows content painted from another element and surrounds it with
 * playback controls. In normal mode, two separate borderless windows, a box panel above and a
 * control panel below, slide out from behind the player. In maximized mode, overlay panels inside
 * the window slide in instead. Each pair has its own four-state PanelState machine, animation map
 * and auto-close timer. Commands and menu items set dependency properties whose change callbacks
 * update menu checks and icons, then notify the main application held in Tag and broadcast
 * messages through DFTM.Instance. All three windows share a transparent owner created on load, so
 * minimizing and closing go through that owner.
 */
namespace EvtaTix;

using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

public partial class PlayerWindow : Window
{
    // Fields
    public static readonly double AnimationDuration = 0.2;
    /// <summary>
    /// Backing field for NormalPanelState; written by the setter on the start of a slide and by the
    /// Completed handler of the control-panel slide when it ends.
    /// </summary>
    private PanelState _normalPanelState = PanelState.Opened;
    /// <summary>
    /// Timer whose tick asks the normal panel windows to start closing; the setter restarts it
    /// whenever Opened is reassigned and stops it once the panels reach Closed.
    /// </summary>
    public DispatcherTimer _closeNormalPanelTimer;
    /// <summary>
    /// Maps each running normal-panel slide animation to the controller of its clock so
    /// FinishNormalPanelAnimations can jump them to their end; every slide adds two entries and
    /// every finish empties the map.
    /// </summary>
    private Dictionary<Animatable, ClockController> _normalPanelAnimations = new Dictionary<Animatable, ClockController>();
    /// <summary>
    /// Starts as Opened, so the FSPanelState = Closed assignment in OnLoaded runs the full close
    /// path and hides the overlays off the window edges.
    /// </summary>
    private PanelState _fsPanelState = PanelState.Opened;
    /// <summary>
    /// Same role as the normal-panel map, but for the two overlay slides driven through their
    /// TranslateTransforms.
    /// </summary>
    private Dictionary<Animatable, ClockController> _fsPanelAnimations = new Dictionary<Animatable, ClockController>();
    /// <summary>
    /// Overlay counterpart of the normal-panel timer; the mouse enter and leave handlers stop and
    /// restart it so overlays stay open while hovered.
    /// </summary>
    public DispatcherTimer _closeFSPanelTimer;
    /// <summary>
    /// Status data read when loading (initial loading flag) and when closing (IsPlaying); it has to
    /// be assigned before either of those happens.
    /// </summary>
    public allMsgCenter _allMsgData;
    /// <summary>
    /// Settings object behind PlayerGeneralSetting; OnLoaded and every settings menu handler read
    /// it, so it must be assigned before the window loads.
    /// </summary>
    private DigitalFrame.StructureDefine.GeneralSetting _generalSetting;
    /// <summary>
    /// Currently checked item of the zoom group; handlers uncheck it before checking the new one,
    /// which gives the group radio-button behavior.
    /// </summary>
    private MenuItem zoomCheckedItem;
    /// <summary>
    /// Currently checked transition item; SetTransitionsItems and Menuitem_Transitions_Click keep
    /// exactly one checked the same way.
    /// </summary>
    private MenuItem transitionsCheckedItem;
    /// <summary>
    /// Currently checked date-format item, kept in step by SetMenuitemDateFormat and
    /// Menuitem_DateFormate_Click.
    /// </summary>
    private MenuItem dateFormatCheckedItem;
    /// <summary>
    /// Currently checked time-format item, kept in step by SetMenuitemTimeFormat and
    /// Menuitem_TimeFormate_Click.
    /// </summary>
    private MenuItem timeFormatCheckedItem;
    /// <summary>
    /// While true, SetupStateIcon returns at once, so no state icon flashes; OnLoaded sets it to
    /// false.
    /// </summary>
    public bool IsInitialize = false;
    /// <summary>
    /// Top-left corner recorded before DragMove; if it is unchanged afterwards the press counts as
    /// a plain click and toggles the panels.
    /// </summary>
    private Point _dragMoveOrigin = new Point();
    /// <summary>
    /// Checked repeat item; seeded in the constructor because the repeat callback unchecks it
    /// without a null check.
    /// </summary>
    private MenuItem m_currentRepeatModeItem;
    /// <summary>
    /// Checked display-mode item; the display-mode callback falls back to the Mode1 item if this is
    /// ever null.
    /// </summary>
    private MenuItem m_currentDisplayModeItem;
    /// <summary>
    /// Checked slide-time item; stays null for ThreeSec, which has no menu item of its own.
    /// </summary>
    private MenuItem m_currentTimePerSlideMenuItem;
    /// <summary>
    /// Loading-icon fade and spin animations with their controllers, so a new loading state can
    /// jump the old ones to a fixed point first.
    /// </summary>
    private Dictionary<Animatable, ClockController> _loadingIconAnims = new Dictionary<Animatable, ClockController>();
    /// <summary>
    /// The current state-icon flash animation, finished and replaced on every SetupStateIcon call.
    /// </summary>
    private Dictionary<Animatable, ClockController> _stateIconAnims = new Dictionary<Animatable, ClockController>();
    private BitmapImage _loadingIcon;
    private BoxPanelWindow _boxPanel;
    private ControlPanelWindow _controlPanel;
    /// <summary>
    /// Set by OnMouseDoubleClick; the next left-button press reads it to switch full screen and
    /// then clears it.
    /// </summary>
    private bool _postDoubleClick;
    /// <summary>
    /// Minimum width; together with _MinHeight it also fixes the aspect ratio every resize keeps:
    /// 216 / 129.6 = 5:3 in landscape.
    /// </summary>
    private double _MinWidth = 216;
    /// <summary>
    /// Minimum height; OnScreenModePropertyChanged sets it to 360 in portrait, which turns the
    /// ratio into 216 / 360 = 0.6.
    /// </summary>
    private double _MinHeight = 129.6;
    /// <summary>
    /// Screen-space mouse position at the start of a resize drag; every delta is measured from this
    /// point.
    /// </summary>
    private Point _resizeOrigin = new Point();
    /// <summary>
    /// Render size of the window when the resize drag started; new sizes are the start size plus
    /// the total mouse movement.
    /// </summary>
    private Size _playerContainerSize = new Size();
    /// <summary>
    /// Copies of the drag start coordinates used in the delta arithmetic; reset to the start point
    /// after every delta.
    /// </summary>
    private double _resizeOriginX;
    private double _resizeOriginY;
    /// <summary>
    /// Hides the mouse cursor after five seconds without movement, but only while the window is
    /// maximized.
    /// </summary>
    private DispatcherTimer _hideMouseCursorTimer;

    // Commands
    public static RoutedCommand PlayPauseCommand = new RoutedCommand("PlayPause", typeof(PlayerWindow));
    /// <summary>
    /// The string given to each routed command is only its name; the Execute handlers below decide
    /// what happens, and every CanExecute handler reports true.
    /// </summary>
    public static RoutedCommand NextChannelCommand = new RoutedCommand("CH+", typeof(PlayerWindow));
    public static RoutedCommand PrevChannelCommand = new RoutedCommand("CH-", typeof(PlayerWindow));
    public static RoutedCommand NextPhotoCommand = new RoutedCommand("NextPhoto", typeof(PlayerWindow));
    public static RoutedCommand PrevPhotoCommand = new RoutedCommand("PrevPhoto", typeof(PlayerWindow));
    public static RoutedCommand ChangeDisplayModeCommand = new RoutedCommand("Mode", typeof(PlayerWindow));
    public static RoutedCommand RepeatCommand = new RoutedCommand("Repeat", typeof(PlayerWindow));
    public static RoutedCommand RefreshCommand = new RoutedCommand("Refresh", typeof(PlayerWindow));
    public static RoutedCommand RotateClockwiseCommand = new RoutedCommand("RotateClockwise", typeof(PlayerWindow));
    public static RoutedCommand RotateCounterClockwiseCommand = new RoutedCommand("RotateCounterClockwise", typeof(PlayerWindow));
    public static RoutedCommand GotoCommand = new RoutedCommand("Goto", typeof(PlayerWindow));
    public static RoutedCommand ScreenRotateCommand = new RoutedCommand("ScreenRotate", typeof(PlayerWindow));
    public static RoutedCommand SwitchFullScreenCommand = new RoutedCommand("FullScreen", typeof(PlayerWindow));
    public static RoutedCommand MinimizeCommand = new RoutedCommand("Minimize", typeof(PlayerWindow));
    public static RoutedCommand CloseCommand = new RoutedCommand("Close", typeof(PlayerWindow));
    public static RoutedCommand ChangeTimePerSlideCommand = new RoutedCommand("Time Per Slide", typeof(PlayerWindow));

    /// <summary>
    /// Overrides WindowState metadata for this type so every window-state change, including those
    /// made by ExecuteSwitchFullScreen, runs OnWindowStatePropertyChanged and swaps between the two
    /// panel sets.
    /// </summary>
    static PlayerWindow()
    {
        Window.WindowStateProperty.OverrideMetadata(typeof(PlayerWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnWindowStatePropertyChanged)));
    }

    // NormalPanelState Property
    public PanelState NormalPanelState
    {
        get { return _normalPanelState; }
        set
        {
            // Reasserting Opened restarts the auto-close countdown; that is how a repeated open
            // request keeps the panels visible longer.
            if (((this.NormalPanelState == PanelState.Opened) && (value == PanelState.Opened)))
            {
                this._closeNormalPanelTimer.Start();
                return;
            }
            // Reasserting Closed only makes sure the countdown is stopped.
            if (((this.NormalPanelState == PanelState.Closed) && (value == PanelState.Closed)))
            {
                this._closeNormalPanelTimer.Stop();
                return;
            }
            // Re-requesting a slide already in progress, Closing on closed panels, or Opening on
            // open panels is ignored without touching timers or animations.
            if (((this.NormalPanelState == PanelState.Closing) && (value == PanelState.Closing)))
            {
                return;
            }
            if (((this.NormalPanelState == PanelState.Opening) && (value == PanelState.Opening)))
            {
                return;
            }
            if (((this.NormalPanelState == PanelState.Closed) && (value == PanelState.Closing)))
            {
                return;
            }
            if (((this.NormalPanelState == PanelState.Opened) && (value == PanelState.Opening)))
            {
                return;
            }
            // Asking for the end state of the running slide jumps its animations to the end; the
            // stored state is not written here but by the Completed handler attached to the
            // control-panel slide.
            if (((this.NormalPanelState == PanelState.Closing) && (value == PanelState.Closed)))
            {
                this.FinishNormalPanelAnimations();
                return;
            }
            if (((this.NormalPanelState == PanelState.Opening) && (value == PanelState.Opened)))
            {
                this.FinishNormalPanelAnimations();
                return;
            }
            if (((this.NormalPanelState == PanelState.Closed) && (value == PanelState.Opening)))
            {
                // Opening moves the box window up and the control window down by their own
                // heights, to just outside the player's edges. Example: player Top 100, Height
                // 360; a 40-high box window at Top 100 ends at 60, a 50-high control window at 410
                // ends at 460.
                DoubleAnimation dbWindowTopAnim = new DoubleAnimation((this._boxPanel.Top - this._boxPanel.ActualHeight), TimeSpan.FromSeconds(AnimationDuration));
                AnimationClock boxPanelWindowTopAnimClock = dbWindowTopAnim.CreateClock();
                this._normalPanelAnimations.Add(dbWindowTopAnim, boxPanelWindowTopAnimClock.Controller);
                DoubleAnimation dbWindowBottomAnim = new DoubleAnimation((this._controlPanel.Top + this._controlPanel.ActualHeight), TimeSpan.FromSeconds(AnimationDuration));
                // Only the control-panel slide gets a Completed handler; it marks the pair as
                // Opened and starts the countdown, so both windows share one completion.
                dbWindowBottomAnim.Completed += ((object sender, EventArgs e) =>
                {
                    this._normalPanelState = PanelState.Opened;
                    this._closeNormalPanelTimer.Start();
                });
                AnimationClock controlPanelWindowTopAnimClock = dbWindowBottomAnim.CreateClock();
                this._normalPanelAnimations.Add(dbWindowBottomAnim, controlPanelWindowTopAnimClock.Controller);
                // Both clocks drive the Top property of their windows; their controllers are
                // already in the map so a later finish can reach them.
                this._boxPanel.ApplyAnimationClock(BoxPanelWindow.TopProperty, boxPanelWindowTopAnimClock);
                this._controlPanel.ApplyAnimationClock(BoxPanelWindow.TopProperty, controlPanelWindowTopAnimClock);
                // The field is written directly instead of through the property, so the setter
                // does not run again on its own result.
                this._normalPanelState = value;
                return;
            }
            if (((this.NormalPanelState == PanelState.Closed) && (value == PanelState.Opened)))
            {
                // A direct Closed to Opened request starts the opening slide and finishes it at
                // once, so the panels jump open; the second assignment relies on the first having
                // moved the stored state.
                this.NormalPanelState = PanelState.Opening;
                this.NormalPanelState = PanelState.Opened;
                return;
            }
            if (((this.NormalPanelState == PanelState.Opened) && (value == PanelState.Closing)))
            {
                // Closing runs the opening slide in reverse: the box window drops by its height
                // and the control window rises by its height, back behind the player.
                DoubleAnimation dbWindowTopAnim = new DoubleAnimation((this._boxPanel.Top + this._boxPanel.ActualHeight), TimeSpan.FromSeconds(AnimationDuration));
                AnimationClock boxPanelWindowTopAnimClock = dbWindowTopAnim.CreateClock();
                this._normalPanelAnimations.Add(dbWindowTopAnim, boxPanelWindowTopAnimClock.Controller);
                DoubleAnimation dbWindowBottomAnim = new DoubleAnimation((this._controlPanel.Top - this._controlPanel.ActualHeight), TimeSpan.FromSeconds(AnimationDuration));
                // Reaching Closed stops the countdown, since there is nothing left to auto-close.
                dbWindowBottomAnim.Completed += ((object sender, EventArgs e) =>
                {
                    this._normalPanelState = PanelState.Closed;
                    this._closeNormalPanelTimer.Stop();
                });
                AnimationClock controlPanelWindowTopAnimClock = dbWindowBottomAnim.CreateClock();
                this._normalPanelAnimations.Add(dbWindowBottomAnim, controlPanelWindowTopAnimClock.Controller);
                this._boxPanel.ApplyAnimationClock(BoxPanelWindow.TopProperty, boxPanelWindowTopAnimClock);
                this._controlPanel.ApplyAnimationClock(BoxPanelWindow.TopProperty, controlPanelWindowTopAnimClock);
                this._normalPanelState = value;
                return;
            }
            if (((this.NormalPanelState == PanelState.Opened) && (value == PanelState.Closed)))
            {
                // A direct Opened to Closed request starts and immediately finishes the closing
                // slide.
                this.NormalPanelState = PanelState.Closing;
                this.NormalPanelState = PanelState.Closed;
                return;
            }
            if (((this.NormalPanelState == PanelState.Closing) && (value == PanelState.Opening)))
            {
                // Reversing a closing slide first completes it and then starts opening from the
                // fully closed position, so the panels never begin a slide from a midway point.
                this.NormalPanelState = PanelState.Closed;
                this.NormalPanelState = PanelState.Opening;
                return;
            }
            if (((this.NormalPanelState == PanelState.Closing) && (value == PanelState.Opened)))
            {
                // Closing to Opened completes the close, then takes the Closed to Opened path
                // above, which opens without a visible slide.
                this.NormalPanelState = PanelState.Closed;
                this.NormalPanelState = PanelState.Opened;
                return;
            }
            if (((this.NormalPanelState == PanelState.Opening) && (value == PanelState.Closing)))
            {
                // Reversing an opening slide first completes it and then starts closing from the
                // fully open position.
                this.NormalPanelState = PanelState.Opened;
                this.NormalPanelState = PanelState.Closing;
                return;
            }
            if (((this.NormalPanelState == PanelState.Opening) && (value == PanelState.Closed)))
            {
                // Opening to Closed completes the opening and then goes through Opened to Closed,
                // which itself steps through Closing.
                this.NormalPanelState = PanelState.Opened;
                this.NormalPanelState = PanelState.Closed;
            }
        }
    }

    /// <summary>
    /// Seeks each recorded clock to AnimationDuration from its begin time and forgets them; the
    /// window-state callback and the location and size handlers call it before placing panel
    /// windows by hand.
    /// </summary>
    public void FinishNormalPanelAnimations()
    {
        foreach (KeyValuePair<Animatable, ClockController> item in this._normalPanelAnimations)
        {
            item.Value.SeekAlignedToLastTick(TimeSpan.FromSeconds(AnimationDuration), TimeSeekOrigin.BeginTime);
        }
        this._normalPanelAnimations.Clear();
    }

    // FSPanelState Property
    public PanelState FSPanelState
    {
        get { return _fsPanelState; }
        set
        {
            // Same state machine as NormalPanelState, driving the in-window overlays with the
            // overlay timer and animation map.
            if (((this.FSPanelState == PanelState.Opened) && (value == PanelState.Opened)))
            {
                this._closeFSPanelTimer.Start();
                return;
            }
            if (((this.FSPanelState == PanelState.Closed) && (value == PanelState.Closed)))
            {
                this._closeFSPanelTimer.Stop();
                return;
            }
            // Repeats of a running slide and moves toward the state already held are ignored, as
            // in the normal-panel setter.
            if (((this.FSPanelState == PanelState.Closing) && (value == PanelState.Closing)))
            {
                return;
            }
            if (((this.FSPanelState == PanelState.Opening) && (value == PanelState.Opening)))
            {
                return;
            }
            if (((this.FSPanelState == PanelState.Closed) && (value == PanelState.Closing)))
            {
                return;
            }
            if (((this.FSPanelState == PanelState.Opened) && (value == PanelState.Opening)))
            {
                return;
            }
            // Finishing the running overlay slide lets the Completed handler of the control
            // overlay set the final state.
            if (((this.FSPanelState == PanelState.Closing) && (value == PanelState.Closed)))
            {
                this.FinishFSPanelAnimations();
                return;
            }
            if (((this.FSPanelState == PanelState.Opening) && (value == PanelState.Opened)))
            {
                this.FinishFSPanelAnimations();
                return;
            }
            if (((this.FSPanelState == PanelState.Closed) && (value == PanelState.Opening)))
            {
                // Overlays slide through their TranslateTransform.Y; zero is the resting, visible
                // position, so opening animates both from their off-edge offsets to 0.
                DoubleAnimation dbBoxPanelAnim = new DoubleAnimation(0, TimeSpan.FromSeconds(AnimationDuration));
                AnimationClock boxPanelAnimClock = dbBoxPanelAnim.CreateClock();
                this._fsPanelAnimations.Add(dbBoxPanelAnim, boxPanelAnimClock.Controller);
                DoubleAnimation dbControlPanelAnim = new DoubleAnimation(0, TimeSpan.FromSeconds(AnimationDuration));
                // The control overlay's Completed handler marks the pair Opened and starts the
                // auto-close countdown.
                dbControlPanelAnim.Completed += ((object o, EventArgs E) =>
                {
                    this._fsPanelState = PanelState.Opened;
                    this._closeFSPanelTimer.Start();
                });
                AnimationClock controlPanelAnimClock = dbControlPanelAnim.CreateClock();
                this._fsPanelAnimations.Add(dbControlPanelAnim, controlPanelAnimClock.Controller);
                (this.fs_BoxPanel.RenderTransform as TranslateTransform).ApplyAnimationClock(TranslateTransform.YProperty, boxPanelAnimClock);
                (this.fs_ControlPanel.RenderTransform as TranslateTransform).ApplyAnimationClock(TranslateTransform.YProperty, controlPanelAnimClock);
                // Stored directly so the setter is not re-entered.
                this._fsPanelState = value;
                return;
            }
            if (((this.FSPanelState == PanelState.Closed) && (value == PanelState.Opened)))
            {
                // Closed to Opened opens and finishes at once.
                this.FSPanelState = PanelState.Opening;
                this.FSPanelState = PanelState.Opened;
                return;
            }
            if (((this.FSPanelState == PanelState.Opened) && (value == PanelState.Closing)))
            {
                // Closing pushes the top overlay up by its height and the bottom overlay down by
                // its height, off the window edges; for example, a 48-high box overlay ends at Y
                // −48 and a 60-high control overlay at Y 60.
                DoubleAnimation dbBoxPanelAnim = new DoubleAnimation(-this.fs_BoxPanel.ActualHeight, TimeSpan.FromSeconds(AnimationDuration));
                AnimationClock boxPanelAnimClock = dbBoxPanelAnim.CreateClock();
                this._fsPanelAnimations.Add(dbBoxPanelAnim, boxPanelAnimClock.Controller);
                DoubleAnimation dbControlPanelAnim = new DoubleAnimation(this.fs_ControlPanel.ActualHeight, TimeSpan.FromSeconds(AnimationDuration));
                // Reaching Closed stops the countdown.
                dbControlPanelAnim.Completed += ((object o, EventArgs E) =>
                {
                    this._fsPanelState = PanelState.Closed;
                    this._closeFSPanelTimer.Stop();
                });
                AnimationClock controlPanelAnimClock = dbControlPanelAnim.CreateClock();
                this._fsPanelAnimations.Add(dbControlPanelAnim, controlPanelAnimClock.Controller);
                (this.fs_BoxPanel.RenderTransform as TranslateTransform).ApplyAnimationClock(TranslateTransform.YProperty, boxPanelAnimClock);
                (this.fs_ControlPanel.RenderTransform as TranslateTransform).ApplyAnimationClock(TranslateTransform.YProperty, controlPanelAnimClock);
                this._fsPanelState = value;
                return;
            }
            if (((this.FSPanelState == PanelState.Opened) && (value == PanelState.Closed)))
            {
                // Opened to Closed starts and immediately finishes the closing slide.
                this.FSPanelState = PanelState.Closing;
                this.FSPanelState = PanelState.Closed;
                return;
            }
            if (((this.FSPanelState == PanelState.Closing) && (value == PanelState.Opening)))
            {
                // Mid-slide reversals complete the current slide before starting the opposite one,
                // exactly as for the normal panels.
                this.FSPanelState = PanelState.Closed;
                this.FSPanelState = PanelState.Opening;
                return;
            }
            if (((this.FSPanelState == PanelState.Closing) && (value == PanelState.Opened)))
            {
                this.FSPanelState = PanelState.Closed;
                this.FSPanelState = PanelState.Opened;
                return;
            }
            if (((this.FSPanelState == PanelState.Opening) && (value == PanelState.Closing)))
            {
                // Reversing an opening overlay slide completes it first, then starts closing from
                // the fully open position.
                this.FSPanelState = PanelState.Opened;
                this.FSPanelState = PanelState.Closing;
                return;
            }
            if (((this.FSPanelState == PanelState.Opening) && (value == PanelState.Closed)))
            {
                // Opening to Closed completes the opening, then passes through Opened to Closed.
                this.FSPanelState = PanelState.Opened;
                this.FSPanelState = PanelState.Closed;
            }
        }
    }

    /// <summary>
    /// Overlay counterpart of FinishNormalPanelAnimations; seeking to AnimationDuration puts every
    /// overlay clock at its end value before the map is emptied.
    /// </summary>
    public void FinishFSPanelAnimations()
    {
        foreach (KeyValuePair<Animatable, ClockController> item in this._fsPanelAnimations)
        {
            item.Value.SeekAlignedToLastTick(TimeSpan.FromSeconds(AnimationDuration), TimeSeekOrigin.BeginTime);
        }
        this._fsPanelAnimations.Clear();
    }

    public GeneralSetting PlayerGeneralSetting
    {
        get
        {
            return this._generalSetting;
        }
        set
        {
            // Stored first because the property assignments below fire change callbacks that read
            // PlayerGeneralSetting back.
            this._generalSetting = value;
            // ImageInterval is in seconds; only the eight listed values select a slide time, and
            // any other value leaves TimePerSlide as it is. Dependency-property callbacks fire
            // only on a real change, so only differing values re-run OnTimerPerSlideChange and its
            // broadcast.
            switch (_generalSetting.ImageInterval)
            {
                case 3:
                    this.TimePerSlide = TimerPerSlide.ThreeSec;
                    break;
                case 5:
                    this.TimePerSlide = TimerPerSlide.FiveSec;
                    break;
                case 10:
                    this.TimePerSlide = TimerPerSlide.TenSec;
                    break;
                case 30:
                    this.TimePerSlide = TimerPerSlide.ThirtySec;
                    break;
                case 60:
                    this.TimePerSlide = TimerPerSlide.OneMin;
                    break;
                case 600:
                    this.TimePerSlide = TimerPerSlide.TenMin;
                    break;
                case 3600:
                    this.TimePerSlide = TimerPerSlide.OneHour;
                    break;
                case 86400:
                    this.TimePerSlide = TimerPerSlide.OneDay;
                    break;
                default:
                    break;
            }
            // ChannelRepeat true selects RepeatAllChannels, false selects RepeatCurrentChannel;
            // OnRepeatModeChange writes the same mapping back.
            if (_generalSetting.ChannelRepeat == true)
            {
                this.RepeatMode = RepeatMode.RepeatAllChannels;
            }
            else
            {
                this.RepeatMode = RepeatMode.RepeatCurrentChannel;
            }
            // AutoRotate is stored as the string "1" for on; any other string leaves the item
            // unchecked.
            menuitem_AutoRotate.IsChecked = (_generalSetting.AutoRotate == "1");
            menuitem_showTime.IsChecked = _generalSetting.ShowDateTime;
            // The previous zoom item is unchecked first so that only one item ends up checked.
            if (zoomCheckedItem != null)
                zoomCheckedItem.IsChecked = false;
            // ZoomStatus codes "0", "1", "2" select fill-screen, enabled and disabled zoom;
            // menuitem_Zoom_Click writes the same codes back.
            switch (_generalSetting.ZoomStatus)
            {
                case "0":
                    zoomCheckedItem = menuitem_enableZoomFillScreen;
                    break;
                case "1":
                    zoomCheckedItem = menuitem_enableZoom;
                    break;
                case "2":
                    zoomCheckedItem = menuitem_disableZoom;
                    break;
                default:
                    break;
            }
            zoomCheckedItem.IsChecked = true;
            // After load, this checkbox is bound two-way to the owner's Topmost, so setting it
            // also changes whether the windows stay on top.
            AlwaysOnTopContextMenuItem.IsChecked = _generalSetting.PlayerAlwaysOnTop;
            // Effect is used directly as an index into the transitions submenu.
            SetTransitionsItems(_generalSetting.Effect);
            // Date and time formats are stored as index strings and resolved to submenu items by
            // the two Set methods.
            SetMenuitemDateFormat(_generalSetting.DateFormat);
            SetMenuitemTimeFormat(_generalSetting.TimeFormat);
        }
    }

    public void setCurrentMode(int index)
    {
        // Maps 1 to 4 onto Mode1 to Mode4, and any other number, including 0, onto Mode1; this is
        // the inverse of the index OnDisplayModeChange sends.
        if (index == 1)
            DisplayMode = DisplayMode.Mode1;
        else if (index == 2)
            DisplayMode = DisplayMode.Mode2;
        else if (index == 3)
            DisplayMode = DisplayMode.Mode3;
        else if (index == 4)
            DisplayMode = DisplayMode.Mode4;
        else
            DisplayMode = DisplayMode.Mode1;
    }

    // IsPlaying Property
    public bool IsPlaying
    {
        // Setting this runs OnIsPlayingPropertyChanged, which updates buttons and notifies the
        // main application.
        get { return (bool)GetValue(IsPlayingProperty); }
        set { SetValue(IsPlayingProperty, value); }
    }
    /// <summary>
    /// Defaults to true, so the window starts in the playing state and the first callback arrives
    /// only when it becomes false.
    /// </summary>
    protected static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
        "IsPlaying",
        typeof(bool),
        typeof(PlayerWindow),
        new FrameworkPropertyMetadata(true, OnIsPlayingPropertyChanged));
    // RepeatMode Property
    public RepeatMode RepeatMode
    {
        get { return (RepeatMode)GetValue(RepeatModeProperty); }
        set { SetValue(RepeatModeProperty, value); }
    }
    /// <summary>
    /// The default matches the RepeatAllChannels item the constructor seeds as checked.
    /// </summary>
    protected static readonly DependencyProperty RepeatModeProperty = DependencyProperty.Register(
        "RepeatMode",
        typeof(RepeatMode),
        typeof(PlayerWindow),
            new FrameworkPropertyMetadata(RepeatMode.RepeatAllChannels, OnRepeatModePropertyChanged));
    // DisplayMode Property
    public DisplayMode DisplayMode
    {
        get { return (DisplayMode)GetValue(DisplayModeProperty); }
        set { SetValue(DisplayModeProperty, value); }
    }
    /// <summary>
    /// Mode1 default matches the display-mode item the constructor seeds as checked.
    /// </summary>
    protected static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
        "DisplayMode",
        typeof(DisplayMode),
        typeof(PlayerWindow),
        new FrameworkPropertyMetadata(DisplayMode.Mode1, OnDisplayModePropertyChanged));
    // TimePerSlide Property
    public TimerPerSlide TimePerSlide
    {
        get { return (TimerPerSlide)GetValue(TimePerSlideProperty); }
        set { SetValue(TimePerSlideProperty, value); }
    }
    /// <summary>
    /// ThreeSec default, which has no menu item, so no slide-time item is checked initially.
    /// </summary>
    protected static readonly DependencyProperty TimePerSlideProperty = DependencyProperty.Register(
        "TimePerSlide",
        typeof(TimerPerSlide),
        typeof(PlayerWindow),
        new FrameworkPropertyMetadata(TimerPerSlide.ThreeSec, OnTimePerSlidePropertyChanged));
    // ScreenMode Property
    public ScreenMode ScreenMode
    {
        get { return (ScreenMode)GetValue(ScreenModeProperty); }
        set { SetValue(ScreenModeProperty, value); }
    }
    /// <summary>
    /// LandScape default matches the initial 216 by 129.6 minimum size.
    /// </summary>
    protected static readonly DependencyProperty ScreenModeProperty = DependencyProperty.Register(
        "ScreenMode",
        typeof(ScreenMode),
        typeof(PlayerWindow),
        new FrameworkPropertyMetadata(ScreenMode.LandScape, OnScreenModePropertyChanged));
    // OnLoading Property
    public bool OnLoading
    {
        get { return (bool)GetValue(OnLoadingProperty); }
        set { SetValue(OnLoadingProperty, value); }
    }
    /// <summary>
    /// Defaults to false; OnLoaded sets it from the status data, and the play and navigation
    /// handlers set it to true.
    /// </summary>
    protected static readonly DependencyProperty OnLoadingProperty = DependencyProperty.Register(
        "OnLoading",
        typeof(bool),
        typeof(PlayerWindow),
        new FrameworkPropertyMetadata(false, OnOnLoadingModePropertyChanged));

    // Methods
    public PlayerWindow()
    {
        // Creates the named elements used below, so it has to run before any button or panel
        // setup.
        InitializeComponent();

        Utility.SetupButton(LogoBox, "dormetro_logo");
        Utility.SetupButton(MinimizeBox, "dock");
        Utility.SetupButton(MaximizeBox, "maximise02");
        Utility.SetupButton(CloseBox, "close");
        Utility.SetupButton(PlayPauseButton, "pause");
        Utility.SetupButton(NextChannelButton, "ch+");
        Utility.SetupButton(PrevChannelButton, "ch-");
        Utility.SetupButton(PrevPhotoButton, "previous_photo");
        Utility.SetupButton(NextPhotoButton, "next_photo");
        Utility.SetupButton(ModeButton, "mode");
        Utility.SetupButton(RepeatButton, "repeat");
        Utility.SetupButton(RefreshButton, "refresh");
        Utility.SetupButton(RotateCounterClockwiseButton, "rotate_left");
        Utility.SetupButton(RotateClockwiseButton, "rotate_right");
        Utility.SetupButton(GotoButton, "goto");
        Utility.SetupButton(ScreenRotateButton, "landscape_mode");
        Utility.SetupButton(CloseButton, "closebutton");

        // Brush for the in-window overlays: a vertical gradient, dark at both edges and lighter in
        // the middle, with alpha 0xc0 on every stop so the picture shows through; frozen so both
        // overlays can share one instance.
        LinearGradientBrush fsControlAndBoxPanel = new LinearGradientBrush();
        fsControlAndBoxPanel.StartPoint = new Point(0.5, 0.0);
        fsControlAndBoxPanel.EndPoint = new Point(0.5, 1.0);
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xc0, 0, 0, 0), 0.0));
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xc0, 28, 28, 28), 0.45));
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xc0, 28, 28, 28), 0.55));
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xc0, 0, 0, 0), 1.0));
        fsControlAndBoxPanel.Freeze();
        fs_BoxPanel.Background = fsControlAndBoxPanel;
        fs_ControlPanel.Background = fsControlAndBoxPanel;

        // This DispatcherTimer overload starts the timer at once; each tick asks the overlays to
        // start closing.
        _closeFSPanelTimer = new DispatcherTimer(TimeSpan.FromDays(3),
            DispatcherPriority.Normal,
            (sender, e) => { this.FSPanelState = PanelState.Closing; },
            Dispatcher.CurrentDispatcher);

        // The panel windows are created here but shown only in OnLoaded, once the shared owner
        // exists.
        _boxPanel = new BoxPanelWindow();

        Utility.SetupButton(_boxPanel.LogoBox, "dormetro_logo");
        Utility.SetupButton(_boxPanel.MinimizeBox, "dock");
        Utility.SetupButton(_boxPanel.MaximizeBox, "maximise01");
        Utility.SetupButton(_boxPanel.CloseBox, "close");

        _controlPanel = new ControlPanelWindow();

        Utility.SetupButton(_controlPanel.PlayPauseButton, "pause");
        Utility.SetupButton(_controlPanel.NextChannelButton, "ch+");
        Utility.SetupButton(_controlPanel.PrevChannelButton, "ch-");
        Utility.SetupButton(_controlPanel.PrevPhotoButton, "previous_photo");
        Utility.SetupButton(_controlPanel.NextPhotoButton, "next_photo");
        Utility.SetupButton(_controlPanel.ModeButton, "mode");
        Utility.SetupButton(_controlPanel.RepeatButton, "repeat");
        Utility.SetupButton(_controlPanel.RefreshButton, "refresh");
        Utility.SetupButton(_controlPanel.RotateCounterClockwiseButton, "rotate_left");
        Utility.SetupButton(_controlPanel.RotateClockwiseButton, "rotate_right");
        Utility.SetupButton(_controlPanel.GotoButton, "goto");
        Utility.SetupButton(_controlPanel.ScreenRotateButton, "landscape_mode");
        Utility.SetupButton(_controlPanel.CloseButton, "closebutton");

        // The separate panel windows get the same gradient shape but fully opaque (alpha 0xff) and
        // slightly lighter colors.
        fsControlAndBoxPanel = new LinearGradientBrush();
        fsControlAndBoxPanel.StartPoint = new Point(0.5, 0.0);
        fsControlAndBoxPanel.EndPoint = new Point(0.5, 1.0);
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xff, 20, 20, 20), 0.0));
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xff, 42, 42, 42), 0.45));
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xff, 42, 42, 42), 0.55));
        fsControlAndBoxPanel.GradientStops.Add(new GradientStop(Color.FromArgb(0xff, 20, 20, 20), 1.0));
        fsControlAndBoxPanel.Freeze();

        _boxPanel.Background = fsControlAndBoxPanel;
        _controlPanel.Background = fsControlAndBoxPanel;

        // Cross-references let each panel window reach the player and its sibling window.
        _boxPanel._playerWindow = this;
        _boxPanel._controlPanel = _controlPanel;
        _controlPanel._playerWindow = this;
        _controlPanel._boxPanel = _boxPanel;

        // Normal-panel auto-close timer, started on creation like the overlay timer.
        _closeNormalPanelTimer = new DispatcherTimer(TimeSpan.FromDays(3),
            DispatcherPriority.Normal,
            (sender, e) => { this.NormalPanelState = PanelState.Closing; },
            Dispatcher.CurrentDispatcher);

        // Also started on creation; OnLoaded stops it, and entering maximized mode starts it
        // again.
        _hideMouseCursorTimer = new DispatcherTimer(TimeSpan.FromSeconds(5),
            DispatcherPriority.Normal,
            (sender, e) =>
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    Mouse.SetCursor(Cursors.None);
                }
            },
            Dispatcher.CurrentDispatcher);

        // Seeded because the repeat and display-mode callbacks uncheck the current item before
        // picking the new one.
        m_currentRepeatModeItem = RepeatAllChannelsContextMenuItem;
        m_currentDisplayModeItem = DisplayMode1_ContextMenuItem;
    }

    private void OnLoaded(object sender, System.EventArgs e)
    {
        //Create Owner which is transparent.
        Window ownerWindow = new Window();
        // A zero-sized, borderless, transparent window becomes the common owner; when it is
        // activated it passes activation on to the player.
        ownerWindow.AllowsTransparency = true;
        ownerWindow.WindowStyle = WindowStyle.None;
        ownerWindow.Title = "EyeStage Player";
        ownerWindow.Width = 0;
        ownerWindow.Height = 0;
        ownerWindow.Background = Brushes.Transparent;
        ownerWindow.Activated += ((object s, EventArgs E) =>
        {
            this.Activate();
        });
        ownerWindow.Show();

        // The panel windows are shown before owners are assigned so all three exist on screen when
        // they are grouped under the owner.
        this._boxPanel.Show();
        this._controlPanel.Show();

        // With a shared owner, ExecuteMinimize and ExecuteClose can act on Owner and take all
        // three windows with it.
        Owner = ownerWindow;
        this._boxPanel.Owner = ownerWindow;
        this._controlPanel.Owner = ownerWindow;

        // Starting from Opened, this runs Closing and then finishes it, so the overlays begin
        // hidden off the window edges.
        this.FSPanelState = PanelState.Closed;

        // Stops the cursor timer started in the constructor, since the window is not maximized
        // yet.
        this._hideMouseCursorTimer.Stop();

        // Two-way binding: checking the always-on-top item sets the owner's Topmost, and a Topmost
        // change updates the item.
        Binding alwaysOnTopBinding = new Binding();
        alwaysOnTopBinding.Source = ownerWindow;
        alwaysOnTopBinding.Path = new PropertyPath(Window.TopmostProperty);
        alwaysOnTopBinding.Mode = BindingMode.TwoWay;
        this.AlwaysOnTopContextMenuItem.SetBinding(MenuItem.IsCheckedProperty, alwaysOnTopBinding);
        this.Focus();
        // Set after the binding exists so the stored preference reaches the owner's Topmost.
        this.AlwaysOnTopContextMenuItem.IsChecked = _generalSetting.PlayerAlwaysOnTop;
        // Since OnLoading defaults to false, the loading animation starts here only when the
        // status data says an image is loading.
        OnLoading = _allMsgData.IsLoadingImage;
        // Allows state-icon flashes from here on.
        IsInitialize = false;
    }

    private void OnClosed(object sender, EventArgs e)
    {
        // Calls the public no-argument OnClosing cleanup rather than the cancelling override, then
        // reports a fixed 600 by 360 player size.
        this.OnClosing();
        Size playerSize = new Size(600, 360);
        DFTM.Instance.SendMsg((int)MSG.Player_Window_Size_Change, playerSize);
    }

    private void OnClosePanelButtonClick(object sender, RoutedEventArgs e)
    {
        // The close button on the overlays starts their closing slide at once instead of waiting
        // for the countdown.
        e.Handled = true;
        this.FSPanelState = PanelState.Closing;
    }

    private void OnMouseEnterPanel(object sender, MouseEventArgs e)
    {
        e.Handled = true;
        // Hovering over an overlay halts its auto-close countdown.
        this._closeFSPanelTimer.Stop();
    }

    private void OnMouseLeavePanel(object sender, MouseEventArgs e)
    {
        e.Handled = true;
        // Leaving an overlay restarts the full countdown.
        this._closeFSPanelTimer.Start();
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        // Only in maximized mode: any movement shows the arrow and restarts the five-second hide
        // countdown.
        if (this.WindowState == WindowState.Maximized)
        {
            this._hideMouseCursorTimer.Stop();
            // Touching the top edge of the screen (screen Y of 0 or less) requests opening of the
            // normal panels.
            if (this.PointToScreen(Mouse.GetPosition(this)).Y <= 0)
            {
                this.NormalPanelState = PanelState.Opening;
            }
            Mouse.SetCursor(Cursors.Arrow);
            this._hideMouseCursorTimer.Start();
        }
    }

    // MouseDoubleClick handler for parent window.
    private void OnMouseDoubleClick(object sender, MouseEventArgs e)
    {
        // The flag is read and cleared by the next left-button press handler.
        this._postDoubleClick = true;
    }

    // MouseLeftButtonDown handler for parent window.
    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;

        // A press that follows a double-click toggles full screen instead of dragging or toggling
        // panels.
        if (this._postDoubleClick == true)
        {
            e.Handled = true;
            SwitchFullScreenCommand.Execute(null, this);
        }
        else
        {
            // Minimized windows ignore the press, and the flag reset below still runs only on the
            // other paths.
            if (this.WindowState == WindowState.Minimized)
            {
                return;
            }
            else if (this.WindowState == WindowState.Normal)
            {
                // DragMove returns once the button is released, so comparing the top-left corner
                // before and after tells a drag from a plain click.
                _dragMoveOrigin = this.RestoreBounds.TopLeft;
                DragMove();

                if (_dragMoveOrigin != this.RestoreBounds.TopLeft)
                {
                    return;
                }
                else
                {
                    // A click cycles the panels: Opened starts closing, Closed starts opening, and
                    // a click during a slide jumps it to the end it was heading for.
                    switch (this.NormalPanelState)
                    {
                        case PanelState.Opened:
                            this.NormalPanelState = PanelState.Closing;
                            break;
                        case PanelState.Opening:
                            this.NormalPanelState = PanelState.Opened;
                            break;
                        case PanelState.Closed:
                            this.NormalPanelState = PanelState.Opening;
                            break;
                        case PanelState.Closing:
                            this.NormalPanelState = PanelState.Closed;
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (this.WindowState == WindowState.Maximized)
            {
                // In maximized mode the same click cycle applies to the overlays; dragging is not
                // attempted.
                switch (this.FSPanelState)
                {
                    case PanelState.Opened:
                        this.FSPanelState = PanelState.Closing;
                        break;
                    case PanelState.Opening:
                        this.FSPanelState = PanelState.Opened;
                        break;
                    case PanelState.Closed:
                        this.FSPanelState = PanelState.Opening;
                        break;
                    case PanelState.Closing:
                        this.FSPanelState = PanelState.Closed;
                        break;
                    default:
                        break;
                }
            }
        }
        // The flag is cleared after every handled press, so only the press right after a
        // double-click switches full screen.
        _postDoubleClick = false;
        Mouse.SetCursor(Cursors.Arrow);
    }

    // LocationChanged handler for parent window.
    private void OnLocationChanged(object sender, EventArgs e)
    {
        // Keeps the panel windows attached to the player when it moves in normal mode; running
        // slides are finished first so only settled states are repositioned.
        if (this.WindowState == WindowState.Normal)
        {
            this.FinishNormalPanelAnimations();

            this._boxPanel.Left = this.Left;
            this._controlPanel.Left = this.Left;

            // Closed tucks the box window at the player's top and the control window flush with
            // its bottom edge, hidden behind the player.
            if (this.NormalPanelState == PanelState.Closed)
            {
                this._boxPanel.Top = this.Top;
                this._controlPanel.Top = this.Top + this.ActualHeight - this._controlPanel.ActualHeight;
            }
            else if (this.NormalPanelState == PanelState.Opened)
            {
                // Opened places the box window just above the player and the control window just
                // below it.
                this._boxPanel.Top = this.Top - this._boxPanel.ActualHeight;
                this._controlPanel.Top = this.Top + this.ActualHeight;
            }
        }
    }

    // SizeChanged handler for parent window.
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        e.Handled = true;

        // A width-to-height ratio above 1 counts as landscape. Icons scale against a 600 by 360
        // reference (360 by 600 in portrait): at 1200 by 720 the loading icon is 60 by 60 and the
        // state icon 165 by 165.
        if ((this.ActualWidth / this.ActualHeight) > 1)   // landscape mode
        {
            LoadingIcon.Width = this.ActualWidth * 30 / 600;
            LoadingIcon.Height = this.ActualHeight * 30 / 360;

            StateIcon.Width = this.ActualWidth * 82.5 / 600;
            StateIcon.Height = this.ActualHeight * 82.5 / 360;
        }
        else  // portrait mode
        {
            LoadingIcon.Width = this.ActualWidth * 30 / 360;
            LoadingIcon.Height = this.ActualHeight * 30 / 600;

            StateIcon.Width = this.ActualWidth * 82.5 / 360;
            StateIcon.Height = this.ActualHeight * 82.5 / 600;
        }

        if (this.WindowState == WindowState.Normal)
        {
            this.FinishNormalPanelAnimations();

            // The panel windows follow the player's new width and left edge.
            this._boxPanel.Width = e.NewSize.Width;
            this._boxPanel.Left = this.Left;
            this._controlPanel.Width = e.NewSize.Width;
            this._controlPanel.Left = this.Left;

            if (this.NormalPanelState == PanelState.Closed)
            {
                this._boxPanel.Top = this.Top;
                // Measuring the panel content at the new width with unlimited height gives the
                // height it needs, which is used for placement instead of ActualHeight.
                this._controlPanel.ControlPanel.Measure(new Size(e.NewSize.Width, double.PositiveInfinity));
                this._controlPanel.Top = this.Top + e.NewSize.Height - _controlPanel.ControlPanel.DesiredSize.Height;
            }
            else if (this.NormalPanelState == PanelState.Opened)
            {
                // The same measurement for the box panel sets how far above the player it sits
                // when open.
                this._boxPanel.BoxPanel.Measure(new Size(e.NewSize.Width, double.PositiveInfinity));
                this._boxPanel.Top = this.Top - _boxPanel.BoxPanel.DesiredSize.Height;
                this._controlPanel.Top = this.Top + e.NewSize.Height;
            }
        }
    }

    private static void OnWindowStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        // The callback is static, so the instance comes from the sender.
        PlayerWindow _this = sender as PlayerWindow;
        WindowState oldState = (WindowState)args.OldValue;
        WindowState newState = (WindowState)args.NewValue;

        // Always stop all animations first.
        _this.FinishFSPanelAnimations();
        _this.FinishNormalPanelAnimations();

        PanelState state;

        // The panel state of the mode being left is carried into the mode being entered, so open
        // panels stay open across a full-screen switch.
        if (oldState == WindowState.Maximized)
        {
            state = _this.FSPanelState;
        }
        else
        {
            state = _this.NormalPanelState;
        }

        if (newState == WindowState.Maximized)
        {
            // Maximized: hide the separate panel windows and all resize grips, show the overlays.
            _this._boxPanel.Visibility = _this._controlPanel.Visibility = Visibility.Hidden;
            _this.Resizer.Visibility = _this.LeftResizer.Visibility = _this.RightResizer.Visibility = _this.TopResizer.Visibility = _this.BottomResizer.Visibility = Visibility.Hidden;
            _this.fs_BoxPanel.Visibility = _this.fs_ControlPanel.Visibility = Visibility.Visible;

            // Assigning the carried state runs the overlay state machine; reassigning Opened just
            // restarts the countdown.
            _this.FSPanelState = state;

            Mouse.SetCursor(Cursors.Arrow);
            _this._hideMouseCursorTimer.Start();
            _this.FullScreenContextMenuItem.IsChecked = true;
        }
        else if (newState == WindowState.Normal)
        {
            // Normal: show the panel windows and grips again, hide the overlays, and stop the
            // cursor timer.
            _this._boxPanel.Visibility = _this._controlPanel.Visibility = Visibility.Visible;
            _this.Resizer.Visibility = _this.LeftResizer.Visibility = _this.RightResizer.Visibility = _this.TopResizer.Visibility = _this.BottomResizer.Visibility = Visibility.Visible;
            _this.fs_BoxPanel.Visibility = _this.fs_ControlPanel.Visibility = Visibility.Hidden;

            _this.NormalPanelState = state;

            Mouse.SetCursor(Cursors.Arrow);
            _this._hideMouseCursorTimer.Stop();
            _this.FullScreenContextMenuItem.IsChecked = false;
            _this._boxPanel.Left = _this.Left;
            _this._controlPanel.Left = _this.Left;

            // The windows are then positioned like in OnLocationChanged, for settled states only.
            if (_this.NormalPanelState == PanelState.Closed)
            {
                _this._boxPanel.Top = _this.Top;
                _this._controlPanel.Top = _this.Top + _this.ActualHeight - _this._controlPanel.ActualHeight;
            }
            else if (_this.NormalPanelState == PanelState.Opened)
            {
                _this._boxPanel.Top = _this.Top - _this._boxPanel.ActualHeight;
                _this._controlPanel.Top = _this.Top + _this.ActualHeight;
            }
        }
        else
        {
            // Any other state, such as minimized, just stops both auto-close countdowns and leaves
            // panel states unchanged.
            _this._closeFSPanelTimer.Stop();
            _this._closeNormalPanelTimer.Stop();
        }

        // Focus returns to the player after every state change.
        _this.Focus();
    }

    private static void OnScreenModePropertyChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        PlayerWindow pW = sender as PlayerWindow;

        Size s = pW.RenderSize;

        if ((ScreenMode)e.OldValue == (ScreenMode)e.NewValue)
        {
            return;
        }

        if ((ScreenMode)e.NewValue == ScreenMode.LandScape)
        {
            // Landscape minimum 216 by 129.6 (ratio 5:3); portrait keeps the width and raises the
            // height to 360 (ratio 0.6).
            pW._MinWidth = 216;
            pW._MinHeight = 129.6;
        }
        else
        {
            pW._MinWidth = 216;
            pW._MinHeight = 360;
        }

        // In normal mode the height is kept (at least the minimum) and the width follows the new
        // ratio: from 600 by 360 into portrait gives 360 high and 360 × 216 / 360 = 216 wide; back
        // to landscape gives 360 × 216 / 129.6 = 600 wide.
        if (pW.WindowState == WindowState.Normal)
        {
            pW.Height = Math.Max(pW.ActualHeight, pW._MinHeight);
            pW.Width = pW.Height * pW._MinWidth / pW._MinHeight;
        }

        if ((ScreenMode)e.NewValue == ScreenMode.Portrait)
        {
            // The Player element is rotated 270 degrees through LayoutTransform so layout gives it
            // the rotated size; only the control panel window's rotate button icon is switched.
            pW.Player.LayoutTransform = new RotateTransform(270);
            Utility.SetupButton(pW._controlPanel.ScreenRotateButton, "portrait_mode");
        }
        else
        {
            pW.Player.LayoutTransform = null;
            Utility.SetupButton(pW._controlPanel.ScreenRotateButton, "landscape_mode");
        }
        // Notifies the main application after the window has been reshaped.
        pW.OnScreenRotate((ScreenMode)e.NewValue);
    }

    private static void OnRepeatModePropertyChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        PlayerWindow pW = sender as PlayerWindow;

        // Uncheck the previous item before pointing at the new one.
        pW.m_currentRepeatModeItem.IsChecked = false;

        RepeatMode newRepeatMode = (RepeatMode)e.NewValue;

        if (newRepeatMode == RepeatMode.RepeatAllChannels)
        {
            pW.m_currentRepeatModeItem = pW.RepeatAllChannelsContextMenuItem;
            pW.SetupStateIcon("icon-repeat-all");
        }
        else
        {
            pW.m_currentRepeatModeItem = pW.RepeatCurrentChannelContextMenuItem;
            pW.SetupStateIcon("icon-repeat-one");
        }

        pW.m_currentRepeatModeItem.IsChecked = true;

        // The setting change is broadcast after the menu and icon updates.
        pW.OnRepeatModeChange((RepeatMode)e.NewValue);
    }

    private static void OnIsPlayingPropertyChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        PlayerWindow pW = sender as PlayerWindow;

        if ((bool)e.NewValue == true)
        {
            // Both the in-window and the control panel window play buttons are switched, together
            // with the context-menu header.
            pW.PlayPauseContextMenuItem.Header = Properties.Resources.PlayerWindow_Menuitem_ContextMenu_PlayPause_Pause;
            Utility.SetupButton(pW.PlayPauseButton, "pause");
            Utility.SetupButton(pW._controlPanel.PlayPauseButton, "pause");
            pW.SetupStateIcon("icon-play");
            // The state icon flashes before the main application and broadcast are notified.
            pW.OnPlay();
        }
        else
        {
            pW.PlayPauseContextMenuItem.Header = Properties.Resources.PlayerWindow_Menuitem_ContextMenu_PlayPause_Play;
            Utility.SetupButton(pW.PlayPauseButton, "play");
            Utility.SetupButton(pW._controlPanel.PlayPauseButton, "play");
            pW.SetupStateIcon("icon-pause");
            pW.OnPause();
        }
    }

    private static void OnDisplayModePropertyChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        PlayerWindow _this = sender as PlayerWindow;

        // Guards against a null current item before unchecking it.
        if (_this.m_currentDisplayModeItem == null)
        {
            _this.m_currentDisplayModeItem = _this.DisplayMode1_ContextMenuItem;
        }
        _this.m_currentDisplayModeItem.IsChecked = false;

        switch ((DisplayMode)e.NewValue)
        {
            case DisplayMode.Mode1:
                _this.m_currentDisplayModeItem = _this.DisplayMode1_ContextMenuItem;
                break;
            case DisplayMode.Mode2:
                _this.m_currentDisplayModeItem = _this.DisplayMode2_ContextMenuItem;
                break;
            case DisplayMode.Mode3:
                _this.m_currentDisplayModeItem = _this.DisplayMode3_ContextMenuItem;
                break;
            case DisplayMode.Mode4:
                _this.m_currentDisplayModeItem = _this.DisplayMode4_ContextMenuItem;
                break;
        }
        // Mode values outside Mode1 to Mode4 leave the previous item selected and re-check it.
        _this.m_currentDisplayModeItem.IsChecked = true;

        _this.SetupStateIcon("icon-mode");

        // Notifies the main application and broadcasts the mode index.
        _this.OnDisplayModeChange((DisplayMode)e.NewValue);
    }

    private static void OnTimePerSlidePropertyChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        PlayerWindow pW = sender as PlayerWindow;

        // The previous slide-time item may be null when the old value was ThreeSec.
        if (pW.m_currentTimePerSlideMenuItem != null)
        {
            pW.m_currentTimePerSlideMenuItem.IsChecked = false;
        }

        switch ((TimerPerSlide)e.NewValue)
        {
            case TimerPerSlide.ThreeSec:
                // ThreeSec has no menu item, so after this no slide-time item is checked.
                pW.m_currentTimePerSlideMenuItem = null;
                break;
            case TimerPerSlide.FiveSec:
                pW.m_currentTimePerSlideMenuItem = pW.TimePerSlide_5Sec_ContextMenuItem;
                break;
            case TimerPerSlide.TenSec:
                pW.m_currentTimePerSlideMenuItem = pW.TimePerSlide_10Sec_ContextMenuItem;
                break;
            case TimerPerSlide.ThirtySec:
                pW.m_currentTimePerSlideMenuItem = pW.TimePerSlide_30Sec_ContextMenuItem;
                break;
            case TimerPerSlide.OneMin:
                pW.m_currentTimePerSlideMenuItem = pW.TimePerSlide_1Min_ContextMenuItem;
                break;
            case TimerPerSlide.TenMin:
                pW.m_currentTimePerSlideMenuItem = pW.TimePerSlide_10Min_ContextMenuItem;
                break;
            case TimerPerSlide.OneHour:
                pW.m_currentTimePerSlideMenuItem = pW.TimePerSlide_1Hour_ContextMenuItem;
                break;
            case TimerPerSlide.OneDay:
                pW.m_currentTimePerSlideMenuItem = pW.TimePerSlide_1Day_ContextMenuItem;
                break;
        }

        if (pW.m_currentTimePerSlideMenuItem != null)
        {
            pW.m_currentTimePerSlideMenuItem.IsChecked = true;
        }

        // Passes the new value on so it is written into the settings and broadcast.
        pW.OnTimerPerSlideChange((TimerPerSlide)e.NewValue);
    }

    private static void OnOnLoadingModePropertyChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        PlayerWindow p = sender as PlayerWindow;
        bool OnLoading = (bool)e.NewValue;
        bool oldvalue = (bool)e.OldValue;

        if (OnLoading == oldvalue)
        {
            return;
        }

        // Any previous fade or spin is jumped 10 seconds into its timeline: one-second fades end,
        // and the endless three-second spin lands 1 second into its fourth turn, at 120 degrees.
        foreach (KeyValuePair<Animatable, ClockController> item in p._loadingIconAnims)
        {
            item.Value.SeekAlignedToLastTick(TimeSpan.FromSeconds(10), TimeSeekOrigin.BeginTime);
        }

        p._loadingIconAnims.Clear();

        if (OnLoading)
        {
            // Loading: fade in over one second while rotating from 0 to 360 degrees every three
            // seconds, forever.
            DoubleAnimation fadeAnim = new DoubleAnimation(1, TimeSpan.FromSeconds(1));
            AnimationClock fadeClock = fadeAnim.CreateClock();
            p._loadingIconAnims.Add(fadeAnim, fadeClock.Controller);

            DoubleAnimation spinAnim = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(3));
            spinAnim.RepeatBehavior = RepeatBehavior.Forever;
            AnimationClock spinClock = spinAnim.CreateClock();
            p._loadingIconAnims.Add(spinAnim, spinClock.Controller);

            // LoadingIcon's RenderTransform has to be a RotateTransform for the spin clock to be
            // applied.
            p.LoadingIcon.ApplyAnimationClock(Image.OpacityProperty, fadeClock);
            (p.LoadingIcon.RenderTransform as RotateTransform).ApplyAnimationClock(RotateTransform.AngleProperty, spinClock);
        }
        else
        {
            // Done loading: fade out over one second; no new spin is started.
            DoubleAnimation fadeAnim = new DoubleAnimation(0, TimeSpan.FromSeconds(1));
            AnimationClock fadeClock = fadeAnim.CreateClock();

            p._loadingIconAnims.Add(fadeAnim, fadeClock.Controller);

            p.LoadingIcon.ApplyAnimationClock(Image.OpacityProperty, fadeClock);
        }
    }

    // PlayPause Handlers
    private void ExecutePlayPause(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Toggles the property; OnIsPlayingPropertyChanged does the rest.
        this.IsPlaying = !this.IsPlaying;
    }

    private void CanExecutePlayPause(object sender, CanExecuteRoutedEventArgs e)
    {
        // Like every CanExecute handler here, this marks the command always available.
        e.Handled = true;
        e.CanExecute = true;
    }

    // NextChannel Handlers
    private void ExecuteNextChannel(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Flashes the matching state icon before asking for the next channel.
        this.SetupStateIcon("icon-ch+");
        this.OnNextChannel();
    }

    private void CanExecuteNextChannel(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // PrevChannel Handlers
    private void ExecutePrevChannel(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Flashes the channel-down icon, then sends the previous-channel request.
        this.SetupStateIcon("icon-ch-");
        this.OnPrevChannel();
    }

    private void CanExecutePrevChannel(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // NextPhoto Handlers
    private void ExecuteNextPhoto(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Flashes the next icon, then requests the next photo.
        this.SetupStateIcon("icon-next");
        this.OnNextPhoto();
    }

    private void CanExecuteNextPhoto(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // PrevPhoto Handlers
    private void ExecutePrevPhoto(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Flashes the previous icon, then requests the previous photo.
        this.SetupStateIcon("icon-prev");
        this.OnPrevPhoto();
    }

    private void CanExecutePrevPhoto(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // ChangeDisplayMode Handlers
    private void ExecuteChangeDisplayMode(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;

        // When calling command on code-behind, e.Parameter will be null.
        if (e.Parameter == null)
        {
            // Adds one to the mode's integer value and wraps at 4; menu items instead pass "1" to
            // "4" to pick a mode directly.
            this.DisplayMode = (DisplayMode)(((int)this.DisplayMode + 1) % 4);
        }
        else if ((e.Parameter as string).Equals("1"))
        {
            this.DisplayMode = DisplayMode.Mode1;
        }
        else if ((e.Parameter as string).Equals("2"))
        {
            this.DisplayMode = DisplayMode.Mode2;
        }
        else if ((e.Parameter as string).Equals("3"))
        {
            this.DisplayMode = DisplayMode.Mode3;
        }
        else if ((e.Parameter as string).Equals("4"))
        {
            this.DisplayMode = DisplayMode.Mode4;
        }
    }

    private void CanExecuteChangeDisplayMode(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // Repeat Handlers
    private void ExecuteRepeat(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;

        if (e.Parameter == null)  // When calling command on code-behind, e.Parameter will be null.
        {
            // Adds one to the repeat mode's integer value and wraps at 2; menu items pass their
            // own element names instead.
            this.RepeatMode = (RepeatMode)(((int)this.RepeatMode + 1) % 2);
        }
        else if ((e.Parameter as string).Equals("RepeatAllChannelsContextMenuItem"))
        {
            this.RepeatMode = RepeatMode.RepeatAllChannels;
        }
        else if ((e.Parameter as string).Equals("RepeatCurrentChannelContextMenuItem"))
        {
            this.RepeatMode = RepeatMode.RepeatCurrentChannel;
        }
    }

    private void CanExecuteRepeat(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // Refresh Handlers
    private void ExecuteRefresh(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Flashes the refresh icon, then sends the refresh request.
        this.SetupStateIcon("icon-refresh");
        this.OnRefresh();
    }

    private void CanExecuteRefresh(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // RotateClockwise Handlers
    private void ExecuteRotateClockwise(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Flashes the rotate icon, then asks to rotate the photo.
        this.SetupStateIcon("icon-rotate-clockwise");
        this.OnRotateClockwise();
    }

    private void CanExecuteRotateClockwise(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // RotateCounterClockwise Handlers
    private void ExecuteRotateCounterClockwise(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        this.SetupStateIcon("icon-rotate-counterclockwise");
        this.OnRotateCounterClockwise();
    }

    private void CanExecuteRotateCounterClockwise(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // Goto Handlers
    private void ExecuteGoto(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Flashes the goto icon, then toggles goto.
        this.SetupStateIcon("icon-goto");
        this.OnGoto();
    }

    private void CanExecuteGoto(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // ScreenRotate Handlers
    private void ExecuteScreenRotate(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Toggles ScreenMode between LandScape and Portrait.
        this.ScreenMode = this.ScreenMode == ScreenMode.LandScape ? ScreenMode.Portrait : ScreenMode.LandScape;
    }

    private void CanExecuteScreenRotate(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // SwitchFullScreen Handlers
    private void ExecuteSwitchFullScreen(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;

        // Because && binds tighter than ||, the window is restored when the parameter is "FromESC"
        // or it is already maximized; the restored Width and Height are reported.
        if (e.Parameter != null && e.Parameter as string == "FromESC" || this.WindowState == WindowState.Maximized)
        {
            this.WindowState = WindowState.Normal;
            Size playerSize = new Size(this.Width, this.Height);
            DFTM.Instance.SendMsg((int)MSG.Player_Window_Size_Change, playerSize);
        }
        else if (this.WindowState == WindowState.Normal)
        {
            // Only a normal window is maximized, a minimized one is left as is; the primary
            // screen's bounds, read through Windows Forms, are reported as the new player size.
            this.WindowState = WindowState.Maximized;
            Size playerSize;
            System.Drawing.Rectangle resolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            playerSize = new Size(resolution.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
            DFTM.Instance.SendMsg((int)MSG.Player_Window_Size_Change, playerSize);
        }
    }

    private void CanExecuteSwitchFullScreen(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // Minimize Handlers
    private void ExecuteMinimize(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Minimizing the shared owner takes the player and both panel windows with it.
        Owner.WindowState = WindowState.Minimized;
    }

    private void CanExecuteMinimize(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // Close Handlers
    private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Closing the owner is the one path that closes the player, since its own Closing event is
        // always cancelled.
        Owner.Close();
    }

    private void CanExecuteClose(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    // ChangeTimePerSlide Handlers
    private void ExecuteChangeTimePerSlide(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;

        // Menu items pass these strings; null or unknown parameters leave TimePerSlide unchanged.
        switch (e.Parameter as string)
        {
            case "3Sec":
                this.TimePerSlide = TimerPerSlide.ThreeSec;
                break;
            case "5Sec":
                this.TimePerSlide = TimerPerSlide.FiveSec;
                break;
            case "10Sec":
                this.TimePerSlide = TimerPerSlide.TenSec;
                break;
            case "30Sec":
                this.TimePerSlide = TimerPerSlide.ThirtySec;
                break;
            case "1Min":
                this.TimePerSlide = TimerPerSlide.OneMin;
                break;
            case "10Min":
                this.TimePerSlide = TimerPerSlide.TenMin;
                break;
            case "1Hour":
                this.TimePerSlide = TimerPerSlide.OneHour;
                break;
            case "1Day":
                this.TimePerSlide = TimerPerSlide.OneDay;
                break;
            default:
                break;
        }
    }

    private void CanExecuteChangeTimePerSlide(object sender, CanExecuteRoutedEventArgs e)
    {
        e.Handled = true;
        e.CanExecute = true;
    }

    public void addPlayerContent(UIElement player)
    {
        // A VisualBrush paints the given element into Player's fill; Uniform scales it to fit
        // while keeping its aspect ratio.
        VisualBrush containerBrush = new VisualBrush(player);
        containerBrush.Stretch = Stretch.Uniform;
        Player.Fill = containerBrush;
    }

    /// <summary>
    /// Handle Play button click event.
    /// </summary>
    public void OnPlay()
    {
        // Tag must hold the evtaTixMain instance; every handler below that casts it relies on
        // this.
        evtaTixMain mainApp = (evtaTixMain)this.Tag;
        mainApp.OnButtonPlayClick();

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Play, null);
        // Playing turns the loading indicator on.
        this.OnLoading = true;

        // _paused is tracked only while the main window is hidden; OnClosing reads it to avoid
        // pausing twice.
        if (!mainApp.IsVisible)
        {
            mainApp._paused = false;
        }
    }

    /// <summary>
    /// Handle Pause button click event.
    /// </summary>
    public void OnPause()
    {
        evtaTixMain mainApp = (evtaTixMain)this.Tag;
        mainApp.OnButtonPauseClick();

        // Pausing hides the loading indicator before the pause command is sent.
        this.OnLoading = false;
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Pause, null);

        if (!mainApp.IsVisible)
        {
            mainApp._paused = true;
        }
    }

    /// <summary>
    /// Handle CH+ button click event.
    /// </summary>
    public void OnNextChannel()
    {
        // Switching channels shows the loading indicator and tells the main application that
        // playback is running.
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_NextChannel, null);
        this.OnLoading = true;

        evtaTixMain mainApp = (evtaTixMain)this.Tag;
        mainApp.OnButtonPlayClick();
    }

    /// <summary>
    /// Handle CH- button click event.
    /// </summary>
    public void OnPrevChannel()
    {
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_PreviousChannel, null);
        this.OnLoading = true;

        evtaTixMain mainApp = (evtaTixMain)this.Tag;
        mainApp.OnButtonPlayClick();
    }

    /// <summary>
    /// Handle &lt;&lt;(PrevPhoto) button click event.
    /// </summary>
    public void OnPrevPhoto()
    {
        // Photo navigation shows the loading indicator while the new photo arrives.
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_PreviousPhoto, null);
        this.OnLoading = true;
    }

    /// <summary>
    /// Handle &gt;&gt;(NextPhoto) button click event.
    /// </summary>
    public void OnNextPhoto()
    {
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_NextPhoto, null);
        this.OnLoading = true;
    }

    /// <summary>
    /// Handle Mode button click event.
    /// </summary>
    /// <param name="newMode"></param>
    public void OnDisplayModeChange(DisplayMode newMode)
    {
        // Mode1 to Mode4 become 1 to 4; anything else becomes 0, which is sent with a null
        // payload.
        int modeIndex = 0;

        switch (newMode)
        {
            case DisplayMode.Mode1:
                modeIndex = 1;
                break;
            case DisplayMode.Mode2:
                modeIndex = 2;
                break;
            case DisplayMode.Mode3:
                modeIndex = 3;
                break;
            case DisplayMode.Mode4:
                modeIndex = 4;
                break;
            default:
                modeIndex = 0;
                break;
        }

        evtaTixMain mainApp = (evtaTixMain)this.Tag;
        // Keeps the main application's mode menu in step before broadcasting.
        mainApp.setMenuitemMode(modeIndex);

        if (modeIndex == 0)
        {
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_OnModeChanged, null);
        }
        else
        {
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_OnModeChanged, modeIndex);
        }
    }

    /// <summary>
    /// Handle Repeat button click event.
    /// </summary>
    /// <param name="newMode"></param>
    public void OnRepeatModeChange(RepeatMode newMode)
    {
        // Writes ChannelRepeat into the setting taken from PlayerGeneralSetting, broadcasts it,
        // and mirrors it into the main menu.
        GeneralSetting generalSetting = this.PlayerGeneralSetting;

        if (newMode == RepeatMode.RepeatCurrentChannel)
        {
            generalSetting.ChannelRepeat = false;
        }
        else
        {
            generalSetting.ChannelRepeat = true;
        }

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
        (this.Tag as evtaTixMain).setMenuitemSetting(generalSetting);
    }

    /// <summary>
    /// Handle Refresh button click event.
    /// </summary>
    public void OnRefresh()
    {
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Refresh, null);
        this.OnLoading = true;
    }

    /// <summary>
    /// Handle Rotate Left button click event.
    /// </summary>
    public void OnRotateCounterClockwise()
    {
        // Photo rotation messages carry no payload and do not show the loading indicator.
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_RotatePhotoCounterClockwise, null);
    }

    /// <summary>
    /// Handle Rotate Right button click event.
    /// </summary>
    public void OnRotateClockwise()
    {
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_RotatePhotoClockwise, null);
    }

    /// <summary>
    /// Handle Goto button click event.
    /// </summary>
    public void OnGoto()
    {
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_ToggleGoto, null);
    }

    /// <summary>
    /// Handle portrait/landscape mode change button click event.
    /// </summary>
    /// <param name="newScreenMode"></param>
    public void OnScreenRotate(ScreenMode newScreenMode)
    {
        evtaTixMain mainApp = (evtaTixMain)this.Tag;
        // The flag flips on every rotation; OnClosing flips it once more when closing in portrait,
        // so one rotation to portrait followed by a close leaves it as it was before.
        mainApp.IsEmbaddedPlayerRotate = !mainApp.IsEmbaddedPlayerRotate;

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_ScreenRotate, null);

        Size playerSize = new Size(this.Width, this.Height);
        DFTM.Instance.SendMsg((int)MSG.Player_Window_Size_Change, playerSize);
    }

    /// <summary>
    /// Handle embeded player closing.
    /// </summary>
    public void OnClosing()
    {
        evtaTixMain mainApp = (evtaTixMain)this.Tag;

        // Only acts when the main window is hidden and the status data says something is playing.
        if (!mainApp.IsVisible && _allMsgData.IsPlaying)
        {
            DeviceInfo focusDevice = null;

            // The first entry of the main device tree is taken as the focus device.
            if (mainApp.tvDevice.Items.Count != 0)
            {
                focusDevice = (mainApp.tvDevice.Items[0] as treeviewContent).MyDeviceInfo;
            }

            // Pauses when there is no such device or it is not transmitting, and only if playback
            // is not already paused.
            if (focusDevice == null ||
                (focusDevice != null && focusDevice.IsTransmit == false))
            {
                if (!mainApp._paused)
                {
                    DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Pause, null);
                    mainApp.OnButtonPauseClick();
                }
            }
        }

        // Clears the main application's reference to this player.
        mainApp.Player = null;

        // Closing in portrait sends one more rotate command and flips the rotation flag back.
        if (this.ScreenMode == ScreenMode.Portrait)
        {
            DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_ScreenRotate, null);
            mainApp.IsEmbaddedPlayerRotate = !mainApp.IsEmbaddedPlayerRotate;
        }

        // Forces a collection and waits for pending finalizers before returning.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Handle TimePerSlide button click event.
    /// </summary>
    /// <param name="timePerSlide"></param>
    public void OnTimerPerSlideChange(TimerPerSlide timePerSlide)
    {
        GeneralSetting generalSetting = this.PlayerGeneralSetting;

        // Inverse of the mapping in the PlayerGeneralSetting setter; OneDay is 3600 × 24 = 86400
        // seconds, the same value the setter recognizes.
        switch (timePerSlide)
        {
            case TimerPerSlide.ThreeSec:
                generalSetting.ImageInterval = 3;
                break;
            case TimerPerSlide.FiveSec:
                generalSetting.ImageInterval = 5;
                break;
            case TimerPerSlide.TenSec:
                generalSetting.ImageInterval = 10;
                break;
            case TimerPerSlide.ThirtySec:
                generalSetting.ImageInterval = 30;
                break;
            case TimerPerSlide.OneMin:
                generalSetting.ImageInterval = 60;
                break;
            case TimerPerSlide.TenMin:
                generalSetting.ImageInterval = 600;
                break;
            case TimerPerSlide.OneHour:
                generalSetting.ImageInterval = 3600;
                break;
            case TimerPerSlide.OneDay:
                generalSetting.ImageInterval = 3600 * 24;
                break;
            default:
                break;
        }

        // Broadcasts the changed setting and mirrors it into the main application's menu.
        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
        (this.Tag as evtaTixMain).setMenuitemSetting(generalSetting);
    }

    private void menuitem_AutoRotate_Click(object sender, RoutedEventArgs e)
    {
        GeneralSetting generalSetting = this.PlayerGeneralSetting;

        // The menu item's checked state after the click decides the stored "1" or "0".
        if (menuitem_AutoRotate.IsChecked)
        {
            generalSetting.AutoRotate = "1";
        }
        else
        {
            generalSetting.AutoRotate = "0";
        }

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
        (this.Tag as evtaTixMain).setMenuitemSetting(generalSetting);
    }

    private void menuitem_Zoom_Click(object sender, RoutedEventArgs e)
    {
        if (zoomCheckedItem != null)
            zoomCheckedItem.IsChecked = false;

        // The clicked item becomes the single checked zoom item.
        zoomCheckedItem = (sender as MenuItem);
        zoomCheckedItem.IsChecked = true;

        GeneralSetting generalSetting = this.PlayerGeneralSetting;
        evtaTixMain mainApp = (evtaTixMain)this.Tag;

        // The item name selects the code "2", "1" or "0"; an unrecognized name leaves ZoomStatus
        // unchanged.
        switch (zoomCheckedItem.Name)
        {
            case "menuitem_disableZoom":
                generalSetting.ZoomStatus = "2";
                break;
            case "menuitem_enableZoom":
                generalSetting.ZoomStatus = "1";
                break;
            case "menuitem_enableZoomFillScreen":
                generalSetting.ZoomStatus = "0";
                break;
            default:
                break;
        }

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
        (this.Tag as evtaTixMain).setMenuitemSetting(generalSetting);
    }

    private void menuitem_showTime_Click(object sender, RoutedEventArgs e)
    {
        // Stores the item's new checked state as ShowDateTime.
        GeneralSetting generalSetting = this.PlayerGeneralSetting;

        if (menuitem_showTime.IsChecked)
        {
            generalSetting.ShowDateTime = true;
        }
        else
        {
            // The main window's matching item is set directly here, and setMenuitemSetting is not
            // called.
            generalSetting.ShowDateTime = false;
        }

        (this.Tag as evtaTixMain).menuitem_ShowDateTime.IsChecked = menuitem_showTime.IsChecked;

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
    }

    private void menuitem_AlwaysTop_Click(object sender, RoutedEventArgs e)
    {
        // Only the stored preference is updated and broadcast; Topmost itself follows through the
        // binding set up in OnLoaded.
        GeneralSetting generalSetting = this.PlayerGeneralSetting;

        if (AlwaysOnTopContextMenuItem.IsChecked)
        {
            generalSetting.PlayerAlwaysOnTop = true;
        }
        else
        {
            generalSetting.PlayerAlwaysOnTop = false;
        }

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
    }

    private void Menuitem_Transitions_Click(object sender, RoutedEventArgs e)
    {
        if (transitionsCheckedItem != null)
            transitionsCheckedItem.IsChecked = false;

        transitionsCheckedItem = (sender as MenuItem);
        transitionsCheckedItem.IsChecked = true;

        GeneralSetting generalSetting = this.PlayerGeneralSetting;

        // The clicked item's position in the transitions submenu is stored as Effect;
        // SetTransitionsItems does the reverse lookup.
        int index = this.menuitem_Transitions.ItemContainerGenerator.IndexFromContainer(transitionsCheckedItem);

        generalSetting.Effect = index;

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
        (this.Tag as evtaTixMain).setMenuitemSetting(generalSetting);
    }

    public void SetTransitionsItems(int index)
    {
        if (transitionsCheckedItem != null)
            transitionsCheckedItem.IsChecked = false;

        // The index must be within the transitions submenu for the cast and check to work.
        transitionsCheckedItem = (this.menuitem_Transitions.Items[index] as MenuItem);
        transitionsCheckedItem.IsChecked = true;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // Cancelling keeps this window from closing on its own.
        e.Cancel = true;

        // We trigger Owner's Close method, so we can have the Owner close all popup windows & itself.
        this.Owner.Close();
    }

    private void Menuitem_DateFormate_Click(object sender, RoutedEventArgs e)
    {
        if (dateFormatCheckedItem != null)
            dateFormatCheckedItem.IsChecked = false;

        dateFormatCheckedItem = (sender as MenuItem);
        dateFormatCheckedItem.IsChecked = true;

        GeneralSetting generalSetting = _generalSetting;
        // The clicked item's position in the date submenu is stored as a string, then mirrored to
        // the main window and broadcast.
        generalSetting.DateFormat = this.menuitem_dateFormate.ItemContainerGenerator.IndexFromContainer(dateFormatCheckedItem).ToString();

        (this.Tag as evtaTixMain).SetMenuitemDateFormate(generalSetting.DateFormat);

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
    }

    public void SetMenuitemDateFormat(string type)
    {
        int index = 0;
        // TryParse leaves index at 0 for non-numeric text, so the first item gets checked while
        // the raw string is still stored.
        int.TryParse(type, out index);

        if (dateFormatCheckedItem != null)
            dateFormatCheckedItem.IsChecked = false;

        dateFormatCheckedItem = (this.menuitem_dateFormate.Items[index] as MenuItem);
        dateFormatCheckedItem.IsChecked = true;

        _generalSetting.DateFormat = type;
    }

    private void Menuitem_TimeFormate_Click(object sender, RoutedEventArgs e)
    {
        if (timeFormatCheckedItem != null)
            timeFormatCheckedItem.IsChecked = false;

        timeFormatCheckedItem = (sender as MenuItem);
        timeFormatCheckedItem.IsChecked = true;

        GeneralSetting generalSetting = _generalSetting;
        // Same as the date handler, for the time-format submenu.
        generalSetting.TimeFormat = this.menuitem_timeFormate.ItemContainerGenerator.IndexFromContainer(timeFormatCheckedItem).ToString();

        (this.Tag as evtaTixMain).SetMenuitemTimeFormate(generalSetting.TimeFormat);

        DigitalFrame.TerminalManager.DFTM.Instance.SendMsg((int)DigitalFrame.StructureDefine.MSG.Command_Setting_General_Change, generalSetting);
    }

    public void SetMenuitemTimeFormat(string type)
    {
        int index = 0;
        // Non-numeric text again falls back to the first item.
        int.TryParse(type, out index);

        if (timeFormatCheckedItem != null)
            timeFormatCheckedItem.IsChecked = false;

        timeFormatCheckedItem = (this.menuitem_timeFormate.Items[index] as MenuItem);
        timeFormatCheckedItem.IsChecked = true;

        _generalSetting.TimeFormat = type;
    }

    private void SetupStateIcon(string baseFileName)
    {
        // No flash while IsInitialize is true.
        if (IsInitialize)
        {
            return;
        }

        // Builds a pack URI into the running assembly's Images/Player folder, naming the file
        // after the given base name plus .bmp.
        string uriString = $"pack://application:,,,/{Assembly.GetExecutingAssembly().GetName().Name};component/Images/Player/{baseFileName}.bmp";

        // A previous flash is jumped 10 seconds in, well past its 0.5-second end.
        foreach (KeyValuePair<Animatable, ClockController> item in _stateIconAnims)
        {
            item.Value.SeekAlignedToLastTick(TimeSpan.FromSeconds(10), TimeSeekOrigin.BeginTime);
        }

        _stateIconAnims.Clear();

        BitmapImage newStateIcon = Utility.LoadIcon(uriString);

        StateIcon.Source = newStateIcon;
        newStateIcon.Freeze();

        // The icon stays fully opaque from 0 to 0.3 seconds, fades linearly to transparent by 0.5
        // seconds, and its image is cleared on completion.
        DoubleAnimationUsingKeyFrames fadeAnim = new DoubleAnimationUsingKeyFrames();
        fadeAnim.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, TimeSpan.FromSeconds(0)));
        fadeAnim.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, TimeSpan.FromSeconds(0.3)));
        fadeAnim.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, TimeSpan.FromSeconds(0.5)));
        fadeAnim.Completed += ((sender, e) =>
        {
            StateIcon.Source = null;
        });
        AnimationClock fadeClock = fadeAnim.CreateClock();
        _stateIconAnims.Add(fadeAnim, fadeClock.Controller);

        StateIcon.ApplyAnimationClock(Image.OpacityProperty, fadeClock);
    }

    private void OnResizeStart(object sender, DragStartedEventArgs e)
    {
        e.Handled = true;
        // Resizing only works in normal mode.
        if (this.WindowState != WindowState.Normal)
        {
            return;
        }

        // Records the screen position and current size and captures the mouse so the drag keeps
        // working outside the grip.
        _resizeOrigin = this.PointToScreen(Mouse.GetPosition(this));
        _playerContainerSize = this.RenderSize;
        this._resizeOriginX = _resizeOrigin.X;
        this._resizeOriginY = _resizeOrigin.Y;

        (sender as UIElement).CaptureMouse();
    }

    private void OnResizeDelta(object sender, DragDeltaEventArgs e)
    {
        e.Handled = true;

        if (this.WindowState != WindowState.Normal)
        {
            return;
        }

        double newWidth = 0;
        double newHeight = 0;

        // Movement is measured from the drag start, not from the previous event, and added to the
        // start size.
        Point positionScreen = this.PointToScreen(Mouse.GetPosition(this));
        double mouseDeltaX = positionScreen.X - this._resizeOriginX;
        double mouseDeltaY = positionScreen.Y - this._resizeOriginY;
        if (sender == this.BottomResizer)
        {
            // Bottom grip: height grows by the vertical movement and width follows the ratio; from
            // 600 by 360 a 60-pixel drag gives 420 high and 420 × 216 / 129.6 = 700 wide.
            newHeight = (this._playerContainerSize.Height + mouseDeltaY);
            newWidth = newHeight * (this._MinWidth / this._MinHeight);

            // If either side would reach its minimum or less, the window snaps to the minimum
            // size.
            if (newWidth <= this._MinWidth || newHeight <= this._MinHeight)
            {
                this.Width = this._MinWidth;
                this.Height = this._MinHeight;
            }
            else
            {
                this.Width = newWidth;
                this.Height = newHeight;
            }
        }
        else if (sender == this.RightResizer)
        {
            // Right grip: width grows with the horizontal movement and height follows the ratio.
            newWidth = (this._playerContainerSize.Width + mouseDeltaX);
            newHeight = newWidth / (this._MinWidth / this._MinHeight);

            if (newWidth <= this._MinWidth || newHeight <= this._MinHeight)
            {
                this.Width = this._MinWidth;
                this.Height = this._MinHeight;
            }
            else
            {
                this.Width = newWidth;
                this.Height = newHeight;
            }
        }
        else if (sender == this.TopResizer)
        {
            // Top grip: dragging up (negative movement) grows the height.
            newHeight = (this._playerContainerSize.Height - mouseDeltaY);
            newWidth = newHeight * (this._MinWidth / this._MinHeight);

            if (newWidth <= this._MinWidth || newHeight <= this._MinHeight)
            {
                this.Width = this._MinWidth;
                this.Height = this._MinHeight;
            }
            else
            {
                // Top is raised by the height growth so the bottom edge stays in place.
                this.Top -= (newHeight - this.Height);
                this.Width = newWidth;
                this.Height = newHeight;
            }
        }
        else if (sender == this.LeftResizer)
        {
            // Left grip: dragging left grows the width.
            newWidth = (this._playerContainerSize.Width - mouseDeltaX);
            newHeight = newWidth / (this._MinWidth / this._MinHeight);

            if (newWidth <= this._MinWidth || newHeight <= this._MinHeight)
            {
                this.Width = this._MinWidth;
                this.Height = this._MinHeight;
            }
            else
            {
                // Left is shifted by the width growth so the right edge stays in place.
                mouseDeltaX = newWidth - this.Width;
                this.Width = newWidth;
                this.Height = newHeight;
                this.Left -= mouseDeltaX;
            }
        }
        else if (sender == this.Resizer)
        {
            // Corner grip: the larger movement, compared at the aspect ratio, wins and the other
            // is derived; dx 100 and dy 20 give 100 > 33.3, so dy becomes 60 and 600 by 360
            // becomes 700 by 420.
            if (mouseDeltaX > (mouseDeltaY * (this._MinWidth / this._MinHeight)))
            {
                mouseDeltaY = (mouseDeltaX * (this._MinHeight / this._MinWidth));
            }
            else
            {
                mouseDeltaX = (mouseDeltaY * (this._MinWidth / this._MinHeight));
            }
            newWidth = Math.Max((this._playerContainerSize.Width + mouseDeltaX), this._MinWidth);
            newHeight = Math.Max((this._playerContainerSize.Height + mouseDeltaY), this._MinHeight);

            this.Width = newWidth;
            this.Height = newHeight;
        }

        // Reset to the drag start so the next delta is again measured from there.
        this._resizeOriginX = _resizeOrigin.X;
        this._resizeOriginY = _resizeOrigin.Y;
    }

    private void OnResizeComplete(object sender, DragCompletedEventArgs e)
    {
        // Ignored outside normal mode, matching the start handler.
        e.Handled = true;
        if (this.WindowState != WindowState.Normal)
        {
            return;
        }

        (sender as UIElement).ReleaseMouseCapture();

        // Reports the final size once the drag ends.
        Size playerSize = new Size(this.Width, this.Height);
        DFTM.Instance.SendMsg((int)MSG.Player_Window_Size_Change, playerSize);
    }
}
