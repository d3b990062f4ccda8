/*
 * Loads and animates the picture in the second image slot and builds the caption labels for the
 * description, EXIF time and channel name. _LoadImage2 and _rotate2 share _originalBitmap2,
 * _rotationAngle2, _ImageContainer2 and the slot's controller collections. A pending rotation is
 * baked into the bitmap before a new picture replaces it, and every entry point first ends any
 * transition or rotation still running. Each caption is rendered to a GDI+ bitmap, given a glow,
 * drawn into a DrawingVisual, and turned into a label background by a text-effect delegate. A
 * pixelate filter builds a per-pixel offset map and applies it through an unsafe byte-copy
 * routine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Drawing.Text;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.IO;
using Image = System.Windows.Controls.Image;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace DigitalFrame.ImageModule
{

    public partial class ImageModule : Control
    {
        #region Image/Descriptino/Time/Channel绘制相关函数
        /// <summary>
        /// Swaps the picture in slot 2. The outgoing image is captured from the current bitmap, the
        /// new bitmap is loaded from SourcePath2 or SourceStream2, both images are stacked in
        /// _ImageContainer2, and the transition chosen by TransitionEffect2 is started on them.
        /// </summary>
        private void _LoadImage2()
        {
            // Settles any animation still running before the current bitmap is captured as the
            // outgoing picture.
            if (IsOnTransition2 || IsOnRotation2)
            {
                FinishTransition2();
                FinishRotation2();
            }

            //处理自动旋转的问题
            if (_originalBitmap2 != null)
            {
                // Bakes the angle left by _rotate2 into the outgoing bitmap so it leaves the
                // screen as it was shown. Rotate0 still wraps the bitmap, in an identity
                // TransformedBitmap.
                switch (_rotationAngle2)
                {
                    case (Rotation.Rotate90):
                        this._originalBitmap2 = new TransformedBitmap(_originalBitmap2, new RotateTransform(90, 0.5, 0.5));
                        break;
                    case (Rotation.Rotate180):
                        this._originalBitmap2 = new TransformedBitmap(_originalBitmap2, new RotateTransform(180, 0.5, 0.5));
                        break;
                    case (Rotation.Rotate270):
                        this._originalBitmap2 = new TransformedBitmap(_originalBitmap2, new RotateTransform(270, 0.5, 0.5));
                        break;
                    default:
                        this._originalBitmap2 = new TransformedBitmap(_originalBitmap2, new RotateTransform(0, 0.5, 0.5));
                        break;
                }
            }
            // The incoming picture starts unrotated, because any earlier angle now lives only in
            // the outgoing bitmap.
            _rotationAngle2 = Rotation.Rotate0;

            Image prevImage = new Image();
            // Built before _originalBitmap2 is reassigned below, since that assignment drops the
            // only reference to the old bitmap.
            prevImage.Source = ScaleBitmap(_originalBitmap2, OutputSize2, BgBrush2);
            // An empty TransformGroup is the shape _rotate2 casts RenderTransform to when it adds
            // a RotateTransform, and both images are handed to the effect in this form.
            prevImage.RenderTransform = new TransformGroup();

            try
            {
                // A non-empty path wins over the stream. The stream is cast to
                // System.Drawing.Bitmap, so any other object there throws here and is caught
                // below.
                if (SourcePath2 != null && SourcePath2 != string.Empty)
                {
                    this._originalBitmap2 = new BitmapImage(new Uri(SourcePath2));
                }
                else
                {
                    this._originalBitmap2 = Bitmap2BitmapSource((System.Drawing.Bitmap)SourceStream2);
                }
            }
            catch (Exception)
            {
                // On a load failure the method returns before the container is touched, so the
                // picture already on screen stays there.
                return;
            }

            Image nextImage = new Image();
            nextImage.Source = ScaleBitmap(_originalBitmap2, OutputSize2, BgBrush2);
            nextImage.RenderTransform = new TransformGroup();
            // Next is added before prev, so the later child, prev, draws on top and the transition
            // opens with the old picture fully visible.
            _ImageContainer2.Children.Clear();
            _ImageContainer2.Children.Add(nextImage);
            _ImageContainer2.Children.Add(prevImage);

            EffectDelegate effectDelegate;
            // rnd.Next(0, 4) yields 0 to 3. The values 0, 1 and 2 pick their own cube direction
            // and 3 falls to the default, vertical clockwise.
            Random rnd = new Random();
            switch (TransitionEffect2)
            {
                case TransitionEffect.BARN:
                    effectDelegate = BeginBarn;
                    break;
                case TransitionEffect.CHESSBOARD:
                    effectDelegate = BeginChessboardEnlarge;
                    break;
                case TransitionEffect.EXTENSION:
                    effectDelegate = BeginExtension;
                    break;
                case TransitionEffect.FADEIN:
                    effectDelegate = BeginFADEIN;
                    break;
                case TransitionEffect.FLUSH_HORIZONTALLY:
                    effectDelegate = BeginFlushHorizontally;
                    break;
                case TransitionEffect.FLUSH_RADALLY:
                    effectDelegate = BeginFlushRadially;
                    break;
                case TransitionEffect.MOVEIN:
                    effectDelegate = BeginMOVEIN;
                    break;
                case TransitionEffect.RADIATION:
                    effectDelegate = BeginRadiation;
                    break;
                case TransitionEffect.SHUTTERS:
                    effectDelegate = BeginShutters;
                    break;
                case TransitionEffect.ZOOMOUT:
                    effectDelegate = BeginZoomOut;
                    break;
                case TransitionEffect.FLIP:
                    effectDelegate = BeginFlip;
                    break;
                case TransitionEffect.FLIPTILES:
                    effectDelegate = BeginFlipTiles;
                    break;
                case TransitionEffect.CUBE:
                    switch (rnd.Next(0, 4))
                    {
                        case 0:
                            effectDelegate = BeginCubeHorizontallyCounterClock;
                            break;
                        case 1:
                            effectDelegate = BeginCubeHorizontallyClock;
                            break;
                        case 2:
                            effectDelegate = BeginCubeVerticallyCounterClock;
                            break;
                        default:
                            effectDelegate = BeginCubeVerticallyClock;
                            break;
                    }
                    break;
                case TransitionEffect.CUBETILES:
                    effectDelegate = BeginCubes;
                    break;
                case TransitionEffect.ROCHADE:
                    effectDelegate = BeginRochade;
                    break;
                // Any effect value not listed above, including a none setting, cuts over with
                // BeginNoEffect.
                default:
                    effectDelegate = BeginNoEffect;
                    break;
            }
            // Every effect gets the same arguments: container, outgoing and incoming image,
            // TransitionDuration2, and the controller collection kept for slot 2.
            effectDelegate(this._ImageContainer2, prevImage, nextImage, TransitionDuration2, _transitionAnimControllers2);
        }

        /// <summary>
        /// Turns the picture in slot 2 from _rotationAngle2 to toAngle. With a duration of 0 the
        /// target angle is baked into a new bitmap at once. Otherwise the image at the current
        /// angle is spun by the extra quarter turns, and on completion this method calls itself
        /// with duration 0 to bake the result.
        /// </summary>
        private void _rotate2(Rotation toAngle, bool clockwise, double duration)
        {
            //"Duration" 参数是转动角度的过程时间，指出clockwise==true时顺时针转动时间
            // 需要处理原始图片为空的情况
            if (this._originalBitmap2 == null)
            {
                // Nothing has been loaded yet, so there is nothing to turn.
                return;
            }
            // 如果之前的动作还在进行中，则先执行结束操作
            if (IsOnTransition2 || IsOnRotation2)
            {
                FinishTransition2();
                FinishRotation2();
                // A request made while anything is animating only ends those animations. The
                // rotation itself is dropped, and the caller has to ask again.
                return;
            }
            BitmapSource newBitmap = null;
            Image newImage = null;
            int rotationTimes;
            // Only an exact zero takes the immediate path. Any positive duration animates.
            if (duration == 0) // 无动画过程，直接转向目的角度
            {
                // The target is stored first, so the switch below already reads the new angle.
                _rotationAngle2 = toAngle;
                switch (_rotationAngle2)
                {
                    case (Rotation.Rotate90):
                        newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(90, 0.5, 0.5));
                        break;
                    case (Rotation.Rotate180):
                        newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(180, 0.5, 0.5));
                        break;
                    case (Rotation.Rotate270):
                        newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(270, 0.5, 0.5));
                        break;
                    default:
                        newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(0, 0.5, 0.5));
                        break;
                }
                newImage = new Image();
                // Scaled to the container's current RenderSize, unlike _LoadImage2, which uses
                // OutputSize2.
                newImage.Source = ScaleBitmap(newBitmap, this._ImageContainer2.RenderSize, BgBrush2);
                newImage.RenderTransform = new TransformGroup();
                this._ImageContainer2.Children.Clear();
                this._ImageContainer2.Children.Add(newImage);
                SourceStream2.Dispose();
                return;
            }
            // 有动画过程，创建图片转动动画
            switch (_rotationAngle2)
            {
                case (Rotation.Rotate90):
                    newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(90, 0.5, 0.5));
                    break;
                case (Rotation.Rotate180):
                    newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(180, 0.5, 0.5));
                    break;
                case (Rotation.Rotate270):
                    newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(270, 0.5, 0.5));
                    break;
                default:
                    newBitmap = new TransformedBitmap(this._originalBitmap2, new RotateTransform(0, 0.5, 0.5));
                    break;
            }
            newImage = new Image();
            newImage.Source = ScaleBitmap(newBitmap, this._ImageContainer2.RenderSize, BgBrush2);
            // 在转动过程中要保持图片水平垂直居中放置
            newImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            newImage.RenderTransform = new TransformGroup();
            _ImageContainer2.Children.Clear();
            _ImageContainer2.Children.Add(newImage);
            RotateTransform rt = new RotateTransform();
            (newImage.RenderTransform as TransformGroup).Children.Add(rt);
            // 判断需要额外旋转的次数，按顺时针转动方向来计算，最大多转动一圈再返回
            rotationTimes = ((int)toAngle - (int)_rotationAngle2 + 4) % 4;
            // 调整旋转方向
            if (!clockwise)
            {
                // Counterclockwise uses the complementary count as a negative number. With 3 from
                // the example above, this gives -((4 - 3) % 4) = -1, that is -90 degrees. With 0
                // it stays 0.
                rotationTimes = -1 * ((4 - rotationTimes) % 4);
            }
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            // Only To is set, so the animation starts from the transform's own Angle, which is 0
            // for the new RotateTransform.
            doubleAnimation.To = rotationTimes * 90;
            doubleAnimation.Duration = TimeSpan.FromSeconds(duration);

            // On completion the temporary transform is removed and the final angle is baked by a
            // duration-0 call. That call also sets _rotationAngle2. The order matters: the
            // controller is removed first, or that call would take the rotation as still running.
            doubleAnimation.Completed += (sender, e) =>
            {
                ((newImage.RenderTransform as TransformGroup)).Children.Remove(rt);
                _rotationAnimControllers2.Remove(doubleAnimation);
                _rotate2(toAngle, true, 0);

                // Runs after the final bitmap has been baked in by the call above.
                ProcessFIN(Callbacktrans);

            };

            // The clock is created by hand so its Controller can be stored under the animation as
            // key. The Completed handler removes that same key, and applying the clock starts the
            // spin.
            AnimationClock clock = doubleAnimation.CreateClock();
            _rotationAnimControllers2.Add(doubleAnimation, clock.Controller);
            rt.ApplyAnimationClock(RotateTransform.AngleProperty, clock);
        }

        /// <summary>
        /// Rebuilds _description from DescriptionText. It chooses a bitmap renderer by
        /// DescriptionEffect, DisplayMode and LayoutAngle, adds a glow, draws the result into a
        /// DrawingVisual and sets the sizes of the wrapping labels. Early returns leave the
        /// previous _description in place.
        /// </summary>
        private void _LoadDescript()
        {
            FinishDescriptionTransition(); // 强制结束之前的文字切换过程
            Size textSize;
            // In PARALLEL layout the text gets 30% of the width. For an 800 by 480 output that is
            // 240 by 480.
            if (Layout == DisplayLayout.PARALLEL)
            {
                textSize = new Size(Convert.ToInt32(OutputSize.Width * 0.3), Convert.ToInt32(OutputSize.Height));
            }
            else
            {
                textSize = new Size(Convert.ToInt32(OutputSize.Width), Convert.ToInt32(OutputSize.Height));
            }

            List<RectangleF> lineRects = null;
            Bitmap txtBitmap = null;
            switch (DescriptionEffect)
            {
                // With no effect the text is rendered at DescriptionSize, and a single rectangle
                // covering that size stands for the only line.
                case TextTransitionEffect.NONE:
                    if (DisplayMode == LayoutStyle.Mode4)
                    {
                        // Mode4 passes true as the flag argument where other modes pass false, and
                        // _isExifInfo switches the renderer to Exif2Bitmap.
                        if (_isExifInfo)
                        {
                            txtBitmap = Exif2Bitmap(this.DescriptionText, this.DescriptionSize,
                               DescriptionFont, this.DescriptionFgColor,
                               System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, true, this.LayoutAngle);
                        }
                        else
                        { 
                        txtBitmap = Text2Bitmap(this.DescriptionText, this.DescriptionSize,
                               DescriptionFont, this.DescriptionFgColor,
                               System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, true, this.LayoutAngle);
                        }
                    }
                    else
                    {
                        txtBitmap = Text2Bitmap(this.DescriptionText, this.DescriptionSize,
                               DescriptionFont, this.DescriptionFgColor,
                               System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, false, this.LayoutAngle);

                    }
                    RectangleF rect = new RectangleF(0, 0, DescriptionSize.Width, DescriptionSize.Height);
                    lineRects = new List<RectangleF>();
                    lineRects.Add(rect);
                    // A "90" layout turns the bitmap a quarter turn clockwise. If that throws, the
                    // method leaves and the old description stays.
                    if (this.LayoutAngle == "90")
                    {
                        try
                        {
                            txtBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);

                        }
                        catch (Exception ex)
                        {
                            // 异常则退出，什么也不做
                            return;
                        }
                    }
                    break;
                case TextTransitionEffect.SCROLL:
                case TextTransitionEffect.FADEIN:
                default:
                    // For a turned single-browser layout, width and height are swapped, so the
                    // lines are laid out for the area the text fills after rotation. lineRects
                    // comes back with one rectangle per line.
                    if (this._layoutangle == "90" && this.DisplayMode == LayoutStyle.RSSSingleBrowser)
                    {
                        txtBitmap = Text2Bitmap(this.DescriptionText, new Size(textSize.Height, textSize.Width), DescriptionFont, this.DescriptionFgColor,
                                 System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near, out lineRects);
                    }
                    else
                    {
                        txtBitmap = Text2Bitmap(this.DescriptionText, textSize, DescriptionFont,
                                  this.DescriptionFgColor, System.Drawing.Color.Transparent,
                                   System.Drawing.StringAlignment.Near, out lineRects);
                    }
                    break;
                case TextTransitionEffect.MARQUEE:
                    // The marquee uses the cascaded renderer with centered text.
                    txtBitmap = Text2CascadedBitmap(this.DescriptionText, textSize, DescriptionFont,
                                 this.DescriptionFgColor, System.Drawing.Color.Transparent,
                                 System.Drawing.StringAlignment.Center, out lineRects);
                    
                    break;
            }

            // A failed render leaves _description unchanged.
            if (txtBitmap == null)
            {
                txtBitmap = new Bitmap(textSize.Width, textSize.Height);
                return;
            }

             // Adds a DarkGray glow. The result is a separate bitmap that is disposed in the
             // finally block on every exit from the try.
             Bitmap metroTxtBitmap = ApplyOuterGlowEffect(txtBitmap, System.Windows.Media.Colors.DarkGray, LayoutAngle);
            try
            {
                if (metroTxtBitmap == null) return;

                // -1 means show every line. With five line rectangles, lineShown is 5.
                int lineShown = DescriptionLinesShownOnce == -1 ?
                                        lineRects.Count : DescriptionLinesShownOnce;

                DrawingVisual drawingVisual = new DrawingVisual();

                // Retrieve the DrawingContext in order to create new drawing content.
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // Mode4 draws the plain text bitmap without the glow. Other modes draw the
                    // glowed copy.
                    if(DisplayMode==LayoutStyle.Mode4)
                        drawingContext.DrawImage(Bitmap2BitmapSource(txtBitmap), new Rect(
                          new System.Windows.Point(0, 0),
                          new System.Windows.Size(txtBitmap.Width, txtBitmap.Height)));
                    else
                    drawingContext.DrawImage(Bitmap2BitmapSource(metroTxtBitmap), new Rect(
                          new System.Windows.Point(0, 0),
                          new System.Windows.Size(metroTxtBitmap.Width, metroTxtBitmap.Height)));

                }
                TextEffectDelegate textEffectDelegate;
                switch (DescriptionEffect)
                {
                    case TextTransitionEffect.SCROLL:
                        textEffectDelegate = ScrollText;
                        break;
                    case TextTransitionEffect.FADEIN:
                        textEffectDelegate = FadeText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        textEffectDelegate = MarqueeText;
                        break;
                    default:
                        textEffectDelegate = NoEffectText;
                        break;
                }

                Label label = new Label();
                label.Width = lineRects[0].Width;
                label.Height = lineShown * lineRects[0].Height;
                label.Padding = new Thickness(0, 0, 0, 0);               
                // The effect delegate gets the line rectangles, the drawn visual, the per-line
                // duration, the line count, the repeat behavior and the description controller
                // collection, and returns the brush that animates the text.
                label.Background = textEffectDelegate(lineRects, drawingVisual, 
                    DescriptionDurationPerLine, lineShown, DescriptionRepeatBehavior, _descriptionAnimControllers);
                
               RotateTransform rt = new RotateTransform(90);
                // Only the turned single-browser layout rotates the label a quarter turn, pivoting
                // near its lower left.
                if (this._layoutangle == "90" && this.DisplayMode == LayoutStyle.RSSSingleBrowser)
                {
                    label.RenderTransformOrigin = new System.Windows.Point(0.4, 0.9);
                    label.RenderTransform =rt;
                
                    
                }
               _description = new Label();
               // For a "90" layout the background is a static brush over the visual, so no text
               // effect runs. The outer label is 480 by 800, except in Mode4, where only the
               // height is fixed.
               if (LayoutAngle == "90") {
                   label.Background = new VisualBrush(drawingVisual);
                     label.Width = txtBitmap.Width;                              
                     label.Height = txtBitmap.Height;
                     label.Padding = new Thickness(0, 0, 0, 0);         
                     if(DisplayMode!= LayoutStyle.Mode4)
                         _description.Width = 480;
                     _description.Height = 800;
                    
               } else
               {
                   // Unturned layouts size the label to the rendered bitmap, set the effect brush
                   // and use an 800 by 480 outer label.
                   label.Width = txtBitmap.Width;
                   label.Height = txtBitmap.Height;
                   label.Padding = new Thickness(0, 0, 0, 0);
                   label.Background = textEffectDelegate(lineRects, drawingVisual,
                       DescriptionDurationPerLine, lineShown, DescriptionRepeatBehavior, _descriptionAnimControllers);
                   _description.Width = 800;
                   _description.Height = 480;
               }
                
                // The inner label becomes the content of the new _description.
                _description.Content = label;
            }
            finally
            {
                if (metroTxtBitmap != null)
                    metroTxtBitmap.Dispose();
            }
        }

        /// <summary>
        /// Empties the avatar grid and detaches it from _main. _LoadAvatar can then add the grid
        /// again, which WPF would refuse while the grid still had a parent.
        /// </summary>
        private void _InitAvatar()
        {
            this._AvatarGrid.Children.Clear();
            this._main.Children.Remove(_AvatarGrid);
        }

        private void _LoadAvatar()
        {
            _InitAvatar();
            FileInfo fi = new FileInfo(AvatarPath);
            // Only a .PNG extension is accepted, in any letter case. Any other file leaves the
            // avatar removed.
            if (fi.Extension.ToUpper() != ".PNG") return;

            // The avatar is shown only in Mode4.
            if(this._displaymode == LayoutStyle.Mode4)
            {
                Uri resourceUri = new Uri(AvatarPath);
                BitmapImage transparentPng = new BitmapImage(resourceUri);
                Image pngImage = new Image();
                pngImage.Source = @transparentPng;
                this._AvatarGrid.Children.Add(pngImage);
                this._main.Children.Add(_AvatarGrid);
            }
        }

        /// <summary>
        /// Removes the avatar by the same steps _LoadAvatar takes before loading a new one.
        /// </summary>
        private void _FinishAvatar()
        {
            _InitAvatar();

        }

        /// <summary>
        /// Rebuilds _eXIFTime from EXIFTimeText through the same render, glow, visual and effect
        /// steps as the description. It uses the whole output area, right-aligned text for the
        /// no-effect and marquee cases, and EXIFTimeGlowColor for the glow.
        /// </summary>
        private void _LoadEXIFTime()
        {
            FinishEXIFTimeTransition(); // 强制结束之前的文字切换过程
            Size textSize;
            textSize = new Size( Convert.ToInt32(OutputSize.Width), Convert.ToInt32(OutputSize.Height));

            List<RectangleF> lineRects = null;
            Bitmap txtBitmap = null;
            switch (EXIFTimeEffect)
            {
                case TextTransitionEffect.NONE:
                    // With no effect the text is drawn at EXIFTimeSize, and that size alone serves
                    // as the only line rectangle.
                    txtBitmap = Text2Bitmap(this.EXIFTimeText, this.EXIFTimeSize,
                           EXIFTimeFont, this.EXIFTimeColor,
                           System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Far);

                    RectangleF rect = new RectangleF(0, 0, EXIFTimeSize.Width, EXIFTimeSize.Height);
                    lineRects = new List<RectangleF>();
                    lineRects.Add(rect);
                    // A "90" layout turns the bitmap a quarter turn clockwise, and a failure
                    // leaves the old label in place.
                    if (this.LayoutAngle == "90")
                    {
                        try
                        {
                            txtBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);

                        }
                        catch (Exception ex)
                        {
                            // 异常则退出，什么也不做
                            return;
                        }
                    }
                    break;
                case TextTransitionEffect.SCROLL:
                case TextTransitionEffect.FADEIN:
                default:

                    txtBitmap = Text2Bitmap(this.EXIFTimeText, textSize, EXIFTimeFont,
                                this.EXIFTimeColor, System.Drawing.Color.Transparent,
                                System.Drawing.StringAlignment.Near, out lineRects);
                    break;
                case TextTransitionEffect.MARQUEE:
                    txtBitmap = Text2CascadedBitmap(this.EXIFTimeText, textSize, EXIFTimeFont,
                                 this.EXIFTimeColor, System.Drawing.Color.Transparent,
                                 System.Drawing.StringAlignment.Far, out lineRects);
                    break;
            }

            // A failed render leaves _eXIFTime unchanged.
            if (txtBitmap == null)
            {
                return;
            }

            Bitmap metroTxtBitmap = ApplyOuterGlowEffect(txtBitmap, EXIFTimeGlowColor,LayoutAngle);
            
            try
            {
                if (metroTxtBitmap == null) return;

                // -1 shows all lines. Otherwise the configured count is used as given.
                int lineShown = EXIFTimeLinesShownOnce == -1 ?
                                        lineRects.Count : EXIFTimeLinesShownOnce;

                DrawingVisual drawingVisual = new DrawingVisual();

                // Retrieve the DrawingContext in order to create new drawing content.
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawImage(Bitmap2BitmapSource(metroTxtBitmap), new System.Windows.Rect(
                          new System.Windows.Point(0, 0),
                         new System.Windows.Size(metroTxtBitmap.Width, metroTxtBitmap.Height)));

                }
                TextEffectDelegate textEffectDelegate;
                switch (EXIFTimeEffect)
                {
                    case TextTransitionEffect.SCROLL:
                        textEffectDelegate = ScrollText;
                        break;
                    case TextTransitionEffect.FADEIN:
                        textEffectDelegate = FadeText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        textEffectDelegate = MarqueeText;
                        break;
                    default:
                        textEffectDelegate = NoEffectText;
                        break;
                }
                Label label = new Label();
                this._eXIFTime = new Label();
                // A turned layout gets a static brush sized to the text bitmap, so no text
                // animation runs. The outer label is 480 by 800, or keeps its default width in
                // Mode4.
                if (LayoutAngle == "90") {
                    label.Background = new VisualBrush(drawingVisual);
                    label.Width = txtBitmap.Width;
                    label.Height = txtBitmap.Height;
                    label.Padding = new Thickness(0, 0, 0, 0);
                    if (DisplayMode != LayoutStyle.Mode4)
                        _eXIFTime.Width = 480;
                    _eXIFTime.Height = 800;

                }
                else
                {
                    // The visible window is one line wide and lineShown lines tall. With 30-pixel
                    // lines and lineShown 3 the label is 90 pixels high, and the effect brush
                    // moves the text through it.
                    label.Width = lineRects[0].Width;
                    label.Height = lineShown * lineRects[0].Height;
                    label.Padding = new Thickness(0, 0, 0, 0);
                    label.Background = textEffectDelegate(lineRects, drawingVisual,
                        EXIFTimeDurationPerLine, lineShown, EXIFTimeRepeatBehavior,
                        _eXIFTimeAnimControllers);
                    _eXIFTime.Width = Math.Min(textSize.Width, lineRects[0].Width);
                    _eXIFTime.Height = Math.Min(textSize.Height, lineShown * lineRects[0].Height);

                    _eXIFTime.Width = 800;
                    _eXIFTime.Height = 480;
                }
                _eXIFTime.Content = label;
            }
            finally
            {
                if (metroTxtBitmap != null)
                    metroTxtBitmap.Dispose();
            }
            // The source bitmap is released after the glowed copy, once the label has been built.
            txtBitmap.Dispose();

        }

        /// <summary>
        /// Rebuilds _chName from ChannelNameText through the same render, glow, visual and effect
        /// steps as the EXIF time, with left-aligned text and ChannelNameGlowColor.
        /// </summary>
        private void _LoadChannelName()
        {
            FinishChannelNameTransition(); // 强制结束之前的文字切换过程
            Size textSize;
            textSize = new Size( Convert.ToInt32(OutputSize.Width), Convert.ToInt32(OutputSize.Height));

            List<RectangleF> lineRects = null;
            Bitmap txtBitmap = null;
            switch (ChannelNameEffect)
            {
                case TextTransitionEffect.NONE:
                    txtBitmap = Text2Bitmap(this.ChannelNameText, this.ChannelNameSize,
                           ChannelNameFont, this.ChannelNameColor,
                           System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Near);

                    RectangleF rect = new RectangleF(0, 0, ChannelNameSize.Width, ChannelNameSize.Height);
                    lineRects = new List<RectangleF>();
                    lineRects.Add(rect);
                    // A "90" layout turns the no-effect bitmap a quarter turn clockwise, and a
                    // failure leaves the old label in place.
                    if (this.LayoutAngle == "90")
                    {
                        try
                        {
                            txtBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                        }
                        catch (Exception ex)
                        {
                            // 异常则退出，什么也不做
                            return;
                        }
                    }
                    break;
                case TextTransitionEffect.SCROLL:
                case TextTransitionEffect.FADEIN:
                default:
                    txtBitmap = Text2Bitmap(this.ChannelNameText, textSize, ChannelNameFont,
                                this.ChannelNameColor, System.Drawing.Color.Transparent,
                                System.Drawing.StringAlignment.Near, out lineRects);
                    break;
                case TextTransitionEffect.MARQUEE:
                    txtBitmap = Text2CascadedBitmap(this.ChannelNameText, textSize, ChannelNameFont,
                                 this.ChannelNameColor, System.Drawing.Color.Transparent,
                                 System.Drawing.StringAlignment.Near, out lineRects);
                    break;
            }

            // A failed render leaves _chName unchanged.
            if (txtBitmap == null)
            {
                return;
            }

            Bitmap metroTxtBitmap = ApplyOuterGlowEffect(txtBitmap, ChannelNameGlowColor,LayoutAngle);

          
            try
            {
                if (metroTxtBitmap == null) return;

                int lineShown = ChannelNameLinesShownOnce == -1 ?
                                        lineRects.Count : ChannelNameLinesShownOnce;

                DrawingVisual drawingVisual = new DrawingVisual();

                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // As for the description, Mode4 draws the text without its glow.
                    if (DisplayMode == LayoutStyle.Mode4)
                        drawingContext.DrawImage(Bitmap2BitmapSource(txtBitmap), new System.Windows.Rect(
                              new System.Windows.Point(0, 0),
                             new System.Windows.Size(txtBitmap.Width, txtBitmap.Height)));
                    else
                        drawingContext.DrawImage(Bitmap2BitmapSource(metroTxtBitmap), new System.Windows.Rect(
                              new System.Windows.Point(0, 0),
                             new System.Windows.Size(metroTxtBitmap.Width, metroTxtBitmap.Height)));
                    
                }
                TextEffectDelegate textEffectDelegate;
                switch (ChannelNameEffect)
                {
                    case TextTransitionEffect.SCROLL:
                        textEffectDelegate = ScrollText;
                        break;
                    case TextTransitionEffect.FADEIN:
                        textEffectDelegate = FadeText;
                        break;
                    case TextTransitionEffect.MARQUEE:
                        textEffectDelegate = MarqueeText;
                        break;
                    default:
                        textEffectDelegate = NoEffectText;
                        break;
                }
                Label label = new Label();
                this._chName = new Label();
                // A turned layout gets a static brush and no size on the outer label, so _chName
                // keeps its default size.
                if (LayoutAngle == "90") {
                    label.Background = new VisualBrush(drawingVisual);
                    label.Width = txtBitmap.Width;
                    label.Height = txtBitmap.Height;
                    label.Padding = new Thickness(0, 0, 0, 0);
                   
                }
                else
                {
                    label.Width = lineRects[0].Width;
                    label.Height = lineShown * lineRects[0].Height;
                    label.Padding = new Thickness(0, 0, 0, 0);
                    label.Background = textEffectDelegate(lineRects, drawingVisual,
                        ChannelNameDurationPerLine, lineShown, ChannelNameRepeatBehavior,
                        _chNameAnimControllers);
                    // The outer label is bounded by the text area. A 1000-pixel line in an
                    // 800-pixel-wide output gives a width of 800.
                    _chName.Width = Math.Min(textSize.Width, lineRects[0].Width);
                    _chName.Height = Math.Min(textSize.Height, lineShown * lineRects[0].Height);
                }

                _chName.Content = label;
            }
            finally
            {
                if (metroTxtBitmap != null)
                    metroTxtBitmap.Dispose();
            }
            txtBitmap.Dispose();
        }

        #endregion

        #region 效果处理程序

        /// <summary>
        /// Builds an offset map in which each pixel points to the first pixel of the next
        /// pixel-by-pixel block, then copies through OffsetFilter. With pixel 4, columns 4 to 7 all
        /// read column 8.
        /// </summary>
        public static Bitmap Pixelate(Bitmap b, short pixel, bool bGrid)
        {
            int width = b.Width;
            int height = b.Height;
            Point[,] offset = new Point[width, height];

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // x ranges from 1 to pixel. When i is a multiple of pixel, x equals pixel, and
                    // with bGrid that column reads column 0 instead, which draws the block
                    // borders.
                    int x = pixel - i % pixel;
                    // Targets at or past the right edge keep their own pixel. With width 10 and
                    // pixel 4, column 9 has x = 3, and 12 is out of range, so its offset is 0.
                    if (bGrid && x == pixel) offset[i, j].X = -i;
                    else if ((i + x > 0) && (i + x < width))
                        offset[i, j].X = x;
                    else
                        offset[i, j].X = 0;
                    // Rows follow the same rule as columns, with j, height and the Y offset.
                    int y = pixel - j % pixel;
                    if (bGrid && y == pixel) offset[i, j].Y = -j;
                    else if ((j + y > 0) && (j + y < height))
                        offset[i, j].Y = y;
                    else
                        offset[i, j].Y = 0;
                }
            }

            return OffsetFilter(b, offset);
        }

        /// <summary>
        /// Returns a 24-bit copy in which each pixel (x, y) takes the source pixel at (x +
        /// offset.X, y + offset.Y). Targets outside the image keep the copy's own pixel. The offset
        /// array must cover width by height, and the caller owns the returned bitmap.
        /// </summary>
        public unsafe static Bitmap OffsetFilter(Bitmap bSrc, Point[,] offset)
        {
            // load for source bitmap
            Bitmap bDest = (Bitmap)bSrc.Clone();
            // Both bitmaps are locked in the same 24-bit format at the same size, so one stride
            // value is valid for indexing both buffers.
            System.Drawing.Imaging.BitmapData bmData = bDest.LockBits(new Rectangle(0, 0, bDest.Width, bDest.Height),
                                           System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData bmSrc = bSrc.LockBits(new Rectangle(0, 0, bSrc.Width, bSrc.Height),
                                           System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            int stride = bmData.Stride;
            IntPtr Scan0 = bmData.Scan0;
            IntPtr SrcScan0 = bmSrc.Scan0;

            byte* p = (byte*)(void*)Scan0;
            byte* pSrc = (byte*)(void*)SrcScan0;

            // Padding bytes at the end of each row. A width of 10 uses 30 bytes, so a stride of 32
            // leaves 2 to skip.
            int nOffset = bmData.Stride - bDest.Width * 3;
            int nWidth = bDest.Width;
            int nHeight = bDest.Height;

            for (int y = 0; y < nHeight; ++y)
            {
                for (int x = 0; x < nWidth; ++x)
                {
                    int i = offset[x, y].X;
                    int j = offset[x, y].Y;
                    // Only offsets that land inside the image are copied. A zero offset copies a
                    // pixel onto itself.
                    if ((y + j >= 0) && (y + j < nHeight) && (x + i >= 0) && (x + i < nWidth))
                    {
                        // The three bytes of the pixel are copied in memory order. The source row
                        // is (y + j) times stride and the column is (x + i) times 3.
                        p[0] = pSrc[(y + j) * stride + (x + i) * 3];
                        p[1] = pSrc[(y + j) * stride + (x + i) * 3 + 1];
                        p[2] = pSrc[(y + j) * stride + (x + i) * 3 + 2];
                    }
                    // The write pointer moves one pixel, and it also skips the row padding after
                    // each row, so it stays aligned with the x and y counters.
                    p += 3;
                }
                p += nOffset;
            }
            // Both locks are released before the copy is returned.
            bDest.UnlockBits(bmData);
            bSrc.UnlockBits(bmSrc);
            return bDest;
        }    
        #endregion
    }
}
