using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Drawing;
using SDI = System.Drawing.Imaging;   // this is to avoid clash on certain names
using System.Drawing.Drawing2D;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;
using Brush = System.Windows.Media.Brush;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        #region Load Title3
        /// <summary>
        /// Builds the animated title of slot 3. It calls FinishTitleTransition3 first, so the old
        /// title clocks are removed and _titleAnimControllers3 is empty before the new effect gets
        /// it. Without that call, stale controllers would stay in the dictionary,
        /// IsTitleOnTransition3 would report them, and later pause, resume or finish calls would
        /// act on old and new animations together.
        /// </summary>
        private void _LoadTitle3()
        {
            FinishTitleTransition3();

            List<System.Drawing.RectangleF> lineRects;
            Bitmap textBmp = null;
            TextTransitionEffect effect = TitleEffect3;
            // The marquee case renders a cascaded bitmap and every other case a plain one. In
            // both, lineRects receives one rectangle per line, and its count and first entry drive
            // all the sizing below.
            switch (effect)
            {
                case TextTransitionEffect.MARQUEE:
                    textBmp = Text2CascadedBitmap(TitleText3, _titleSize3, TitleFont3,
                        TitleFgColor3, Color.Transparent, StringAlignment.Center, out lineRects);
                    break;
                default:
                    textBmp = Text2Bitmap(TitleText3, _titleSize3, TitleFont3, TitleFgColor3, Color.Transparent, StringAlignment.Center, out lineRects);
                    break;
            }
            // A null bitmap ends the load here, after the old title animations have already been
            // removed, so _title3 keeps its previous content with no running title clocks.
            if (textBmp == null) return;

            #region Customize Based on Effects

            // The glow step takes the rendered text, the slot's WPF glow colour and the
            // LayoutAngle string; its result, not textBmp, is what gets drawn and sized below.
            Bitmap glowBmp = ApplyOuterGlowEffect(textBmp, TitleGlowColor3, LayoutAngle);

            // The finally block disposes the glow bitmap on every exit from this block, whether by
            // a normal finish, the early return just below or an exception from drawing or the
            // effect delegate.
            try
            {
                if (glowBmp == null) return;

                // A setting of -1 means show every rendered line; any other value is used as
                // given. For example, text split into 4 line rectangles gives 4 for -1 and 2 for a
                // setting of 2. The sizing below reads lineRects[0], so it needs at least one line
                // rectangle.
                int linesToBeShown = TitleLinesShownOnce3 == -1 ? lineRects.Count : TitleLinesShownOnce3;

                DrawingVisual dv = new DrawingVisual();
                // Disposing the DrawingContext at the end of the using block closes it, which
                // commits the drawn image to the visual before the effect delegate uses it.
                using (DrawingContext dc = dv.RenderOpen())
                {
                    // The glow bitmap is drawn at its own pixel size from the origin. The line
                    // rectangles in lineRects then map directly onto the drawing the effect
                    // animates.
                    dc.DrawImage(Bitmap2BitmapSource(glowBmp), new Rect(new Point(0, 0), new System.Windows.Size(glowBmp.Width, glowBmp.Height)));
                }

                // Picks the effect from TitleEffect3: SCROLL, FADEIN and MARQUEE each map to their
                // own routine, and any other value falls back to NoEffectText. MARQUEE here pairs
                // with the cascaded bitmap chosen in the first switch.
                TextEffectDelegate func;
                switch (TitleEffect3)
                {
                    case TextTransitionEffect.SCROLL:
                        func = ScrollText;
                        break;
                    case TextTransitionEffect.FADEIN:
                        func = FadeText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        func = MarqueeText;
                        break;
                    default:
                        func = NoEffectText;
                        break;
                }

                // A Label serves as a box of known size whose Background is the brush that the
                // effect returns, and zero padding keeps its area equal to the size set here.
                Label container = new Label();
                // The width comes from the first line only. Every line is assumed to share the
                // width and height of lineRects[0].
                container.Width = lineRects[0].Width;
                container.Height = linesToBeShown * lineRects[0].Height;
                container.Padding = new Thickness(0, 0, 0, 0);

                // Every effect routine receives the line rectangles, the visual, the per-line
                // duration, the number of visible lines, the repeat behaviour and
                // _titleAnimControllers3. That dictionary is the one that IsTitleOnTransition3,
                // PauseTitleTransition3, ResumeTitleTransition3 and FinishTitleTransition3 read.
                container.Background = func(lineRects, dv, TitleDurationPerLine3, linesToBeShown, TitleRepeatBehavior3, _titleAnimControllers3);

                _title3.Content = container;

                _title3.Width = _titleSize3.Width;
                _title3.Height = Math.Min(_titleSize3.Height, 10 + linesToBeShown * lineRects[0].Height);

                // dispose used resource
                textBmp.Dispose();
            }
            finally
            {
                if (glowBmp != null) glowBmp.Dispose();
            }
            #endregion
        }

        #endregion

        #region Load Title2
        /// <summary>
        /// Runs the same steps as _LoadTitle3 for slot 2: finish the old title clocks, render,
        /// glow, draw, pick the effect, then size _title2. It reads only the *2 properties and
        /// writes only _title2 and _titleAnimControllers2, so a change to one loader is not carried
        /// over to the other.
        /// </summary>
        private void _LoadTitle2()
        {
            FinishTitleTransition2();

            List<System.Drawing.RectangleF> lineRects;
            Bitmap textBmp = null;
            TextTransitionEffect effect = TitleEffect2;
            switch (effect)
            {
                case TextTransitionEffect.MARQUEE:
                    textBmp = Text2CascadedBitmap(TitleText2, _titleSize2, TitleFont2,
                        TitleFgColor2, Color.Transparent, StringAlignment.Center, out lineRects);
                    break;
                default:
                    textBmp = Text2Bitmap(TitleText2, _titleSize2, TitleFont2, TitleFgColor2, Color.Transparent, StringAlignment.Center, out lineRects);
                    break;
            }
            if (textBmp == null) return;

            #region Customize Based on Effects

            Bitmap glowBmp = ApplyOuterGlowEffect(textBmp, TitleGlowColor2, LayoutAngle);

            try
            {
                if (glowBmp == null) return;

                // As in slot 3, -1 shows all rendered lines, and the lineRects[0] reads below need
                // at least one rectangle.
                int linesToBeShown = TitleLinesShownOnce2 == -1 ? lineRects.Count : TitleLinesShownOnce2;

                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    dc.DrawImage(Bitmap2BitmapSource(glowBmp), new Rect(new Point(0, 0), new System.Windows.Size(glowBmp.Width, glowBmp.Height)));
                }

                TextEffectDelegate func;
                switch (TitleEffect2)
                {
                    case TextTransitionEffect.SCROLL:
                        func = ScrollText;
                        break;
                    case TextTransitionEffect.FADEIN:
                        func = FadeText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        func = MarqueeText;
                        break;
                    default:
                        func = NoEffectText;
                        break;
                }

                Label container = new Label();
                container.Width = lineRects[0].Width;
                container.Height = linesToBeShown * lineRects[0].Height;
                container.Padding = new Thickness(0, 0, 0, 0);

                // The effect gets _titleAnimControllers2, the dictionary behind
                // IsTitleOnTransition2 and the slot-2 pause, resume and finish methods.
                container.Background = func(lineRects, dv, TitleDurationPerLine2, linesToBeShown, TitleRepeatBehavior2, _titleAnimControllers2);

                _title2.Content = container;

                _title2.Width = _titleSize2.Width;
                // The same cap as in slot 3: the smaller of the configured height and 10 plus the
                // visible lines times the first line's height.
                _title2.Height = Math.Min(_titleSize2.Height, 10 + linesToBeShown * lineRects[0].Height);

                // dispose used resource
                textBmp.Dispose();
            }
            finally
            {
                if (glowBmp != null) glowBmp.Dispose();
            }
            #endregion
        }

        #endregion

        #region Begin Layout
        /// <summary>
        /// Forwards to _LoadLayout. The layout properties below only take part through that loader
        /// or through their own setters.
        /// </summary>
        public void BeginLayout()
        {
            _LoadLayout();
        }
        #endregion
        #region	Layout Angle

        /// <summary>
        /// Only stored. The title loaders pass it to ApplyOuterGlowEffect, so a new value shows on
        /// the next title load, not at once.
        /// </summary>
        public string LayoutAngle
        {
            get { return _layoutangle; }
            set { _layoutangle = value; }
        }

        #endregion

        #region	Display Mode

        public LayoutStyle DisplayMode
        {
            get { return _displaymode; }
            set { _displaymode = value; }
        }

        #endregion

        #region	Output Size

        /// <summary>
        /// The setter resizes the Grid inside RootDisplay at once. The as-cast gives null if that
        /// child is not a Grid, and setting Width on it would then throw, so RootDisplay.Child must
        /// be a Grid before this is set.
        /// </summary>
        public System.Windows.Size OutputSize
        {
            get { return _outputSize; }
            set
            {
                _outputSize = value;
                (this.RootDisplay.Child as Grid).Width = OutputSize.Width;
                (this.RootDisplay.Child as Grid).Height = OutputSize.Height;
            }
        }
        /// <summary>
        /// Only stored; nothing in these members reads it.
        /// </summary>
        public System.Windows.Size ImageSize
        {
            get { return imagesize; }
            set
            {
                imagesize = value;
            }
        }
        /// <summary>
        /// Writes the same RootDisplay Grid as OutputSize and OutputSize3, so whichever of the
        /// three setters ran last decides the grid's size.
        /// </summary>
        public System.Windows.Size OutputSize2
        {
            get { return _outputSize2; }
            set
            {
                _outputSize2 = value;
                (this.RootDisplay.Child as Grid).Width = OutputSize2.Width;
                (this.RootDisplay.Child as Grid).Height = OutputSize2.Height;
            }
        }

        /// <summary>
        /// Like OutputSize2, it resizes the shared RootDisplay Grid, replacing any size set through
        /// the other two.
        /// </summary>
        public System.Windows.Size OutputSize3
        {
            get { return _outputSize3; }
            set
            {
                _outputSize3 = value;
                (this.RootDisplay.Child as Grid).Width = OutputSize3.Width;
                (this.RootDisplay.Child as Grid).Height = OutputSize3.Height;
            }
        }

        #endregion

        #region	Layout

        /// <summary>
        /// Stores the layout and moves _TDContainer inside its parent Grid at once. PARALLEL puts
        /// it in row 0, column 1, spanning two rows; VERTICAL puts it in row 1, column 0, spanning
        /// two columns. Any other value is stored but leaves the container where it was.
        /// </summary>
        public DisplayLayout Layout
        {
            get { return _displayLayout; }
            set
            {
                _displayLayout = value;
                if (Layout == DisplayLayout.PARALLEL)
                {
                    Grid.SetRow(_TDContainer, 0);
                    Grid.SetColumn(_TDContainer, 1);
                    Grid.SetRowSpan(_TDContainer, 2);
                    Grid.SetColumnSpan(_TDContainer, 1);
                }
                else if (Layout == DisplayLayout.VERTICAL)
                {
                    Grid.SetRow(_TDContainer, 1);
                    Grid.SetColumn(_TDContainer, 0);
                    Grid.SetRowSpan(_TDContainer, 1);
                    Grid.SetColumnSpan(_TDContainer, 2);
                }
            }
        }
        #endregion

        #region Background Image

        /// <summary>
        /// The three background brushes are only stored, one per slot; setting them changes nothing
        /// on screen by itself.
        /// </summary>
        public Brush BgBrush
        {
            get { return _bgBrush; }
            set { _bgBrush = value; }
        }
        public Brush BgBrush2
        {
            get { return _bgBrush2; }
            set { _bgBrush2 = value; }
        }
        public Brush BgBrush3
        {
            get { return _bgBrush3; }
            set { _bgBrush3 = value; }
        }

        #endregion

        #region Source Image

        /// <summary>
        /// The paths and the Image objects below are stored per slot with no checks; a null or a
        /// missing file is not caught at this point.
        /// </summary>
        public string SourcePath
        {
            get { return _sourcePath; }
            set { _sourcePath = value; }
        }
        public string SourcePath2
        {
            get { return _sourcePath2; }
            set { _sourcePath2 = value; }
        }
        public string SourcePath3
        {
            get { return _sourcePath3; }
            set { _sourcePath3 = value; }
        }
        /// <summary>
        /// Holds a System.Drawing Image object as given, not a copy, so the caller's object and
        /// this property share one instance.
        /// </summary>
        public Image SourceStream
        {
            get { return _sourceStream; }
            set { _sourceStream = value; }
        }
        public Image SourceStream2
        {
            get { return _sourceStream2; }
            set { _sourceStream2 = value; }
        }
        public Image SourceStream3
        {
            get { return _sourceStream3; }
            set { _sourceStream3 = value; }
        }

        #endregion

        #region Transition Effect

        /// <summary>
        /// Effect and duration settings per slot are only stored and take effect on the next
        /// matching Next* call.
        /// </summary>
        public TransitionEffect TransitionEffect
        {
            get { return _transitionEffect; }
            set { _transitionEffect = value; }
        }

        public TransitionEffect TransitionEffect2
        {
            get { return _transitionEffect2; }
            set { _transitionEffect2 = value; }
        }
        public TransitionEffect TransitionEffect3
        {
            get { return _transitionEffect3; }
            set { _transitionEffect3 = value; }
        }


        #endregion

        #region Transition Duration

        public double TransitionDuration
        {
            get { return _transitionDuration; }
            set { _transitionDuration = value; }
        }

        public double TransitionDuration2
        {
            get { return _transitionDuration2; }
            set { _transitionDuration2 = value; }
        }
        public double TransitionDuration3
        {
            get { return _transitionDuration3; }
            set { _transitionDuration3 = value; }
        }


        #endregion

        #region Navigation Tracking

        /// <summary>
        /// Next, Next2 and Next3 each forward to their slot's image loader.
        /// </summary>
        public void Next()
        {
            _LoadImage();
        }
        public void Next2()
        {
            _LoadImage2();
        }
        public void Next3()
        {
            _LoadImage3();
        }


        /// <summary>
        /// True while the slot's transition dictionary has entries. In these members, only
        /// FinishTransition, FinishTransition2 and FinishTransition3 empty those dictionaries.
        /// </summary>
        public bool IsOnTransition
        {
            get { return _transitionAnimControllers.Values.Count > 0; }
        }
        public bool IsOnTransition2
        {
            get { return _transitionAnimControllers2.Values.Count > 0; }
        }
        public bool IsOnTransition3
        {
            get { return _transitionAnimControllers3.Values.Count > 0; }
        }


        #endregion

        #region Transition Playback Control

        /// <summary>
        /// Pauses only the first slot's transition clocks; ResumeTransition below likewise acts
        /// only on the first slot.
        /// </summary>
        public void PauseTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _transitionAnimControllers)
            {
                entry.Value.Pause();
            }
        }

        public void ResumeTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _transitionAnimControllers)
            {
                entry.Value.Resume();
            }
        }

        /// <summary>
        /// Calls Stop on each transition clock, while the rotation finishers use SkipToFill and the
        /// text finishers use Remove. It then clears the dictionary so that IsOnTransition turns
        /// false.
        /// </summary>
        public void FinishTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _transitionAnimControllers)
            {
                entry.Value.Stop();
            }
            _transitionAnimControllers.Clear();
        }

        /// <summary>
        /// Same as FinishTransition, for the slot-2 dictionary only.
        /// </summary>
        public void FinishTransition2()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _transitionAnimControllers2)
            {
                entry.Value.Stop();
            }
            _transitionAnimControllers2.Clear();
        }
        /// <summary>
        /// Same as FinishTransition, for the slot-3 dictionary only.
        /// </summary>
        public void FinishTransition3()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _transitionAnimControllers3)
            {
                entry.Value.Stop();
            }
            _transitionAnimControllers3.Clear();
        }

        #endregion

        #region Rotation Control

        /// <summary>
        /// Passes the target angle, direction and duration straight to _rotate.
        /// </summary>
        public void Rotate(Rotation toAngle, bool clockwise, double duration)
        {
            _rotate(toAngle, clockwise, duration);
        }

        public void RotateClockwise(double duration)
        {
            // Treats Rotation as four values numbered 0 to 3 and steps one forward with
            // wrap-around. From value 3, (3 + 1) % 4 = 0.
            Rotation toAngle = (Rotation)(((int)_rotationAngle + 1) % 4);
            _rotate(toAngle, true, duration);
        }

        public void RotateCounterClockwise(double duration)
        {
            // Adding 4 before the modulo keeps the result non-negative, because in C# -1 % 4 is
            // -1. From value 0, (0 - 1 + 4) % 4 = 3.
            Rotation toAngle = (Rotation)(((int)_rotationAngle - 1 + 4) % 4);
            _rotate(toAngle, false, duration);
        }
        /// <summary>
        /// Read-only here, so the angle can only change through _rotate.
        /// </summary>
        public Rotation CurrentRotationAngle
        {
            get { return _rotationAngle; }
        }
        #endregion

        #region Rotation Playback Control

        /// <summary>
        /// True while the slot's rotation dictionary has entries; only FinishRotation,
        /// FinishRotation2 and FinishRotation3 empty them in these members.
        /// </summary>
        public bool IsOnRotation
        {
            get { return _rotationAnimControllers.Values.Count > 0; }
        }
        public bool IsOnRotation2
        {
            get { return _rotationAnimControllers2.Values.Count > 0; }
        }
        public bool IsOnRotation3
        {
            get { return _rotationAnimControllers3.Values.Count > 0; }
        }



        /// <summary>
        /// Pauses only the first slot's rotation clocks; ResumeRotation below likewise acts only on
        /// the first slot.
        /// </summary>
        public void PauseRotation()
        {
            foreach (KeyValuePair<DoubleAnimation, ClockController> entry in _rotationAnimControllers)
            {
                entry.Value.Pause();
            }
        }

        public void ResumeRotation()
        {
            foreach (KeyValuePair<DoubleAnimation, ClockController> entry in _rotationAnimControllers)
            {
                entry.Value.Resume();
            }
        }

        /// <summary>
        /// SkipToFill moves each rotation clock straight to its fill period, so the rotation jumps
        /// to its end point instead of stopping midway. Clearing the dictionary afterwards makes
        /// IsOnRotation false.
        /// </summary>
        public void FinishRotation()
        {
            foreach (KeyValuePair<DoubleAnimation, ClockController> entry in _rotationAnimControllers)
            {
                entry.Value.SkipToFill();
            }
            _rotationAnimControllers.Clear();
        }

        /// <summary>
        /// Same as FinishRotation, for the slot-2 rotation dictionary.
        /// </summary>
        public void FinishRotation2()
        {
            foreach (KeyValuePair<DoubleAnimation, ClockController> entry in _rotationAnimControllers2)
            {
                entry.Value.SkipToFill();
            }
            _rotationAnimControllers2.Clear();
        }
        /// <summary>
        /// Same as FinishRotation, for the slot-3 rotation dictionary.
        /// </summary>
        public void FinishRotation3()
        {
            foreach (KeyValuePair<DoubleAnimation, ClockController> entry in _rotationAnimControllers3)
            {
                entry.Value.SkipToFill();
            }
            _rotationAnimControllers3.Clear();
        }

        #endregion

        #region Title Text Transition

        /// <summary>
        /// The title text, font and colour properties are only stored; the slot's BeginTitle* call
        /// reads them when it renders.
        /// </summary>
        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value; }
        }
        public string TitleText2
        {
            get { return _titleText2; }
            set { _titleText2 = value; }
        }

        public string TitleText3
        {
            get { return _titleText3; }
            set { _titleText3 = value; }
        }
        public System.Drawing.Font TitleFont
        {
            get { return _titleFont; }
            set { _titleFont = value; }
        }
        public System.Drawing.Font TitleFont2
        {
            get { return _titleFont2; }
            set { _titleFont2 = value; }
        }

        public System.Drawing.Font TitleFont3
        {
            get { return _titleFont3; }
            set { _titleFont3 = value; }
        }

        public System.Drawing.Color TitleFgColor
        {
            get { return _titleFgColor; }
            set { _titleFgColor = value; }
        }

        public System.Drawing.Color TitleFgColor2
        {
            get { return _titleFgColor2; }
            set { _titleFgColor2 = value; }
        }
        public System.Drawing.Color TitleFgColor3
        {
            get { return _titleFgColor3; }
            set { _titleFgColor3 = value; }
        }

        /// <summary>
        /// Unlike the text properties, this reads and writes _title.Background directly, so a
        /// change shows at once and does not wait for a reload.
        /// </summary>
        public Brush TitleBg
        {
            get { return _title.Background; }
            set { _title.Background = value; }
        }
        public Brush TitleBg2
        {
            get { return _title2.Background; }
            set { _title2.Background = value; }
        }
        public Brush TitleBg3
        {
            get { return _title3.Background; }
            set { _title3.Background = value; }
        }

        /// <summary>
        /// The glow colour is a WPF colour, while the text colour above is a System.Drawing colour.
        /// The loaders pass both, one beside the other, into the GDI+ rendering and glow steps.
        /// </summary>
        public System.Windows.Media.Color TitleGlowColor
        {
            get { return _titleGlowColor; }
            set { _titleGlowColor = value; }
        }
        public System.Windows.Media.Color TitleGlowColor2
        {
            get { return _titleGlowColor2; }
            set { _titleGlowColor2 = value; }
        }
        public System.Windows.Media.Color TitleGlowColor3
        {
            get { return _titleGlowColor3; }
            set { _titleGlowColor3 = value; }
        }

        /// <summary>
        /// Passed as the per-line duration to the chosen effect routine; what unit it uses is up to
        /// that routine.
        /// </summary>
        public double TitleDurationPerLine
        {
            get { return _titleDurationPerLine; }
            set { _titleDurationPerLine = value; }
        }
        public double TitleDurationPerLine2
        {
            get { return _titleDurationPerLine2; }
            set { _titleDurationPerLine2 = value; }
        }
        public double TitleDurationPerLine3
        {
            get { return _titleDurationPerLine3; }
            set { _titleDurationPerLine3 = value; }
        }

        /// <summary>
        /// -1 means show all rendered lines; any other value becomes the number of visible lines
        /// and sets the height of the title container.
        /// </summary>
        public int TitleLinesShownOnce
        {
            get { return _titleLinesShownOnce; }
            set { _titleLinesShownOnce = value; }
        }
        public int TitleLinesShownOnce2
        {
            get { return _titleLinesShownOnce2; }
            set { _titleLinesShownOnce2 = value; }
        }
        public int TitleLinesShownOnce3
        {
            get { return _titleLinesShownOnce3; }
            set { _titleLinesShownOnce3 = value; }
        }

        /// <summary>
        /// Passed unchanged to the effect routine together with the slot's controller dictionary.
        /// </summary>
        public RepeatBehavior TitleRepeatBehavior
        {
            get { return _titleRepeatBehavior; }
            set { _titleRepeatBehavior = value; }
        }
        public RepeatBehavior TitleRepeatBehavior2
        {
            get { return _titleRepeatBehavior2; }
            set { _titleRepeatBehavior2 = value; }
        }
        public RepeatBehavior TitleRepeatBehavior3
        {
            get { return _titleRepeatBehavior3; }
            set { _titleRepeatBehavior3 = value; }
        }

        public TextTransitionEffect TitleEffect
        {
            get { return _titleEffect; }
            set { _titleEffect = value; }
        }
        public TextTransitionEffect TitleEffect2
        {
            get { return _titleEffect2; }
            set { _titleEffect2 = value; }
        }
        public TextTransitionEffect TitleEffect3
        {
            get { return _titleEffect3; }
            set { _titleEffect3 = value; }
        }

        /// <summary>
        /// BeginTitle forwards to _LoadTitle, while BeginTitle2 and BeginTitle3 run the loaders at
        /// the top of this class.
        /// </summary>
        public void BeginTitle()
        {
            _LoadTitle();
        }
        public void BeginTitle2()
        {
            _LoadTitle2();
        }
        public void BeginTitle3()
        {
            _LoadTitle3();
        }

        /// <summary>
        /// Visibility goes straight to the title element, so hiding a title does not pause or
        /// finish its animation clocks.
        /// </summary>
        public Visibility TitleVisibility
        {
            get { return _title.Visibility; }
            set { _title.Visibility = value; }
        }
        public Visibility TitleVisibility2
        {
            get { return _title2.Visibility; }
            set { _title2.Visibility = value; }
        }
        public Visibility TitleVisibility3
        {
            get { return _title3.Visibility; }
            set { _title3.Visibility = value; }
        }

        /// <summary>
        /// True while the slot's title dictionary has entries. Loading a new title first empties it
        /// through the matching FinishTitleTransition call.
        /// </summary>
        public bool IsTitleOnTransition
        {
            get { return _titleAnimControllers.Values.Count > 0; }
        }
        public bool IsTitleOnTransition2
        {
            get { return _titleAnimControllers2.Values.Count > 0; }
        }
        public bool IsTitleOnTransition3
        {
            get { return _titleAnimControllers3.Values.Count > 0; }
        }


        /// <summary>
        /// The loaders render text into a bitmap of this size, use its width as the title width and
        /// its height as the upper limit of the title height.
        /// </summary>
        public System.Drawing.Size TitleSize
        {
            get { return _titleSize; }
            set { _titleSize = value; }
        }
        public System.Drawing.Size TitleSize2
        {
            get { return _titleSize2; }
            set { _titleSize2 = value; }
        }
        public System.Drawing.Size TitleSize3
        {
            get { return _titleSize3; }
            set { _titleSize3 = value; }
        }

        /// <summary>
        /// Both sizes are only stored here.
        /// </summary>
        public System.Drawing.Size ChannelNameSize
        {
            get { return _chnameSize; }
            set { _chnameSize = value; }
        }
        public System.Drawing.Size AlbumNameSize
        {
            get { return _albumNameSize; }
            set { _albumNameSize = value; }
        }

        /// <summary>
        /// Pauses each slot-1 title clock; the clocks stay in the dictionary, so
        /// IsTitleOnTransition stays true while paused.
        /// </summary>
        public void PauseTitleTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers)
            {
                entry.Value.Pause();
            }
        }
        public void PauseTitleTransition2()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers2)
            {
                entry.Value.Pause();
            }
        }

        public void PauseTitleTransition3()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers3)
            {
                entry.Value.Pause();
            }
        }


        /// <summary>
        /// Resumes each slot-1 title clock registered in the dictionary; calling it with no paused
        /// clocks only walks the dictionary.
        /// </summary>
        public void ResumeTitleTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers)
            {
                entry.Value.Resume();
            }
        }
        public void ResumeTitleTransition2()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers2)
            {
                entry.Value.Resume();
            }
        }
        public void ResumeTitleTransition3()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers3)
            {
                entry.Value.Resume();
            }
        }

        /// <summary>
        /// Remove takes each title clock off its animated property, so the property goes back to
        /// its base value instead of keeping the last animated one. Clearing the dictionary then
        /// makes IsTitleOnTransition false.
        /// </summary>
        public void FinishTitleTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers)
            {
                entry.Value.Remove();
            }
            _titleAnimControllers.Clear();
        }
        /// <summary>
        /// Called at the start of _LoadTitle2, so every new slot-2 title begins with an empty
        /// controller dictionary.
        /// </summary>
        public void FinishTitleTransition2()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers2)
            {
                entry.Value.Remove();
            }
            _titleAnimControllers2.Clear();
        }
        /// <summary>
        /// Called at the start of _LoadTitle3 for the same reason as FinishTitleTransition2.
        /// </summary>
        public void FinishTitleTransition3()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _titleAnimControllers3)
            {
                entry.Value.Remove();
            }
            _titleAnimControllers3.Clear();
        }

        #endregion

        #region Descript
        /// <summary>
        /// Only stored; the setter is written before the getter, but both just pass the field
        /// through.
        /// </summary>
        public bool IsExifinfo
        {
            set { _isExifInfo = value; }
            get { return _isExifInfo; }
        }
        /// <summary>
        /// Size here is System.Drawing.Size because of the alias at the top of the file, not the
        /// WPF Size used by OutputSize.
        /// </summary>
        public Size DescriptionSize
        {
            get { return _descriptionSize; }
            set { _descriptionSize = value; }
        }
        public string DescriptionText
        {
            get { return _descriptionText; }
            set { _descriptionText = value; }
        }
        public System.Drawing.Font DescriptionFont
        {
            get { return _descriptionFont; }
            set { _descriptionFont = value; }
        }

        public System.Drawing.Color DescriptionFgColor
        {
            get { return _descriptionFgColor; }
            set { _descriptionFgColor = value; }
        }
        public Brush DescriptionBg
        {
            get { return _description.Background; }
            set { _description.Background = value; }
        }
        /// <summary>
        /// As with the titles, the glow colour is a WPF colour and the text colour a System.Drawing
        /// colour.
        /// </summary>
        public System.Windows.Media.Color DescriptionGlowColor
        {
            get { return _descriptionGlowColor; }
            set { _descriptionGlowColor = value; }
        }
        public double DescriptionDurationPerLine
        {
            get { return _descriptionDurationPerLine; }
            set { _descriptionDurationPerLine = value; }
        }
        /// <summary>
        /// Whether -1 has the same meaning as for the titles depends on _LoadDescript, which
        /// BeginDescription calls.
        /// </summary>
        public int DescriptionLinesShownOnce
        {
            get { return _descriptionLinesShownOnce; }
            set { _descriptionLinesShownOnce = value; }
        }
        public RepeatBehavior DescriptionRepeatBehavior
        {
            get { return _descriptionRepeatBehavior; }
            set { _descriptionRepeatBehavior = value; }
        }
        public TextTransitionEffect DescriptionEffect
        {
            get { return _descriptionEffect; }
            set { _descriptionEffect = value; }
        }
        /// <summary>
        /// Forwards to _LoadDescript; the description settings above are only stored until this
        /// runs.
        /// </summary>
        public void BeginDescription()
        {
            _LoadDescript();
        }
        /// <summary>
        /// Only stored, as a shared System.Drawing Image object.
        /// </summary>
        public Image Mode4Image
        {
            get { return _mode4Image; }
            set { _mode4Image = value; }
        }
        public Visibility DescriptionVisibility
        {
            get { return _description.Visibility; }
            set { _description.Visibility = value; }
        }
        /// <summary>
        /// True while _descriptionAnimControllers has entries; FinishDescriptionTransition is the
        /// only member here that empties it.
        /// </summary>
        public bool IsDescriptionOnTransition
        {
            get { return _descriptionAnimControllers.Values.Count > 0; }
        }

        public void PauseDescriptionTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _descriptionAnimControllers)
            {
                entry.Value.Pause();
            }
        }


        public void ResumeDescriptionTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _descriptionAnimControllers)
            {
                entry.Value.Resume();
            }
        }
        /// <summary>
        /// Uses Remove, as the title finishers do, then clears the dictionary so
        /// IsDescriptionOnTransition turns false.
        /// </summary>
        public void FinishDescriptionTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _descriptionAnimControllers)
            {
                entry.Value.Remove();
            }
            _descriptionAnimControllers.Clear();
        }
        #endregion
        
        #region Indicator 箭头

        /// <summary>
        /// Backed by dependency properties rather than fields, so the values take part in WPF
        /// binding and styling. WPF bindings and XAML call GetValue and SetValue directly and
        /// bypass these wrappers, so any logic placed in them would not run on those paths.
        /// </summary>
        public string NextPhotoIndicator
        {
            get { return (string)GetValue(NextPhotoIndicatorProperty); }
            set { SetValue(NextPhotoIndicatorProperty, value); }
        }
        public string PrePhotoIndicator
        {
            get { return (string)GetValue(PrePhotoIndicatorProperty); }
            set { SetValue(PrePhotoIndicatorProperty, value); }
        }

        #endregion
        #region ChannelIndex

        /// <summary>
        /// Text, font and colour of the channel index are only stored until BeginChannelIndex runs.
        /// </summary>
        public string ChannelIndexText
        {
            get { return _chIndexText; }
            set { _chIndexText = value; }
        }
        public System.Drawing.Font ChannelIndexFont
        {
            get { return _chIndexFont; }
            set { _chIndexFont = value; }
        }

        public System.Drawing.Color ChannelIndexColor
        {
            get { return _chIndexColor; }
            set { _chIndexColor = value; }
        }
        /// <summary>
        /// Writes the background of the _chIndex element directly, so it shows at once.
        /// </summary>
        public Brush ChannelIndexBg
        {
            get { return _chIndex.Background; }
            set { _chIndex.Background = value; }
        }
        public System.Windows.Media.Color ChannelIndexGlowColor
        {
            get { return _chIndexGlowColor; }
            set { _chIndexGlowColor = value; }
        }
        public double ChannelIndexDurationPerLine
        {
            get { return _chIndexDurationPerLine; }
            set { _chIndexDurationPerLine = value; }
        }
        public int ChannelIndexLinesShownOnce
        {
            get { return _chIndexLinesShownOnce; }
            set { _chIndexLinesShownOnce = value; }
        }
        public RepeatBehavior ChannelIndexRepeatBehavior
        {
            get { return _chIndexRepeatBehavior; }
            set { _chIndexRepeatBehavior = value; }
        }
        public TextTransitionEffect ChannelIndexEffect
        {
            get { return _chIndexEffect; }
            set { _chIndexEffect = value; }
        }
        /// <summary>
        /// Forwards to _LoadChannelIndex.
        /// </summary>
        public void BeginChannelIndex()
        {
            _LoadChannelIndex();
        }

        public Visibility ChannelIndexVisibility
        {
            get { return _chIndex.Visibility; }
            set { _chIndex.Visibility = value; }
        }
        /// <summary>
        /// True while _chIndexAnimControllers has entries; only FinishChannelIndexTransition
        /// empties it here.
        /// </summary>
        public bool IsChannelIndexOnTransition
        {
            get { return _chIndexAnimControllers.Values.Count > 0; }
        }

        public void PauseChannelIndexTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _chIndexAnimControllers)
            {
                entry.Value.Pause();
            }
        }


        public void ResumeChannelIndexTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _chIndexAnimControllers)
            {
                entry.Value.Resume();
            }
        }
        /// <summary>
        /// Removes each channel-index clock so the animated values go back to their base values,
        /// then clears the dictionary.
        /// </summary>
        public void FinishChannelIndexTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _chIndexAnimControllers)
            {
                entry.Value.Remove();
            }
            _chIndexAnimControllers.Clear();
        }


        #endregion
        #region ChannelName

        /// <summary>
        /// The channel-name settings are only stored until BeginChannelName runs.
        /// </summary>
        public string ChannelNameText
        {
            get { return _chNameText; }
            set { _chNameText = value; }
        }
        public System.Drawing.Font ChannelNameFont
        {
            get { return _chNameFont; }
            set { _chNameFont = value; }
        }

        public System.Drawing.Color ChannelNameColor
        {
            get { return _chNameColor; }
            set { _chNameColor = value; }
        }

        /// <summary>
        /// Writes the background of the _chName element directly, so the change shows at once.
        /// </summary>
        public Brush ChannelNameBg
        {
            get { return _chName.Background; }
            set { _chName.Background = value; }
        }

        public System.Windows.Media.Color ChannelNameGlowColor
        {
            get { return _chNameGlowColor; }
            set { _chNameGlowColor = value; }
        }
        public double ChannelNameDurationPerLine
        {
            get { return _chNameDurationPerLine; }
            set { _chNameDurationPerLine = value; }
        }
        public int ChannelNameLinesShownOnce
        {
            get { return _chNameLinesShownOnce; }
            set { _chNameLinesShownOnce = value; }
        }
        public RepeatBehavior ChannelNameRepeatBehavior
        {
            get { return _chNameRepeatBehavior; }
            set { _chNameRepeatBehavior = value; }
        }
        public TextTransitionEffect ChannelNameEffect
        {
            get { return _chNameEffect; }
            set { _chNameEffect = value; }
        }


        /// <summary>
        /// Forwards to _LoadChannelName.
        /// </summary>
        public void BeginChannelName()
        {
            _LoadChannelName();
        }

        public Visibility ChannelNameVisibility
        {
            get { return _chName.Visibility; }
            set { _chName.Visibility = value; }
        }
        /// <summary>
        /// True while _chNameAnimControllers has entries; only FinishChannelNameTransition empties
        /// it here.
        /// </summary>
        public bool IsChannelNameOnTransition
        {
            get { return _chNameAnimControllers.Values.Count > 0; }
        }

        public void PauseChannelNameTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _chNameAnimControllers)
            {
                entry.Value.Pause();
            }
        }


        public void ResumeChannelNameTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _chNameAnimControllers)
            {
                entry.Value.Resume();
            }
        }
        /// <summary>
        /// Removes each channel-name clock, then clears the dictionary so IsChannelNameOnTransition
        /// turns false.
        /// </summary>
        public void FinishChannelNameTransition()
        {
            foreach (KeyValuePair<Animatable, ClockController> entry in _chNameAnimControllers)
            {
                entry.Value.Remove();
            }
            _chNameAnimControllers.Clear();
        }


        #endregion
    }
}
