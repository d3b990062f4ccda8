/*
 * Partial WPF control class that configures and renders text overlays (photo indicator, EXIF time,
 * resource, album name and message), the fog layer, an avatar and a multi-panel menu. Each text
 * overlay keeps its settings in plain fields that its Begin method hands to a loader.
 * _LoadAlbumName renders the text to a bitmap, adds a glow and wraps the result in a label whose
 * background comes from an effect delegate. Every overlay has its own
 * Animatable-to-ClockController dictionary, and its Pause, Resume and Finish methods act on all
 * entries of that dictionary. The menu setters create their labels on the first set, then refresh
 * label content while keeping the raw values for the getters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Drawing.FontFamily;
using Point = System.Windows.Point;
using Size = System.Windows.Size;


namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        /// <summary>
        /// Signature of the static Callbacktrans hook: no arguments, no result.
        /// </summary>
        public delegate void CallBackFinishTransition();

        /// <summary>
        /// Image transition signature: receives the host grid, the outgoing and incoming images, a
        /// duration and a controller dictionary of the same shape the Pause/Resume/Finish methods
        /// walk.
        /// </summary>
        private delegate void EffectDelegate(Grid grid, System.Windows.Controls.Image prevImage, System.Windows.Controls.Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers);

        /// <summary>
        /// Text effect signature, chosen from TextTransitionEffect in _LoadAlbumName; it gets the
        /// per-line rectangles, the rendered drawing, seconds per line, how many lines are visible
        /// at once and the repeat behavior, and returns the brush used as the overlay label's
        /// background.
        /// </summary>
        private delegate VisualBrush TextEffectDelegate(List<RectangleF> rects, DrawingVisual subtitleImage, double durationPerLine, int linesShownOnce, RepeatBehavior repeat, Dictionary<Animatable, ClockController> animControllers);

        /// <summary>
        /// Static, so a single callback is shared by every ImageModule, including both singleton
        /// instances; null until assigned.
        /// </summary>
        public static CallBackFinishTransition Callbacktrans = null;

        /// <summary>
        /// Backing fields for Instance and Instance2; each is created lazily on first access and
        /// then reused.
        /// </summary>
        private static ImageModule _instance = null;
        private static ImageModule _instance2 = null;
        /// <summary>
        /// The fade-out currently in flight, if any. Its Completed handler acts only while this
        /// field still refers to it, so clearing or replacing the field cancels the deferred menu
        /// change.
        /// </summary>
        private DoubleAnimation _menuFadeOut = null;

        #region NextPhotoIndicatorProperty
        /// <summary>
        /// Registered with String.Empty as its default value.
        /// </summary>
        public static readonly DependencyProperty NextPhotoIndicatorProperty =
                DependencyProperty.Register("NextPhotoIndicator", typeof(string), typeof(ImageModule), new FrameworkPropertyMetadata(String.Empty));
        #endregion

        #region PrePhotoIndicatorProperty
        /// <summary>
        /// Registered with "N/A" as its default value.
        /// </summary>
        public static readonly DependencyProperty PrePhotoIndicatorProperty =
            DependencyProperty.Register("PrePhotoIndicator", typeof(string), typeof(ImageModule), new FrameworkPropertyMetadata("N/A"));
        #endregion

        #region PhotoIndicator properties
        /// <summary>
        /// Plain field-backed settings: the setters store the value and do nothing else, so a
        /// change shows only when the indicator is loaded again.
        /// </summary>
        public System.Drawing.Size PhotoIndicatorSize
        {
            get { return _photoIndicatorSize; }
            set { _photoIndicatorSize = value; }
        }
        public String PhotoIndicatorText
        {
            get { return _photoIndicatorText; }
            set { _photoIndicatorText = value; }
        }

        public System.Drawing.Font PhotoIndicatorFont
        {
            get { return _photoIndicatorFont; }
            set { _photoIndicatorFont = value; }
        }

        public System.Drawing.Color PhotoIndicatorColor
        {
            get { return _photoIndicatorColor; }
            set { _photoIndicatorColor = value; }
        }

        /// <summary>
        /// Forwards to _photoIndicator, so that label must exist before the getter or setter is
        /// used.
        /// </summary>
        public Brush PhotoIndicatorBg
        {
            get { return _photoIndicator.Background; }
            set { _photoIndicator.Background = value; }
        }

        public System.Windows.Media.Color PhotoIndicatorGlowColor
        {
            get { return _photoIndicatorGlowColor; }
            set { _photoIndicatorGlowColor = value; }
        }

        public double PhotoIndicatorDurationPerLine
        {
            get { return _photoIndicatorDurationPerLine; }
            set { _photoIndicatorDurationPerLine = value; }
        }

        public int PhotoIndicatorLinesShownOnce
        {
            get { return _photoIndicatorLinesShownOnce; }
            set { _photoIndicatorLinesShownOnce = value; }
        }

        public RepeatBehavior PhotoIndicatorRepeatBehavior
        {
            get { return _photoIndicatorRepeatBehavior; }
            set { _photoIndicatorRepeatBehavior = value; }
        }
        
        public TextTransitionEffect PhotoIndicatorEffect
        {
            get { return _photoIndicatorEffect; }
            set { _photoIndicatorEffect = value; }
        }

        /// <summary>
        /// Starts the photo indicator by delegating to _LoadPhotoIndicator.
        /// </summary>
        public void BeginPhotoIndicator()
        {
            _LoadPhotoIndicator();
        }

        public Visibility PhotoIndicatorVisibility
        {
            get { return _photoIndicator.Visibility; }
            set
            {
                _photoIndicator.Visibility = value;
            }
        }

        /// <summary>
        /// True while the controller dictionary holds at least one clock; it turns false after
        /// FinishPhotoIndicatorTransition clears it.
        /// </summary>
        public bool IsPhotoIndicatorOnTransition
        {
            get { return _photoIndicatorAnimControllers.Values.Count > 0; }
        }

        /// <summary>
        /// Pauses each stored clock in place; with an empty dictionary it does nothing.
        /// </summary>
        public void PausePhotoIndicatorTransition()
        {
            foreach (var pair in _photoIndicatorAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Pause();
            }
        }

        /// <summary>
        /// Resumes each stored clock from where it was paused.
        /// </summary>
        public void ResumePhotoIndicatorTransition()
        {
            foreach (var pair in _photoIndicatorAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Resume();
            }
        }

        /// <summary>
        /// ClockController.Remove detaches each clock from the properties it animates, and the
        /// dictionary is cleared only after the loop so it is not changed while being enumerated.
        /// Clearing makes IsPhotoIndicatorOnTransition false and keeps a later load from touching
        /// stale clocks.
        /// </summary>
        public void FinishPhotoIndicatorTransition()
        {
            foreach (var pair in _photoIndicatorAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Remove();
            }

            _photoIndicatorAnimControllers.Clear();
        }
        #endregion

        #region EXIFTimeIndicator properties
        /// <summary>
        /// EXIF time settings use the same plain-field pattern as the photo indicator, with their
        /// own controller dictionary.
        /// </summary>
        public System.Drawing.Size EXIFTimeSize
        {
            get { return _eXIFTimeSize; }
            set { _eXIFTimeSize = value; }
        }
        public String EXIFTimeText
        {
            get { return _eXIFTimeText; }
            set { _eXIFTimeText = value; }
        }

        public System.Drawing.Font EXIFTimeFont
        {
            get { return _eXIFTimeFont; }
            set { _eXIFTimeFont = value; }
        }

        public System.Drawing.Color EXIFTimeColor
        {
            get { return _eXIFTimeColor; }
            set { _eXIFTimeColor = value; }
        }

        /// <summary>
        /// Reads and writes _eXIFTime directly, so the label must already exist.
        /// </summary>
        public Brush EXIFTimeBg
        {
            get { return _eXIFTime.Background; }
            set { _eXIFTime.Background = value; }
        }

        public System.Windows.Media.Color EXIFTimeGlowColor
        {
            get { return _eXIFTimeGlowColor; }
            set { _eXIFTimeGlowColor = value; }
        }

        public double EXIFTimeDurationPerLine
        {
            get { return _eXIFTimeDurationPerLine; }
            set { _eXIFTimeDurationPerLine = value; }
        }

        public int EXIFTimeLinesShownOnce
        {
            get { return _eXIFTimeLinesShownOnce; }
            set { _eXIFTimeLinesShownOnce = value; }
        }

        public RepeatBehavior EXIFTimeRepeatBehavior
        {
            get { return _eXIFTimeRepeatBehavior; }
            set { _eXIFTimeRepeatBehavior = value; }
        }

        public TextTransitionEffect EXIFTimeEffect
        {
            get { return _eXIFTimeEffect; }
            set { _eXIFTimeEffect = value; }
        }

        public void BeginEXIFTime()
        {
            _LoadEXIFTime();
        }

        public Visibility EXIFTimeVisibility
        {
            get { return _eXIFTime.Visibility; }
            set
            {
                _eXIFTime.Visibility = value;
            }
        }

        /// <summary>
        /// Non-empty _eXIFTimeAnimControllers means an EXIF time animation is registered.
        /// </summary>
        public bool IsEXIFTimeOnTransition
        {
            get { return _eXIFTimeAnimControllers.Values.Count > 0; }
        }

        public void PauseEXIFTimeTransition()
        {
            foreach (var pair in _eXIFTimeAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Pause();
            }
        }

        public void ResumeEXIFTimeTransition()
        {
            foreach (var pair in _eXIFTimeAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Resume();
            }
        }

        /// <summary>
        /// Removes every EXIF time clock and then empties the dictionary, so IsEXIFTimeOnTransition
        /// reports false afterwards.
        /// </summary>
        public void FinishEXIFTimeTransition()
        {
            foreach (var pair in _eXIFTimeAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Remove();
            }

            _eXIFTimeAnimControllers.Clear();
        }

        #endregion

        #region Resource properties
        /// <summary>
        /// Resource overlay settings, stored in fields and consumed by _LoadResource.
        /// </summary>
        public System.Drawing.Size ResourceSize
        {
            get { return _resourceSize; }
            set { _resourceSize = value; }
        }
        public String ResourceText
        {
            get { return _resourceText; }
            set { _resourceText = value; }
        }

        public System.Drawing.Font ResourceFont
        {
            get { return _resourceFont; }
            set { _resourceFont = value; }
        }

        public System.Drawing.Color ResourceColor
        {
            get { return _resourceColor; }
            set { _resourceColor = value; }
        }

        /// <summary>
        /// Backed by the _resource label rather than a field.
        /// </summary>
        public Brush ResourceBg
        {
            get { return _resource.Background; }
            set { _resource.Background = value; }
        }

        public System.Windows.Media.Color ResourceGlowColor
        {
            get { return _resourceGlowColor; }
            set { _resourceGlowColor = value; }
        }

        public double ResourceDurationPerLine
        {
            get { return _resourceDurationPerLine; }
            set { _resourceDurationPerLine = value; }
        }

        public int ResourceLinesShownOnce
        {
            get { return _resourceLinesShownOnce; }
            set { _resourceLinesShownOnce = value; }
        }

        public RepeatBehavior ResourceRepeatBehavior
        {
            get { return _resourceRepeatBehavior; }
            set { _resourceRepeatBehavior = value; }
        }

        public TextTransitionEffect ResourceEffect
        {
            get { return _resourceEffect; }
            set { _resourceEffect = value; }
        }

        public void BeginResource()
        {
            _LoadResource();
        }
        public Visibility ResourceVisibility
        {
            get { return _resource.Visibility; }
            set
            {
                _resource.Visibility = value;
            }
        }

        /// <summary>
        /// Reflects whether _resourceAnimControllers currently holds any clocks.
        /// </summary>
        public bool IsResourceOnTransition
        {
            get { return _resourceAnimControllers.Values.Count > 0; }
        }

        public void PauseResourceTransition()
        {
            foreach (var pair in _resourceAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Pause();
            }
        }

        public void ResumeResourceTransition()
        {
            foreach (var pair in _resourceAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Resume();
            }
        }

        /// <summary>
        /// Detaches all resource clocks and empties the dictionary; calling it twice in a row is
        /// harmless because the second loop finds nothing.
        /// </summary>
        public void FinishResourceTransition()
        {
            foreach (var pair in _resourceAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Remove();
            }

            _resourceAnimControllers.Clear();
        }
        #endregion

        #region AlbumName properties
        /// <summary>
        /// Album name settings; _LoadAlbumName reads these properties at the moment it runs.
        /// </summary>
        public String AlbumNameText
        {
            get { return _albumNameText; }
            set { _albumNameText = value; }
        }

        public System.Drawing.Font AlbumNameFont
        {
            get { return _albumNameFont; }
            set { _albumNameFont = value; }
        }

        public System.Drawing.Color AlbumNameColor
        {
            get { return _albumNameColor; }
            set { _albumNameColor = value; }
        }

        /// <summary>
        /// _LoadAlbumName replaces _albumName with a new Label and does not copy this brush, so a
        /// background set here before BeginAlbumName is lost on the new label.
        /// </summary>
        public Brush AlbumNameBg
        {
            get { return _albumName.Background; }
            set { _albumName.Background = value; }
        }

        public System.Windows.Media.Color AlbumNameGlowColor
        {
            get { return _albumNameGlowColor; }
            set { _albumNameGlowColor = value; }
        }

        public double AlbumNameDurationPerLine
        {
            get { return _albumNameDurationPerLine; }
            set { _albumNameDurationPerLine = value; }
        }

        public int AlbumNameLinesShownOnce
        {
            get { return _albumNameLinesShownOnce; }
            set { _albumNameLinesShownOnce = value; }
        }

        public RepeatBehavior AlbumNameRepeatBehavior
        {
            get { return _albumNameRepeatBehavior; }
            set { _albumNameRepeatBehavior = value; }
        }

        public TextTransitionEffect AlbumNameEffect
        {
            get { return _albumNameEffect; }
            set { _albumNameEffect = value; }
        }

        /// <summary>
        /// Rebuilds the album name overlay through _LoadAlbumName, which first finishes any running
        /// album name transition.
        /// </summary>
        public void BeginAlbumName()
        {
            _LoadAlbumName();
        }

        /// <summary>
        /// Applies only to the current _albumName label; the label created by the next
        /// BeginAlbumName starts with the default visibility.
        /// </summary>
        public Visibility AlbumNameVisibility
        {
            get { return _albumName.Visibility; }
            set
            {
                _albumName.Visibility = value;
            }
        }

        /// <summary>
        /// Becomes true only if the chosen effect delegate adds clocks to
        /// _albumNameAnimControllers; the rotated layout never calls a delegate.
        /// </summary>
        public bool IsAlbumNameOnTransition
        {
            get { return _albumNameAnimControllers.Values.Count > 0; }
        }
        
        public void PauseAlbumNameTransition()
        {
            foreach (var pair in _albumNameAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Pause();
            }
        }

        public void ResumeAlbumNameTransition()
        {
            foreach (var pair in _albumNameAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Resume();
            }
        }

        /// <summary>
        /// Called at the start of _LoadAlbumName, so the old clocks are removed before a new effect
        /// can register any.
        /// </summary>
        public void FinishAlbumNameTransition()
        {
            foreach (var pair in _albumNameAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Remove();
            }

            _albumNameAnimControllers.Clear();
        }
        #endregion

        #region Fog properties
        /// <summary>
        /// Forwards to the _fog control's Background.
        /// </summary>
        public Brush FogBg
        {
            get { return _fog.Background; }
            set { _fog.Background = value; }
        }
        #endregion

        #region Message properties
        /// <summary>
        /// Message text, color and font are plain fields consumed by _LoadMessage.
        /// </summary>
        public String Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public System.Drawing.Color MessageColor
        {
            get { return _messageColor; }
            set { _messageColor = value; }
        }

        public System.Drawing.Font MessageFont
        {
            get { return _messageFont; }
            set { _messageFont = value; }
        }
        /// <summary>
        /// Shows or hides the fog layer through _fog.Visibility, even though it is grouped with the
        /// message settings.
        /// </summary>
        public Visibility FogVisibility
        {
            get { return _fog.Visibility; }
            set
            {
                _fog.Visibility = value;
            }
        }

        public double MessageDurationPerLine
        {
            get { return _messageDurationPerLine; }
            set { _messageDurationPerLine = value; }
        }

        public int MessageLinesShownOnce
        {
            get { return _messageLinesShownOnce; }
            set { _messageLinesShownOnce = value; }
        }

        public RepeatBehavior MessageRepeatBehavior
        {
            get { return _messageRepeatBehavior; }
            set { _messageRepeatBehavior = value; }
        }

        public TextTransitionEffect MessageEffect
        {
            get { return _messageEffect; }
            set { _messageEffect = value; }
        }

        /// <summary>
        /// Starts the message overlay through _LoadMessage.
        /// </summary>
        public void BeginMessage()
        {
            _LoadMessage();
        }

        /// <summary>
        /// Checks whether _messageAnimControllers holds any clocks.
        /// </summary>
        public bool IsMessageOnTransition
        {
            get { return _messageAnimControllers.Values.Count > 0; }
        }
        
        public void PauseMessageTransition()
        {
            foreach (var pair in _messageAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Pause();
            }
        }

        public void ResumeMessageTransition()
        {
            foreach (var pair in _messageAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Resume();
            }
        }

        /// <summary>
        /// Removes the message clocks and clears the dictionary, which ends IsMessageOnTransition.
        /// </summary>
        public void FinishMessageTransition()
        {
            foreach (var pair in _messageAnimControllers)
            {
                var animatable = pair.Key;
                var controller = pair.Value;
                controller.Remove();
            }

            _messageAnimControllers.Clear();
        }
        #endregion

        #region Avatar methods

        /// <summary>
        /// Thin forwarders to _LoadAvatar and _FinishAvatar.
        /// </summary>
        public void BeginAvatar()
        {
            _LoadAvatar();
        }
        public void FinishAvatar()
        {
            _FinishAvatar();
        }

        /// <summary>
        /// Path kept in _Avatarpath; setting it loads nothing.
        /// </summary>
        public String AvatarPath
        {
            get { return _Avatarpath; }
            set { _Avatarpath = value; }
        }

        #endregion

        #region Menu Properties
        /// <summary>
        /// While a fade-out is pending, _menuType still holds the old type, so the getter does not
        /// return None until the fade completes.
        /// </summary>
        public MenuType MenuType
        {
            get { return _menuType; }
            set
            {

                // Coming from None, the menu grid fades from 0 to 0.9 opacity over half a second.
                if (_menuType == MenuType.None)
                {
                    var fadeInAnimation = new DoubleAnimation(0, 0.9, System.TimeSpan.FromSeconds(0.5));
                    _menuGrid.BeginAnimation(OpacityProperty, fadeInAnimation);
                }

                // Switching to None defers the state change: _menuType and _UpdateMenu change only
                // when the 0.9-to-0 fade completes. If the current type is also None, this fade
                // replaces the fade-in just started, and the grid ends at opacity 0.
                if (value == MenuType.None)
                {
                    var fadeOutAnimation = new DoubleAnimation(0.9, 0, System.TimeSpan.FromSeconds(0.5));
                    _menuFadeOut = fadeOutAnimation;
                    fadeOutAnimation.Completed += (sender, e) =>
                                                      {
                                                          // A later non-None set nulls _menuFadeOut, and a
                                                          // later None set replaces it; either way this stale
                                                          // handler returns without touching the menu.
                                                          if (_menuFadeOut != fadeOutAnimation)
                                                          {
                                                              return;
                                                          }
                                                          _menuFadeOut = null;
                                                          _menuType = value;
                                                          _UpdateMenu();
                                                      };
                    _menuGrid.BeginAnimation(OpacityProperty, fadeOutAnimation);
                }
                else
                {
                    // Cancels a pending fade-out. DoubleAnimation(to, duration) starts from the
                    // current animated opacity, so the grid eases back to 0.9 instead of jumping.
                    if (_menuFadeOut != null)
                    {
                        _menuFadeOut = null;
                        _menuGrid.BeginAnimation(OpacityProperty, new DoubleAnimation(0.9, System.TimeSpan.FromSeconds(0.5)));
                    }
                    // Non-None types take effect at once, even while the opacity is still
                    // animating.
                    _menuType = value;
                    _UpdateMenu();
                }
            }
        }

        /// <summary>
        /// The first set sizes the backing array from the count _AddMenuLabels returns for the
        /// labels it adds. Later sets reuse both the array and the labels, so value must have at
        /// least as many entries as the panel has children, and every child must be a Label.
        /// </summary>
        public Object[] MenuHints
        {
            get { return _originalMenuHints; }
            set
            {
                _originalMenuHints = _originalMenuHints ?? new object[_AddMenuLabels(_menuHintPanel, value.Length)];
                for (int i = 0; i < _menuHintPanel.Children.Count; i++)
                {
                    _originalMenuHints[i] = value[i];
                    (_menuHintPanel.Children[i] as Label).Content = _LoadIcon(value[i]);
                }
            }
        }

        /// <summary>
        /// After the background changes, the current sub-menu and browser selections are applied
        /// again through their select methods.
        /// </summary>
        public System.Windows.Media.Brush MenuTitleBackground
        {
            get { return _menuTitle.Background; }
            set
            {
                _menuTitle.Background = value;
                _SelectSubMenuItem(_selectedSubMenuItem);
                _SelectBrowserMenuItem(_selectedBrowserMenuItem);
            }
        }

        /// <summary>
        /// The raw value is kept in _originalTitle so the getter returns what the caller set, not
        /// the content produced by _LoadIcon.
        /// </summary>
        public object MenuTitle
        {
            get { return _originalTitle; }
            set 
            {
                _originalTitle = value;
                _menuTitle.Content = _LoadIcon(value); 
            }
        }

        /// <summary>
        /// The getter returns the stored raw objects, not the label content built from them.
        /// </summary>
        public Object[][] MainMenuItems
        {
            get { return _originalMainMenuItems; }
            set
            {
                // The first set builds one DockPanel of labels per row of value, with a spacer
                // label between rows.
                if (_originalMainMenuItems == null)
                {
                    _originalMainMenuItems = new object[value.Length][];
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (i > 0) { _mainMenuItemsPanel.Children.Add(new Label()); }
                        DockPanel itemPanel = new DockPanel();
                        _originalMainMenuItems[i] = new object[_AddMenuLabels(itemPanel, value[i].Length)];
                        _mainMenuItemsPanel.Children.Add(itemPanel);
                    }
                }
                // Rows sit at even child indexes because of the spacers, so child i maps to row i
                // / 2. For example, 3 rows give 5 children, and child 4 maps to row 2. The panel
                // layout comes only from the first set: later sets must supply at least that many
                // rows, each at least as long as its label panel.
                for (int i = 0; i < _mainMenuItemsPanel.Children.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        var itemPanel = _mainMenuItemsPanel.Children[i] as DockPanel;
                        for (int j = 0; j < itemPanel.Children.Count; j++)
                        {
                            _originalMainMenuItems[i / 2][j] = value[i / 2][j];
                            (itemPanel.Children[j] as Label).Content = _LoadIcon(value[i / 2][j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The setter goes through _SelectMainMenuItem; the getter reports _selectedMainMenuItem.
        /// </summary>
        public int SelectedMainMenuItem {
            get { return _selectedMainMenuItem; }
            set { _SelectMainMenuItem(value); }
        }

        /// <summary>
        /// Same lazy build-then-refresh pattern as MenuHints, applied to _subMenuItemsPanel.
        /// </summary>
        public Object[] SubMenuItems
        {
            get { return _originalSubMenuItems; }
            set
            {
                _originalSubMenuItems = _originalSubMenuItems ?? new object[_AddMenuLabels(_subMenuItemsPanel, value.Length)];
                for (int i = 0; i < _subMenuItemsPanel.Children.Count; i++)
                {
                    _originalSubMenuItems[i] = value[i];
                    (_subMenuItemsPanel.Children[i] as Label).Content = _LoadIcon(value[i]);
                }
            }
        }

        public int SelectedSubMenuItem
        {
            get { return _selectedSubMenuItem; }
            set { _SelectSubMenuItem(value); }
        }

        /// <summary>
        /// Unlike the other menu setters, content comes from _LoadThumbnail instead of _LoadIcon.
        /// </summary>
        public Object[] BrowserMenuItms
        {
            get { return _originalBrowserMenuItems; }
            set
            {
                _originalBrowserMenuItems = _originalBrowserMenuItems ?? new object[_AddMenuLabels(_browserMenuItemsPanel, value.Length)];
                for (int i = 0; i < _browserMenuItemsPanel.Children.Count; i++)
                {
                    _originalBrowserMenuItems[i] = value[i];
                    (_browserMenuItemsPanel.Children[i] as Label).Content = _LoadThumbnail(value[i]);
                }
            }
        }

        public int SelectedBrowserMenuItem
        {
            get { return _selectedBrowserMenuItem; }
            set { _SelectBrowserMenuItem(value); }
        }

        /// <summary>
        /// Navigation labels follow the same pattern: labels are added once, and each later set
        /// rewrites their content.
        /// </summary>
        public Object[] MenuNavigations
        {
            get { return _originalMenuNavigations; }
            set
            {
                _originalMenuNavigations = _originalMenuNavigations ?? new object[_AddMenuLabels(_menuNavPanel, value.Length)];
                for (int i = 0; i < _menuNavPanel.Children.Count; i++)
                {
                    _originalMenuNavigations[i] = value[i];
                    (_menuNavPanel.Children[i] as Label).Content = _LoadIcon(value[i]);
                }
            }
        }

        /// <summary>
        /// Creates neither labels nor the array. _originalMenuStates must already be non-null and
        /// at least as long as _menuStatePanel's child count, and value must be too.
        /// </summary>
        public Object[] MenuStates
        {
            get { return _originalMenuStates; }
            set
            {
                for (int i = 0; i < _menuStatePanel.Children.Count; i++)
                {
                    _originalMenuStates[i] = value[i];
                    (_menuStatePanel.Children[i] as Label).Content = _LoadIcon(value[i]);
                }
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Snapshots the Grid inside RootDisplay. If the Viewbox child is not a Grid, the "as" cast
        /// passes null to the overload.
        /// </summary>
        public System.Drawing.Bitmap Snapshot(double width, double heigt)
        {
            return Snapshot(RootDisplay.Child as Grid, width, heigt);
        }
        #endregion
        /// <summary>
        /// Lazily created on first access and returned unchanged afterwards. Constructing a WPF
        /// control requires an STA thread, so the first access must happen on one.
        /// </summary>
        public static ImageModule Instance
        {
            get            {
                if (_instance == null)                {                    _instance = new ImageModule();                }
                return _instance;
            }
        }
        /// <summary>
        /// A second, independent lazy instance; it shares no state with Instance apart from static
        /// fields such as Callbacktrans.
        /// </summary>
        public static ImageModule Instance2
        {
            get
            {
                if (_instance2 == null) { _instance2 = new ImageModule(); }
                return _instance2;
            }
        }

        /// <summary>
        /// Exposes the _rootDisplay Viewbox that Snapshot renders from.
        /// </summary>
        public Viewbox RootDisplay
        {
            get
            {
                return _rootDisplay;
            }
        }

        #region Implementation

        private void _LoadAlbumName()
        {
            // Removes the previous album name clocks and empties the dictionary before any new
            // effect is wired up.
            FinishAlbumNameTransition();

            // Convert.ToInt32 rounds to the nearest even integer on a tie, so an output width of
            // 799.5 becomes 800 and 800.5 also becomes 800.
            var size = new System.Drawing.Size(Convert.ToInt32(OutputSize.Width), Convert.ToInt32(OutputSize.Height));
            var rects = new List<RectangleF>();

            Bitmap text = null;
            // NONE renders into the fixed AlbumNameSize box with one rectangle covering it. SCROLL
            // and FADEIN (and any unlisted value) render at full output size and get one rectangle
            // per line. MARQUEE uses the cascaded renderer.
            switch (AlbumNameEffect)
            {
                case TextTransitionEffect.NONE:
                    text = Text2Bitmap(AlbumNameText, AlbumNameSize, AlbumNameFont, AlbumNameColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near);
                    var rect = new RectangleF(0, 0, AlbumNameSize.Width, AlbumNameSize.Height);
                    rects = new List<RectangleF>();
                    rects.Add(rect);

                    // Only the NONE bitmap is rotated here. If RotateFlip throws, the method
                    // returns with the old transition already finished and the current label left
                    // in place.
                    if (LayoutAngle == "90")
                    {
                        try
                        {
                            text.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                    break;
                case TextTransitionEffect.SCROLL:
                    text = Text2Bitmap(AlbumNameText, size, AlbumNameFont, AlbumNameColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, out rects);
                    break;
                case TextTransitionEffect.FADEIN:
                default:
                    text = Text2Bitmap(AlbumNameText, size, AlbumNameFont, AlbumNameColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, out rects);
                    break;
                case TextTransitionEffect.MARQUEE:
                    text = Text2CascadedBitmap(AlbumNameText, size, AlbumNameFont, AlbumNameColor, System.Drawing.Color.Transparent, StringAlignment.Near, out rects);
                    break;
            }

            // Text2Bitmap or Text2CascadedBitmap may leave no bitmap; in that case the overlay is
            // left as it was.
            if (text == null)
            {
                return;
            }
            // The glow image is built from the text bitmap and the layout angle. A null result
            // aborts the load before any label is replaced.
            var subtitleImage = ApplyOuterGlowEffect(text, AlbumNameGlowColor, LayoutAngle);
            if (subtitleImage == null)            {                return;            }

            using (subtitleImage)
            {
                // -1 means show every line at once. For example, 5 line rectangles with -1 gives
                // rCount 5, and a setting of 2 gives 2.
                var rCount = AlbumNameLinesShownOnce == -1 ? rects.Count : AlbumNameLinesShownOnce;

                DrawingVisual drawing = new DrawingVisual();
                DrawingContext drawingContext = drawing.RenderOpen();
                // Mode4 draws the plain text bitmap and skips the glow image; the other modes draw
                // the glow version. Either way it is drawn at the origin at its pixel size.
                if (DisplayMode == LayoutStyle.Mode4)
                {
                    drawingContext.DrawImage(Bitmap2BitmapSource(text),
                        new System.Windows.Rect(new Point(0, 0),
                        new System.Windows.Size(text.Width, text.Height)));
                }
                else
                {
                    drawingContext.DrawImage(Bitmap2BitmapSource(subtitleImage),
                        new System.Windows.Rect(new Point(0, 0),
                        new System.Windows.Size(subtitleImage.Width, subtitleImage.Height)));
                }
                
                // The DrawingVisual's content is committed only when the context is closed, so
                // this must happen before the drawing is used in a brush.
                drawingContext.Close();

                // NONE has no case of its own and reaches NoEffectText through default.
                TextEffectDelegate de;
                switch (AlbumNameEffect)
                {
                    case TextTransitionEffect.FADEIN:
                        de = FadeText;
                        break;
                    case TextTransitionEffect.SCROLL:
                        de = ScrollText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        de = MarqueeText;
                        break;
                    default:
                        de = NoEffectText;
                        break;
                }

                // The inner label carries the brush; the outer _albumName is a new Label that
                // hosts it as Content.
                var albumName = new Label();
                _albumName = new Label();
                // The rotated layout uses a static VisualBrush and never calls the effect
                // delegate, so no clocks are registered and the rotated overlay does not animate.
                if (LayoutAngle == "90")
                {
                    albumName.Background = new VisualBrush(drawing);
                    albumName.Width = text.Width;
                    albumName.Height = text.Height;
                    albumName.Padding = new Thickness(0, 0, 0, 0);
                    
                    // The 480 width is applied outside Mode4 only; the 800 height is applied in
                    // every mode.
                    if (DisplayMode != LayoutStyle.Mode4)
                    {
                        _albumName.Width = 480;
                    }
                    
                    _albumName.Height = 800;
                }
                else
                {
                    // The visible height is the number of lines times the first line's height; for
                    // example, rCount 2 with 40-pixel lines gives 80. rects must not be empty,
                    // because rects[0] is read here.
                    albumName.Height = rCount * rects[0].Height;
                    albumName.Width = rects[0].Width;
                    albumName.Padding = new Thickness(0, 0, 0, 0);
                    // The delegate receives _albumNameAnimControllers, which is how its clocks
                    // become reachable from the Pause, Resume and Finish methods.
                    albumName.Background = de(rects, drawing, AlbumNameDurationPerLine, rCount, AlbumNameRepeatBehavior, _albumNameAnimControllers);

                    _albumName.Width = Math.Min(size.Width, rects[0].Width);
                    _albumName.Height = Math.Min(size.Height, rCount * rects[0].Height);
                    // The later assignments win, so the outer label ends at 800 by 480 in this
                    // layout, the transpose of the rotated branch's 480 by 800.
                    _albumName.Width = 800;
                    _albumName.Height = 480;
                }
                // The inner label becomes the outer label's content whichever branch ran.
                _albumName.Content = albumName;
            }
            // The text bitmap is disposed after both drawing paths have read it; the glow image
            // was already disposed by the using block.
            text.Dispose();
        }
        #endregion
    }
}
