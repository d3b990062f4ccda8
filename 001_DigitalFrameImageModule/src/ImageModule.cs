/*
 * Shows photos inside an image container with animated transitions and rotations, and builds
 * animated text brushes for a channel-index label. _LoadImage3 bakes the rotation currently shown
 * into the stored bitmap and keeps it as the outgoing image. It then loads the next bitmap from a
 * path or a stream, puts both images into the container and hands them to a transition delegate
 * chosen from TransitionEffect3. _rotate3 either swaps in a rotated image at once or animates a
 * RotateTransform, then calls itself again with zero duration to settle the final image.
 * _LoadChannelIndex renders text to a glowing bitmap and picks one of the text methods to turn it
 * into a VisualBrush for a label. Each animation shown here stores its clock controller in a
 * dictionary keyed by the animation, then removes it and calls ProcessFIN(Callbacktrans) when it
 * completes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.XPath;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        #region Image
        const int NumShutters = 20;
        const double StepAngle = 30;    //30 degree per shutter

        //current image
        private System.Drawing.Image _sourceStream3;
        private TransitionEffect _transitionEffect3;
        private Rotation _rotationAngle3;           //rotate 90/180/270

        /// <summary>
        /// Bitmap last loaded by _LoadImage3 and the base for every rotated view in _rotate3;
        /// _rotationAngle3 records the rotation shown relative to it, so the two are read together.
        /// </summary>
        private BitmapSource _originalBitmap3; //original bitmap

        /// <summary>
        /// Layer order values: ImageZIndex and TDZIndex share layer 0, and INA, fog and menu stack
        /// above it in that order.
        /// </summary>
        private const int ImageZIndex = 0, TDZIndex = 0, INAZIndex = 1, FogZIndex = 2, MenuZIndex = 3;

        private void _LoadImage3()
        {
            // If either animation is running, both finish routines are called, not just the
            // running one, so their end state is reached before the container's children are
            // replaced below.
            if (IsOnTransition3 || IsOnRotation3)
            {
                FinishTransition3();
                FinishRotation3();
            }
         
            // Bakes the rotation on screen into the outgoing bitmap, so the old image built below
            // matches what was displayed; after a Rotate90, for example, it becomes a 90-degree
            // TransformedBitmap. The default case still wraps the bitmap, with a 0-degree
            // transform.
            if (_originalBitmap3 != null) //rotate original bitmap
            {
                switch (this._rotationAngle3)
                {
                    case Rotation.Rotate270:
                        _originalBitmap3 = new TransformedBitmap(_originalBitmap3, new RotateTransform(270, .5, .5));
                        break;
                    case Rotation.Rotate180:
                        _originalBitmap3 = new TransformedBitmap(_originalBitmap3, new RotateTransform(180, .5, .5));
                        break;
                    case Rotation.Rotate90:
                        _originalBitmap3 = new TransformedBitmap(_originalBitmap3, new RotateTransform(90, .5, .5));
                        break;
                    default:
                        _originalBitmap3 = new TransformedBitmap(_originalBitmap3, new RotateTransform(0, .5, .5));
                        break;
                }
            }
            
            // The rotation now lives in the bitmap itself, so the angle goes back to Rotate0 and
            // the next image starts unrotated.
            this._rotationAngle3 = Rotation.Rotate0;
            //prepare the bitmaps, double check
            var currentImage = new System.Windows.Controls.Image { Source = ScaleBitmap(_originalBitmap3, this.OutputSize3, this.BgBrush3) };
            // currentImage, built on the line above, wraps the previous bitmap scaled to
            // OutputSize3 over BgBrush3. It must exist before _originalBitmap3 is replaced below.
            // It is given an empty TransformGroup to hold later transforms.
            currentImage.RenderTransform = new TransformGroup();
            
            try
            {
                // A non-empty SourcePath3 wins over SourceStream3, and null and empty strings both
                // count as no path. The stream is cast to Bitmap, so any other Image type throws
                // here and is caught below.
                if (this.SourcePath3 != null && this.SourcePath3 != string.Empty)
                    this._originalBitmap3 = new BitmapImage(new Uri(this.SourcePath3));
                else
                    this._originalBitmap3 = Bitmap2BitmapSource((Bitmap)this.SourceStream3);
            }
            catch (Exception)
            {
                // On any load failure the container is left untouched and the previous image stays
                // on screen; _originalBitmap3 keeps the rotated previous bitmap because the
                // assignment never ran.
                return;
            }

            var nextImage = new System.Windows.Controls.Image { Source = ScaleBitmap(_originalBitmap3, this.OutputSize3, this.BgBrush3), };
            nextImage.RenderTransform = new TransformGroup();
            // The container is emptied, then nextImage is added first and currentImage second, so
            // the transition starts from the old picture with the new one in the same container.
            this._ImageContainer3.Children.Clear();
            this._ImageContainer3.Children.Add(nextImage);
            this._ImageContainer3.Children.Add(currentImage);
            EffectDelegate transitionDelegate;
            // The random generator only matters for CUBE, where one of four cube directions is
            // picked per transition.
            var rand = new Random();
            switch (this.TransitionEffect3)
            {
                case TransitionEffect.BARN:
                    transitionDelegate = BeginBarn;
                    break;
                case TransitionEffect.CHESSBOARD:
                    transitionDelegate = BeginChessboardEnlarge;
                    break;
                case TransitionEffect.EXTENSION:
                    transitionDelegate = BeginExtension;
                    break;
                case TransitionEffect.FADEIN:
                    transitionDelegate = BeginFADEIN;
                    break;

                case TransitionEffect.FLUSH_HORIZONTALLY:
                    transitionDelegate = BeginFlushHorizontally;
                    break;
                case TransitionEffect.FLUSH_RADALLY:
                    transitionDelegate = BeginFlushRadially;
                    break;

                case TransitionEffect.MOVEIN:
                    transitionDelegate = BeginMOVEIN;
                    break;

                case TransitionEffect.RADIATION:
                    transitionDelegate = BeginRadiation;
                    break;

                case TransitionEffect.SHUTTERS:
                    transitionDelegate = BeginShutters;
                    break;
                case TransitionEffect.ZOOMOUT:
                    transitionDelegate = BeginZoomOut;
                    break;

                case TransitionEffect.FLIP:
                    transitionDelegate = BeginFlip;
                    break;
                case TransitionEffect.FLIPTILES:
                    transitionDelegate = BeginFlipTiles;
                    break;
                case TransitionEffect.CUBE:
                    // Next(0, 4) returns 0 to 3: values 0, 1 and 2 pick the first three cube
                    // variants and 3 falls through to the vertical clockwise one.
                    switch (rand.Next(0, 4))
                    {
                        case 0:
                            transitionDelegate = BeginCubeHorizontallyCounterClock;
                            break;
                        case 1:
                            transitionDelegate = BeginCubeHorizontallyClock;
                            break;
                        case 2:
                            transitionDelegate = BeginCubeVerticallyCounterClock;
                            break;
                        default:
                            transitionDelegate = BeginCubeVerticallyClock;
                            break;
                    }
                    break;
                case TransitionEffect.CUBETILES:
                    transitionDelegate = BeginCubes;
                    break;
                case TransitionEffect.ROCHADE:
                    transitionDelegate = BeginRochade;
                    break;
                // Any effect not listed above ends in BeginNoEffect.
                default:
                    transitionDelegate = BeginNoEffect;
                    break;
            }
            // The chosen effect gets the container, the outgoing and incoming images,
            // TransitionDuration3 and the transition controller dictionary shared with this
            // instance.
            transitionDelegate(this._ImageContainer3, currentImage, nextImage, this.TransitionDuration3, this._transitionAnimControllers3);
        }

        private void _rotate3(Rotation toAngle, bool clockwise, double duration)
        {
            // Nothing has been loaded yet, so there is nothing to rotate.
            if (_originalBitmap3 == null) { return; }
            // A request that arrives while an animation runs only finishes the running animations
            // and returns; the requested rotation is dropped, so the caller has to ask again.
            if (IsOnTransition3 || IsOnRotation3)
            {
                FinishTransition3();
                FinishRotation3();
                return;
            }
            // Zero duration rebuilds the image from _originalBitmap3 at the absolute angle
            // toAngle, scaled to the container's RenderSize rather than OutputSize3. The animated
            // branch also ends by calling this branch.
            if (duration == 0)  //direct rotation
            {
                BitmapSource temp = null;
                System.Windows.Controls.Image rotatedImage = null;
 
                _rotationAngle3 = toAngle;
                switch (this._rotationAngle3)
                {
                    case Rotation.Rotate270:
                        temp = new TransformedBitmap(_originalBitmap3, new RotateTransform(270, .5, .5));
                        break;
                    case Rotation.Rotate180:
                        temp = new TransformedBitmap(_originalBitmap3, new RotateTransform(180, .5, .5));
                        break;
                    case Rotation.Rotate90:
                        temp = new TransformedBitmap(_originalBitmap3, new RotateTransform(90, .5, .5));
                        break;
                    default:
                        temp = new TransformedBitmap(_originalBitmap3, new RotateTransform(0, .5, .5));
                        break;
                }
                rotatedImage = new System.Windows.Controls.Image {Source = ScaleBitmap(temp, this._ImageContainer3.RenderSize, this.BgBrush3)};
                rotatedImage.RenderTransform = new TransformGroup();
                this._ImageContainer3.Children.Clear();
                this._ImageContainer3.Children.Add(rotatedImage);
                return;
            }

            // The animated path starts from the angle now stored, so the image on screen is
            // rebuilt unchanged before the animation turns it.
            BitmapSource _originalRotatedBitmap = null;
            System.Windows.Controls.Image _rotatedImage = null;
         
          
            switch (this._rotationAngle3)
            {
                case Rotation.Rotate270:
                    _originalRotatedBitmap = new TransformedBitmap(_originalBitmap3, new RotateTransform(270, .5, .5));
                    break;
                case Rotation.Rotate180:
                    _originalRotatedBitmap = new TransformedBitmap(_originalBitmap3, new RotateTransform(180, .5, .5));
                    break;
                case Rotation.Rotate90:
                    _originalRotatedBitmap = new TransformedBitmap(_originalBitmap3, new RotateTransform(90, .5, .5));
                    break;
                default:
                    _originalRotatedBitmap = new TransformedBitmap(_originalBitmap3, new RotateTransform(0, .5, .5));
                    break;
            }

            _rotatedImage = new System.Windows.Controls.Image
            {
                Source = ScaleBitmap(_originalRotatedBitmap, this._ImageContainer3.RenderSize, this.BgBrush3),
                RenderTransformOrigin = new System.Windows.Point(.5, .5),
                RenderTransform = new TransformGroup()
            };
            // Only the rotating image stays in the container during the animation.
            this._ImageContainer3.Children.Clear();
            this._ImageContainer3.Children.Add(_rotatedImage);

            var rt = new RotateTransform();
            ((_rotatedImage.RenderTransform as TransformGroup)).Children.Add(rt);
            // Counts the quarter turns clockwise from the current angle to the target, in the
            // range 0 to 3, and adding 4 keeps the result non-negative. For enum values 3 and 1,
            // (1 - 3 + 4) % 4 = 2.
            var angles = ((int)toAngle - (int)this._rotationAngle3 + 4) % 4;
            // Counterclockwise uses the remaining turns as a negative count: 1 becomes -((4 - 1) %
            // 4) = -3, and 0 stays 0 because (4 - 0) % 4 is 0.
            if (!clockwise) { angles = -1 * ((4 - angles) % 4); }
            // Only To is set, so the turn starts from the new transform's angle of 0; a count of
            // -3 animates to -270 degrees over duration seconds.
            var rotationAnimation = new DoubleAnimation { To = angles * 90, Duration = TimeSpan.FromSeconds(duration) };
            // On completion the animated transform is removed and the controller entry is dropped
            // before the zero-duration call. That call redraws the bitmap at toAngle and stores
            // toAngle in _rotationAngle3, and the clockwise argument no longer matters there.
            rotationAnimation.Completed += (sender, e) =>
            {
                (_rotatedImage.RenderTransform as TransformGroup).Children.Remove(rt);
                _rotationAnimControllers3.Remove(rotationAnimation);
                _rotate3(toAngle, true, 0);
                ProcessFIN(Callbacktrans);
            };
            var anim = rotationAnimation.CreateClock();
            // A new animation is made on each call, so the dictionary key is unique; the
            // controller lets other code stop or finish this clock.
            _rotationAnimControllers3.Add(rotationAnimation, anim.Controller);
            rt.ApplyAnimationClock(RotateTransform.AngleProperty, anim);
        }
        #endregion Image

        #region Channel Index
        private TextTransitionEffect _chIndexEffect;

        private System.Drawing.Image _sourceStream2;
        private TransitionEffect _transitionEffect2;
        private Rotation _rotationAngle2;
        private BitmapSource _originalBitmap2;
        private TextTransitionEffect _descriptionEffect;

        private bool _isExifInfo;
        private TextTransitionEffect _eXIFTimeEffect;
        private TextTransitionEffect _chNameEffect;
        
        private void _LoadChannelIndex()
        {
            // Finishes any text animation still running before the label is rebuilt.
            FinishChannelIndexTransition();
            // The text area is 20 percent of the output width and the full height; 1920 by 1080
            // gives 384 by 1080, with Convert.ToInt32 rounding.
            var textRegion = new System.Drawing.Size(Convert.ToInt32(OutputSize.Width * 0.2), Convert.ToInt32(OutputSize.Height));
            List<RectangleF> rects = null;
            Bitmap orgTextBitmap = null;
            // MARQUEE lays the text out with Text2CascadedBitmap and every other effect uses
            // Text2Bitmap; both return the line rectangles in rects.
            switch (ChannelIndexEffect)
            {
                case TextTransitionEffect.MARQUEE:
                    orgTextBitmap = Text2CascadedBitmap(ChannelIndexText, textRegion, ChannelIndexFont, ChannelIndexColor,
                        System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, out rects);
                    break;
                default:
                    orgTextBitmap = Text2Bitmap(ChannelIndexText, textRegion, ChannelIndexFont, ChannelIndexColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, out rects);
                    break;
            }

            // Nothing was rendered, so the current label content is kept.
            if (orgTextBitmap == null)
            {
                return;
            }
            var bitmap = ApplyOuterGlowEffect(orgTextBitmap, ChannelIndexGlowColor, this.LayoutAngle);
            try
            {
                if (bitmap == null) { return; }
                // A setting of -1 shows every line at once; otherwise it gives the number of lines
                // visible at a time.
                var linesShown = ChannelIndexLinesShownOnce == -1 ? rects.Count : ChannelIndexLinesShownOnce;
                // The glowing bitmap is drawn into a DrawingVisual at its pixel size so the text
                // methods can wrap it in a VisualBrush.
                var newSubtitleImage = new DrawingVisual();
                using (var dc = newSubtitleImage.RenderOpen())
                {
                    dc.DrawImage(Bitmap2BitmapSource(bitmap), new System.Windows.Rect(new System.Windows.Point(0, 0), new System.Windows.Size(bitmap.Width, bitmap.Height)));


                }

                TextEffectDelegate transDelegate;
                switch (ChannelIndexEffect)
                {
                    case TextTransitionEffect.SCROLL:
                        transDelegate = ScrollText;
                        break;
                    case TextTransitionEffect.FADEIN:
                        transDelegate = FadeText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        transDelegate = MarqueeText;
                        break;
                    default:
                        transDelegate = NoEffectText;
                        break;
                }
                Label label = new Label();
                // The label is one line wide and linesShown lines tall; lines of 200 by 30 with 2
                // shown give 200 by 60. The text methods shift the brush in multiples of this
                // height.
                label.Width = rects[0].Width; label.Height = linesShown * rects[0].Height;
                label.Padding = new Thickness(0, 0, 0, 0);
                // The animated brush becomes the label's background, so the label acts as a window
                // onto the full text image.
                label.Background = transDelegate(rects, newSubtitleImage, ChannelIndexDurationPerLine, linesShown, ChannelIndexRepeatBehavior, this._chIndexAnimControllers);
                // The host is clamped to the text region, so it never exceeds 20 percent of the
                // output width or the full output height.
                this._chIndex.Width = Math.Min(textRegion.Width, rects[0].Width);
                this._chIndex.Height = Math.Min(textRegion.Height, linesShown * rects[0].Height);
                this._chIndex.Content = label;
            }
            finally
            {
                // The glow bitmap is disposed even when the method returns early. orgTextBitmap is
                // disposed only when the try block completes, so the early return for a null glow
                // bitmap skips it.
                if (bitmap != null) { bitmap.Dispose(); }
            }
            orgTextBitmap.Dispose();
        }
       
     
        #endregion Channel Index
        #region channelIndex Text Animation


        /// <summary>
        /// Slides one line sideways across a viewport one line in size. The brush's
        /// RelativeTransform works in units of the painted area, so the X target of -1 moves the
        /// text one full label width to the left over durationPerLine seconds. linesShownOnce is
        /// not read here.
        /// </summary>
        private static VisualBrush MarqueeText(List<RectangleF> rects, DrawingVisual subtitleImage, double durationPerLine, int linesShownOnce, System.Windows.Media.Animation.RepeatBehavior repeat,
            Dictionary<Animatable, ClockController> animControllers)
        {
            var brush = new VisualBrush(subtitleImage);
            var shift = new TranslateTransform();

            var animForShift = new DoubleAnimation(-1, TimeSpan.FromSeconds(durationPerLine));
            animForShift.Completed += (sender, e) =>
            {
                animControllers.Remove(animForShift);
                ProcessFIN(Callbacktrans);
            };
            // RepeatBehavior restarts the slide; Completed, and so ProcessFIN, fires only after
            // the last repeat, which for Forever is never.
            animForShift.RepeatBehavior = repeat;
            var anim = animForShift.CreateClock();
            animControllers.Add(animForShift, anim.Controller);

            //Setup the brush
            brush.Stretch = Stretch.None;
            brush.ViewportUnits = BrushMappingMode.Absolute;
            // Absolute units with Stretch None keep the text at its pixel size inside a viewport
            // the size of the first line.
            brush.Viewport = new System.Windows.Rect(0, 0, rects[0].Width, rects[0].Height);
            brush.RelativeTransform = shift;
            shift.ApplyAnimationClock(TranslateTransform.XProperty, anim);

            return brush;
        }

        /// <summary>
        /// Shows the text one page at a time with instant jumps. numSegments rounds the page count
        /// up: 5 lines with 2 per page give 2 + 1 = 3 pages.
        /// </summary>
        private static VisualBrush NoEffectText(List<RectangleF> rects, DrawingVisual subtitleImage, double durationPerLine, int linesShownOnce, RepeatBehavior repeat,
            Dictionary<Animatable, ClockController> animControllers)
        {
            if (rects.Count <= 0) { return null; }
            int numSegments =
                rects.Count / linesShownOnce +
                (rects.Count % linesShownOnce == 0 ? 0 : 1); //total frames = numSegments - 1 since we are doing discrete frames

            var brush = new VisualBrush(subtitleImage);
            var shift = new TranslateTransform();

            //Setup discrete animations for homogeneous between segments, and linear other wise
            var animForShift = new DoubleAnimationUsingKeyFrames();
            for (int i = 0; i < numSegments; ++i)
            {
                animForShift.KeyFrames.Add(new DiscreteDoubleKeyFrame(-i, TimeSpan.FromSeconds(i * durationPerLine)));
                animForShift.KeyFrames.Add(new DiscreteDoubleKeyFrame(-i, TimeSpan.FromSeconds((i + 1) * durationPerLine)));
            }
            animForShift.Completed += (sender, e) =>
            {
                animControllers.Remove(animForShift);
                ProcessFIN(Callbacktrans);
            };
            // With FillBehavior Stop the offset returns to its base value when the run ends, so
            // the first page shows again.
            animForShift.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            animForShift.RepeatBehavior = repeat;
            var anim = animForShift.CreateClock();
            animControllers.Add(animForShift, anim.Controller);

            //Setup the brush
            brush.Stretch = Stretch.None;
            brush.ViewportUnits = BrushMappingMode.Absolute;
            //Use the first rect to filter the rest of the image
            brush.Viewport = new System.Windows.Rect(rects[0].Left, rects[0].Top, rects[0].Width, rects.Count * rects[0].Height);
            brush.RelativeTransform = shift;
            shift.ApplyAnimationClock(TranslateTransform.YProperty, anim);

            return brush;
        }

        /// <summary>
        /// Pages the text like NoEffectText, but each page lasts durationPerLine plus fadeRatio
        /// seconds and brush opacity fades between pages. Two clocks are created, and each one
        /// calls ProcessFIN when it completes, so the callback runs twice per finished run.
        /// </summary>
        private static VisualBrush FadeText(List<RectangleF> rects, DrawingVisual subtitleImage, double durationPerLine, int linesShownOnce, System.Windows.Media.Animation.RepeatBehavior repeat,
            Dictionary<Animatable, ClockController> animControllers)
        {
            if (rects.Count <= 0) { return null; }
            int numSegments =
                rects.Count / linesShownOnce +
                (rects.Count % linesShownOnce == 0 ? 0 : 1); //total frames = numSegments - 1 since we are doing discrete frames
            double fadeRatio = 1;

            var brush = new VisualBrush(subtitleImage);
            var shift = new TranslateTransform();

            //Setup discrete animations for homogeneous between segments, and linear other wise
            var animForShift = new DoubleAnimationUsingKeyFrames();
            for (int i = 0; i < numSegments; ++i)
            {
                // With durationPerLine 3 and fadeRatio 1 a page lasts 4 s: page 0 holds 0 to 4 s
                // and page 1 holds 4 to 8 s.
                animForShift.KeyFrames.Add(new DiscreteDoubleKeyFrame(-i, TimeSpan.FromSeconds(i * (durationPerLine + fadeRatio))));
                animForShift.KeyFrames.Add(new DiscreteDoubleKeyFrame(-i, TimeSpan.FromSeconds((i + 1) * (durationPerLine + fadeRatio))));
            }
            animForShift.Completed += (sender, e) =>
            {
                animControllers.Remove(animForShift);
                ProcessFIN(Callbacktrans);
            };
            animForShift.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            animForShift.RepeatBehavior = repeat;
            var anim = animForShift.CreateClock();
            animControllers.Add(animForShift, anim.Controller);

            var animForFade = new DoubleAnimationUsingKeyFrames();
            for (int i = 0; i < numSegments; ++i)
            {
                // For each page the opacity ramps to 1 by half a second in, holds until
                // durationPerLine later, then drops to 0 over the last half second. With
                // durationPerLine 3, page 1 fades in from 4.0 to 4.5 s, stays until 7.5 s and is
                // gone at 8.0 s. Page 0 ramps from the brush's base opacity.
                animForFade.KeyFrames.Add(new LinearDoubleKeyFrame(1, TimeSpan.FromSeconds(i * (durationPerLine + fadeRatio) + fadeRatio / 2)));
                animForFade.KeyFrames.Add(new LinearDoubleKeyFrame(1, TimeSpan.FromSeconds(i * (durationPerLine + fadeRatio) + fadeRatio / 2 + durationPerLine)));
                animForFade.KeyFrames.Add(new LinearDoubleKeyFrame(0, TimeSpan.FromSeconds(i * (durationPerLine + fadeRatio) + fadeRatio / 2 + durationPerLine + fadeRatio / 2)));
            }
            animForFade.Completed += (sender, e) =>
            {
                animControllers.Remove(animForFade);
                ProcessFIN(Callbacktrans);
            };
            animForFade.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            animForFade.RepeatBehavior = repeat;
            var anim2 = animForFade.CreateClock();
            animControllers.Add(animForFade, anim2.Controller);

            //Setup the brush
            brush.Stretch = Stretch.None;
            brush.ViewportUnits = BrushMappingMode.Absolute;
            //Use the first rect to filter the rest of the image
            brush.Viewport = new System.Windows.Rect(rects[0].Left, rects[0].Top, rects[0].Width, rects.Count * rects[0].Height);
            brush.RelativeTransform = shift;
            shift.ApplyAnimationClock(TranslateTransform.YProperty, anim);
            // The offset clock moves the text while the opacity clock fades the whole brush, so
            // both must share the same period.
            brush.ApplyAnimationClock(System.Windows.Media.Brush.OpacityProperty, anim2);

            return brush;
        }

        /// <summary>
        /// Scrolls the text up one line at a time: each step holds for durationPerLine seconds,
        /// then slides for fadeRatio seconds to the next line. The offset -i / linesShownOnce is
        /// one line, since the label is linesShownOnce lines tall.
        /// </summary>
        private static VisualBrush ScrollText(List<RectangleF> rects, DrawingVisual subtitleImage, double durationPerLine, int linesShownOnce, System.Windows.Media.Animation.RepeatBehavior repeat,
            Dictionary<Animatable, ClockController> animControllers)
        {
            if (rects.Count <= 0) { return null; }
            double fadeRatio = .5;

            var brush = new VisualBrush(subtitleImage);
            // One more step than there are lines, so the last step moves the final line up by one
            // more line.
            int segments = rects.Count + 1; //total frames = numSegments - 1 since we are doing discrete frames
            var shift = new TranslateTransform();

            //Setup discrete animations for homogeneous between segments, and linear other wise
            var animForShift = new DoubleAnimationUsingKeyFrames();
            for (int i = 0, j = segments; i < j; ++i)
            {
                // With durationPerLine 2 and linesShownOnce 2: the offset is 0 at 0 s and held
                // until 2 s, slides linearly to -0.5 by 2.5 s, holds until 4.5 s, then reaches -1
                // at 5 s.
                animForShift.KeyFrames.Add(new LinearDoubleKeyFrame(-i * (1d / linesShownOnce), TimeSpan.FromSeconds(i * (durationPerLine + fadeRatio))));
                animForShift.KeyFrames.Add(new DiscreteDoubleKeyFrame(-i * (1d / linesShownOnce), TimeSpan.FromSeconds(i * (durationPerLine + fadeRatio) + durationPerLine)));
            }
            animForShift.Completed += (sender, e) =>
            {
                animControllers.Remove(animForShift);
                ProcessFIN(Callbacktrans);
            };
            animForShift.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
            animForShift.RepeatBehavior = repeat;
            var anim = animForShift.CreateClock();
            animControllers.Add(animForShift, anim.Controller);


            //Setup the brush
            brush.Stretch = Stretch.None;
            brush.ViewportUnits = BrushMappingMode.Absolute;
            //Use the first rect to filter the rest of the image
            brush.Viewport = new System.Windows.Rect(rects[0].Left, rects[0].Top, rects[0].Width, rects.Count * rects[0].Height);
            brush.RelativeTransform = shift;
            shift.ApplyAnimationClock(TranslateTransform.YProperty, anim);

            return brush;
        }

        #endregion channelIndex Text Animation


        #region Helper functions

        /// <summary>
        /// Win32 call that releases a GDI object handle, such as an HBITMAP, and returns true on
        /// success.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        #endregion Helper functions

        /// <summary>
        /// Unsuffixed set of image state with the same types as the suffix-3 image fields: source
        /// image, transition effect, rotation and base bitmap.
        /// </summary>
        private System.Drawing.Image _sourceStream;
        private TransitionEffect _transitionEffect;
        private Rotation _rotationAngle;

        private BitmapSource _originalBitmap;
        private TextTransitionEffect _photoIndicatorEffect;
        
        private TextTransitionEffect _resourceEffect;
        private DisplayLayout _displayLayout;
        private TextTransitionEffect _messageEffect;
        private TextTransitionEffect _titleEffect;
        private LayoutStyle _displaymode;
        private System.Drawing.Image _mode4Image;          //image to display in mode 4
        private object[] _originalMenuHints;
        private object _originalTitle;
        private object[][] _originalMainMenuItems;
        private object[] _originalSubMenuItems;
        private object[] _originalBrowserMenuItems;
        private object[] _originalMenuNavigations;
        private object[] _originalMenuStates;
        private TextTransitionEffect _albumNameEffect;
    }
}
