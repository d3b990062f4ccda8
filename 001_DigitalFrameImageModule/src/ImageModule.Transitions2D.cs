/*
 * Runs the transitions between an outgoing image (prevImage) and an incoming image (currentImage)
 * inside a grid, by animating scale, rotation, an opacity mask or a clip geometry over the given
 * number of seconds. Each Begin method builds its animations with FillBehavior.Stop and creates
 * clocks for them. Most of them store each controller in the shared animControllers dictionary,
 * keyed by its animation, and remove that entry from the animation's Completed handler. Every
 * Completed handler calls ProcessFIN(Callbacktrans), so it runs once per finishing animation
 * rather than once per transition. Sizes are read from grid.RenderSize once, when the method runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        /// <summary>
        /// Two halves of duration / 2 each, so a duration of 2 gives 1 second per half. First
        /// prevImage shrinks to nothing while turning once about its centre, then currentImage
        /// grows from 0 to full size while turning once. Both images' RenderTransform must be a
        /// TransformGroup, or the as cast yields null and Children throws.
        /// </summary>
        private static void BeginZoomOut(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable,ClockController> animControllers)
        {
            // Added to currentImage at once; its base scale of 0 keeps currentImage hidden during
            // the first half, until the zoom-in clock takes over.
            ScaleTransform stForZoomIn = new ScaleTransform(0, 0, 0.5, 0.5);
            RotateTransform rtForZoomIn = new RotateTransform();
            ScaleTransform stForZoomOut = new ScaleTransform(1, 1, 0.5, 0.5);
            RotateTransform rtForZoomOut = new RotateTransform();

            // Ends together with the rotation below, but only unregisters itself; the switch to
            // the second half hangs off the rotation's handler.
            DoubleAnimation animForZoomOut = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
            animForZoomOut.Completed += (sender, e)=>
            {
                animControllers.Remove(animForZoomOut);
                ProcessFIN(Callbacktrans);
            };
            AnimationClock clockForZoomOut = animForZoomOut.CreateClock();
            DoubleAnimation animForZoomOutRotate = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(duration/2), FillBehavior.Stop);
            // Starts the second half. It drops prevImage from the grid, then builds, registers and
            // applies the zoom-in clocks here, so they begin only when the first half has
            // finished.
            animForZoomOutRotate.Completed += (sender,e)=>
            {
                grid.Children.Remove(prevImage);
                ProcessFIN(Callbacktrans);
                DoubleAnimation animForZoomIn = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
                animForZoomIn.Completed += (s, E) =>
                {
                    animControllers.Remove(animForZoomIn);
                    ProcessFIN(Callbacktrans);
                };
                AnimationClock clockForZoomIn = animForZoomIn.CreateClock();
                animControllers.Add(animForZoomIn, clockForZoomIn.Controller);
                DoubleAnimation animForZoomInRotate = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
                // Removing both zoom-in transforms is needed: with FillBehavior.Stop, ScaleX and
                // ScaleY fall back to their base value 0 once the clock ends, which would hide
                // currentImage again.
                animForZoomInRotate.Completed += (S, E) =>
                    {
                        (currentImage.RenderTransform as TransformGroup).Children.Remove(stForZoomIn);
                        (currentImage.RenderTransform as TransformGroup).Children.Remove(rtForZoomIn);
                        animControllers.Remove(animForZoomInRotate);
                        ProcessFIN(Callbacktrans);
                    };
                AnimationClock clockForZoomInRotate = animForZoomInRotate.CreateClock();
                animControllers.Add(animForZoomInRotate, clockForZoomInRotate.Controller);
                // ScaleX and ScaleY share one clock, so the image grows uniformly.
                stForZoomIn.ApplyAnimationClock(ScaleTransform.ScaleXProperty, clockForZoomIn);
                stForZoomIn.ApplyAnimationClock(ScaleTransform.ScaleYProperty, clockForZoomIn);
                rtForZoomIn.ApplyAnimationClock(RotateTransform.AngleProperty, clockForZoomInRotate);
                animControllers.Remove(animForZoomOutRotate);
            };
            AnimationClock clockForZoomOutRotate = animForZoomOutRotate.CreateClock();

            // A RenderTransformOrigin of (0.5, 0.5) makes scaling and rotation pivot about each
            // image's centre.
            currentImage.RenderTransformOrigin = new Point(0.5, 0.5);
            (currentImage.RenderTransform as TransformGroup).Children.Add(stForZoomIn);
            (currentImage.RenderTransform as TransformGroup).Children.Add(rtForZoomIn);

            prevImage.RenderTransformOrigin = new Point(0.5, 0.5);
            (prevImage.RenderTransform as TransformGroup).Children.Add(stForZoomOut);
            (prevImage.RenderTransform as TransformGroup).Children.Add(rtForZoomOut);

            stForZoomOut.ApplyAnimationClock(ScaleTransform.ScaleXProperty, clockForZoomOut);
            stForZoomOut.ApplyAnimationClock(ScaleTransform.ScaleYProperty, clockForZoomOut);
            animControllers.Add(animForZoomOut, clockForZoomOut.Controller);
            rtForZoomOut.ApplyAnimationClock(RotateTransform.AngleProperty, clockForZoomOutRotate);
            animControllers.Add(animForZoomOutRotate, clockForZoomOutRotate.Controller);
        }

        /// <summary>
        /// Over the full duration prevImage is squeezed horizontally toward its right edge while
        /// currentImage stretches out from its left edge. At half time both have ScaleX 0.5:
        /// prevImage fills the right half of its area and currentImage the left half.
        /// </summary>
        private static void BeginExtension(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            ScaleTransform stForPrev = new ScaleTransform();
            ScaleTransform stForCurrent = new ScaleTransform();
            DoubleAnimation animForPrev = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            animForPrev.Completed += (sender, e) =>
                {
                    animControllers.Remove(animForPrev);
                    ProcessFIN(Callbacktrans);
                };
            AnimationClock clockForPrev = animForPrev.CreateClock();

            DoubleAnimation animForCurrent = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            // The incoming side's completion ends the transition, so this handler detaches
            // stForCurrent and removes prevImage from the grid.
            animForCurrent.Completed += (sender, e) =>
                {
                    (currentImage.RenderTransform as TransformGroup).Children.Remove(stForCurrent);
                    grid.Children.Remove(prevImage);
                    ProcessFIN(Callbacktrans);
                    animControllers.Remove(animForCurrent);
                };
            AnimationClock clockForCurrent = animForCurrent.CreateClock();
            
            (prevImage.RenderTransform as TransformGroup).Children.Add(stForPrev);
            // With the origin on the right edge, prevImage's right edge stays fixed as it narrows;
            // the origin of (0, 0.5) below pins currentImage's left edge.
            prevImage.RenderTransformOrigin = new Point(1, 0.5);

            (currentImage.RenderTransform as TransformGroup).Children.Add(stForCurrent);
            currentImage.RenderTransformOrigin = new Point(0, 0.5);

            stForPrev.ApplyAnimationClock(ScaleTransform.ScaleXProperty, clockForPrev);
            animControllers.Add(animForPrev, clockForPrev.Controller);

            stForCurrent.ApplyAnimationClock(ScaleTransform.ScaleXProperty, clockForCurrent);
            animControllers.Add(animForCurrent, clockForCurrent.Controller);
        }

        /// <summary>
        /// Fades prevImage through a radial opacity mask whose transparent area spreads out from
        /// the centre. Both stops move by 2 and stay 1 apart. At the start they sit at -1 and 0, so
        /// everything is opaque. Halfway they sit at 0 and 1: the centre is transparent and opacity
        /// ramps up to the ellipse edge. At the end they sit at 1 and 2, so everything inside the
        /// edge is transparent.
        /// </summary>
        private static void BeginFlushRadially(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            double offset = 1;
            RadialGradientBrush rgbForPrev = new RadialGradientBrush();
            // Only the alpha of mask colours counts, so Transparent hides pixels and Black leaves
            // them fully visible.
            GradientStop gsForPrev1 = new GradientStop(Colors.Transparent, -offset);
            GradientStop gsForPrev2 = new GradientStop(Colors.Black, 0);
            rgbForPrev.GradientStops.Add(gsForPrev1);
            rgbForPrev.GradientStops.Add(gsForPrev2);
            DoubleAnimation animOpForDuration1 = new DoubleAnimation(-offset, 1, System.TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            AnimationClock clock1 = animOpForDuration1.CreateClock();
            DoubleAnimation animOpForDuration2 = new DoubleAnimation(0, 1 + offset, System.TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            // Both stop animations end at the same time; only this one removes prevImage.
            animOpForDuration2.Completed += (sender, e) =>
            {
                grid.Children.Remove(prevImage);
                ProcessFIN(Callbacktrans);
            };
            AnimationClock clock2 = animOpForDuration2.CreateClock();
            prevImage.OpacityMask = rgbForPrev;
            gsForPrev1.ApplyAnimationClock(GradientStop.OffsetProperty, clock1);
            gsForPrev1.BeginAnimation(GradientStop.OffsetProperty, animOpForDuration1);
            gsForPrev2.ApplyAnimationClock(GradientStop.OffsetProperty, clock2);
            gsForPrev2.BeginAnimation(GradientStop.OffsetProperty, animOpForDuration2);
        }

        /// <summary>
        /// Same stop motion as the radial version, but on a left-to-right linear gradient. The
        /// transparent area sweeps across from the left with a soft ramp one image width wide, and
        /// halfway the left edge is clear while the right edge is still opaque.
        /// </summary>
        private static void BeginFlushHorizontally(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            double offset = 1;
            LinearGradientBrush rgbForPrev = new LinearGradientBrush();
            // These points are relative to the bounding box by default, so (0, 0) to (1, 0) spans
            // the full width whatever the pixel size.
            rgbForPrev.StartPoint = new Point(0, 0);
            rgbForPrev.EndPoint = new Point(1, 0);
            GradientStop gsForPrev1 = new GradientStop(Colors.Transparent, -offset);
            GradientStop gsForPrev2 = new GradientStop(Colors.Black, 0);
            rgbForPrev.GradientStops.Add(gsForPrev1);
            rgbForPrev.GradientStops.Add(gsForPrev2);
            DoubleAnimation animOpForDuration1 = new DoubleAnimation(-offset, 1, System.TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            AnimationClock clock1 = animOpForDuration1.CreateClock();
            DoubleAnimation animOpForDuration2 = new DoubleAnimation(0, 1 + offset, System.TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            animOpForDuration2.Completed += (sender, e) =>
            {
                grid.Children.Remove(prevImage);
                ProcessFIN(Callbacktrans);
            };
            AnimationClock clock2 = animOpForDuration2.CreateClock();
            prevImage.OpacityMask = rgbForPrev;
            gsForPrev1.ApplyAnimationClock(GradientStop.OffsetProperty, clock1);
            gsForPrev1.BeginAnimation(GradientStop.OffsetProperty, animOpForDuration1);
            gsForPrev2.ApplyAnimationClock(GradientStop.OffsetProperty, clock2);
            gsForPrev2.BeginAnimation(GradientStop.OffsetProperty, animOpForDuration2);
        }

        /// <summary>
        /// Clips prevImage to two halves that each shrink toward their outer edge, opening a gap
        /// from the centre that shows what lies beneath. For a width of 800, the left half goes
        /// from x 0..400 to zero width at x 0, and the right half goes from x 400..800 to zero
        /// width at x 800.
        /// </summary>
        private static void BeginBarn(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            // GeometryGroup fills with EvenOdd by default, where overlapping parts would cancel.
            // The two halves only touch, so the clip is their plain union.
            GeometryGroup ggForBarn= new GeometryGroup();
            RectangleGeometry rgLeft = new RectangleGeometry();
            RectAnimation animForLeft = new RectAnimation();
            animForLeft.From = new Rect(new Point(0, 0), new Size(grid.RenderSize.Width / 2, grid.RenderSize.Height));
            animForLeft.To = new Rect(new Point(0, 0), new Size(0, grid.RenderSize.Height));
            animForLeft.Duration = TimeSpan.FromSeconds(duration);
            animForLeft.FillBehavior = FillBehavior.Stop;
            animForLeft.Completed += (sender, e) =>
            {
                animControllers.Remove(animForLeft);
                ProcessFIN(Callbacktrans);
            };
            AnimationClock clockForLeft = animForLeft.CreateClock();
            RectangleGeometry rgRight = new RectangleGeometry();
            RectAnimation animForRight = new RectAnimation();
            animForRight.From = new Rect(new Point(grid.RenderSize.Width / 2, 0), new Size(grid.RenderSize.Width / 2, grid.RenderSize.Height));
            animForRight.To = new Rect(new Point(grid.RenderSize.Width, 0), new Size(0, grid.RenderSize.Height));
            animForRight.Duration = TimeSpan.FromSeconds(duration);
            animForRight.FillBehavior = FillBehavior.Stop;
            // The halves share one duration; only the right half's handler removes prevImage.
            animForRight.Completed += (sender, e) =>
            {
                grid.Children.Remove(prevImage);
                animControllers.Remove(animForRight);
                ProcessFIN(Callbacktrans);
            };
            AnimationClock clockForRight = animForRight.CreateClock();

            ggForBarn.Children.Add(rgLeft);
            ggForBarn.Children.Add(rgRight);
            prevImage.Clip = ggForBarn;
            rgLeft.ApplyAnimationClock(RectangleGeometry.RectProperty, clockForLeft);
            animControllers.Add(animForLeft, clockForLeft.Controller);
            rgRight.ApplyAnimationClock(RectangleGeometry.RectProperty, clockForRight);
            animControllers.Add(animForRight, clockForRight.Controller);
        }

        /// <summary>
        /// Clips prevImage to NumShutters horizontal strips, each closing up to its own top edge
        /// like blinds. Every strip's handler removes prevImage and calls ProcessFIN, so a
        /// transition makes NumShutters such calls.
        /// </summary>
        private static void BeginShutters(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            RectangleGeometry[] rgForShutter = new RectangleGeometry[NumShutters];
            GeometryGroup ggForShutter = new GeometryGroup();
            AnimationClock[] rectAnimationClock = new AnimationClock[NumShutters];
            for (int i = 0; i < rgForShutter.Length; i++)
            {
                rgForShutter[i] = new RectangleGeometry();
                ggForShutter.Children.Add(rgForShutter[i]);
            }
            for (int i = 0; i < rgForShutter.Length; i++)
            {
                // Declared inside the loop body, so each Completed lambda captures its own
                // animation and removes only its own dictionary entry.
                RectAnimation animForShutter =new RectAnimation();
                // Each strip keeps its top edge and its height shrinks to 0. For a height of 600
                // and NumShutters = 20, strip 3 starts at y = 90 with height 30.
                animForShutter.From = new Rect(new Point(0, (i * grid.RenderSize.Height) / NumShutters), new Size(grid.RenderSize.Width, grid.RenderSize.Height / NumShutters));
                animForShutter.To = new Rect(new Point(0, (i * grid.RenderSize.Height) / NumShutters), new Size(grid.RenderSize.Width, 0));
                animForShutter.Duration = TimeSpan.FromSeconds(duration);
                animForShutter.FillBehavior = FillBehavior.Stop;
                animForShutter.Completed += (sender, e) =>
                {
                    grid.Children.Remove(prevImage);
                    animControllers.Remove(animForShutter);
                    ProcessFIN(Callbacktrans);
                };
                rectAnimationClock[i] = animForShutter.CreateClock();

                animControllers.Add(animForShutter, rectAnimationClock[i].Controller);
            }
            // The clip is attached before the clocks are applied; the strips hold no area until
            // their clocks start.
            prevImage.Clip = ggForShutter;
            for (int i = 0; i < NumShutters; i++)
            {
                rgForShutter[i].ApplyAnimationClock(RectangleGeometry.RectProperty, rectAnimationClock[i]);
            }
        }

        /// <summary>
        /// Clips prevImage to a NumShutters by NumShutters grid of cells, each collapsing to its
        /// centre point. Cells are Width / NumShutters by Height / NumShutters, so they are square
        /// only when the grid is. That makes NumShutters squared animations, dictionary entries and
        /// ProcessFIN calls per transition.
        /// </summary>
        private static void BeginChessboardShrink(Grid grid , Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            RectangleGeometry[,] rgForChess = new RectangleGeometry[NumShutters, NumShutters];   //定义正方形前一图层
            GeometryGroup ggForChess = new GeometryGroup();
            AnimationClock[,] rectAnimationClock = new AnimationClock[NumShutters, NumShutters];

            for (int i = 0; i < NumShutters; i++)
            {
                for (int j = 0; j < NumShutters; j++)
                {
                    rgForChess[i, j] = new RectangleGeometry();
                    ggForChess.Children.Add(rgForChess[i, j]);
                }
            }


            for (int i = 0; i < NumShutters; i++)
            {
                for (int j = 0; j < NumShutters; j++)
                {
                    RectAnimation animForShrink = new RectAnimation();
                    // Cell (i, j) is column j and row i. For an 800 by 600 grid and NumShutters =
                    // 20, cell (3, 2) spans x 80..120 and y 90..120.
                    animForShrink.From = new Rect(new Point(j * (grid.RenderSize.Width / NumShutters), i * (grid.RenderSize.Height / NumShutters)), new Size(grid.RenderSize.Width / NumShutters, grid.RenderSize.Height / NumShutters));
                    // Each cell collapses to its own centre point, for example (100, 105) for cell
                    // (3, 2) above.
                    animForShrink.To = new Rect(new Point((j * (grid.RenderSize.Width / NumShutters) + grid.RenderSize.Width / NumShutters / 2), (i * (grid.RenderSize.Height / NumShutters)) + grid.RenderSize.Height / NumShutters / 2), new Size(0, 0));  //每个图层渐变结束点为每个正方形的中点
                    animForShrink.Duration = TimeSpan.FromSeconds(duration);
                    animForShrink.FillBehavior = FillBehavior.Stop;
                    animForShrink.Completed += (sender, e) =>
                    {
                        grid.Children.Remove(prevImage);
                        animControllers.Remove(animForShrink);
                        ProcessFIN(Callbacktrans);
                    };
                    rectAnimationClock[i, j] = animForShrink.CreateClock();
                    animControllers.Add(animForShrink, rectAnimationClock[i, j].Controller);
                }
            }

            // The cells tile the image without overlap, so the EvenOdd default of GeometryGroup
            // leaves no holes.
            prevImage.Clip = ggForChess;

            for (int i = 0; i < NumShutters; i++)
            {
                for (int j = 0; j < NumShutters; j++)
                {
                    rgForChess[i, j].ApplyAnimationClock(RectangleGeometry.RectProperty, rectAnimationClock[i, j]);
                }
            }
        }

        /// <summary>
        /// The reverse of the shrinking chessboard: currentImage is clipped to the cells, and each
        /// cell grows from its centre point to the full cell. For an 800 by 600 grid and
        /// NumShutters = 20, cell (3, 2) grows from the point (100, 105) to x 80..120, y 90..120.
        /// </summary>
        private static void BeginChessboardEnlarge(Grid grid, Image prevImage, Image currentImage,double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            RectangleGeometry[,] rgForChess = new RectangleGeometry[NumShutters, NumShutters];   //定义正方形图层
            GeometryGroup ggForChess = new GeometryGroup();
            AnimationClock[,] rectAnimationClock = new AnimationClock[NumShutters, NumShutters];

            for (int i = 0; i < NumShutters; i++)
            {
                for (int j = 0; j < NumShutters; j++)
                {
                    rgForChess[i, j] = new RectangleGeometry();
                    ggForChess.Children.Add(rgForChess[i, j]);
                }
            }

            for (int i = 0; i < NumShutters; i++)
            {
                for (int j = 0; j < NumShutters; j++)
                {
                    RectAnimation animForChess = new RectAnimation();
                    animForChess.To = new Rect(new Point(j * (grid.RenderSize.Width / NumShutters), i * (grid.RenderSize.Height / NumShutters)), new Size(grid.RenderSize.Width / NumShutters, grid.RenderSize.Height / NumShutters));
                    animForChess.From = new Rect(new Point((j * (grid.RenderSize.Width / NumShutters) + grid.RenderSize.Width / NumShutters / 2), (i * (grid.RenderSize.Height / NumShutters)) + grid.RenderSize.Height / NumShutters / 2), new Size(0, 0));  //每个图层渐变开始点为每个正方形的中点
                    animForChess.Duration = TimeSpan.FromSeconds(duration);
                    animForChess.FillBehavior = FillBehavior.Stop;
                    // Clip is cleared because, with FillBehavior.Stop, each rectangle returns to
                    // its base value when its clock ends, which would leave currentImage clipped
                    // away. Every cell's handler repeats this.
                    animForChess.Completed += (sender, e) =>
                    {
                        grid.Children.Remove(prevImage);
                        currentImage.Clip = null;
                        animControllers.Remove(animForChess);
                        ProcessFIN(Callbacktrans);
                    };
                    rectAnimationClock[i, j] = animForChess.CreateClock();
                    animControllers.Add(animForChess, rectAnimationClock[i, j].Controller);
                }
            }
            // Puts currentImage above prevImage and any other child of the grid, so the growing
            // cells are drawn on top.
            Panel.SetZIndex(currentImage, int.MaxValue);
            currentImage.Clip = ggForChess;
            for (int i = 0; i < NumShutters; i++)
            {
                for (int j = 0; j < NumShutters; j++)
                {
                    rgForChess[i, j].ApplyAnimationClock(RectangleGeometry.RectProperty, rectAnimationClock[i, j]);
                }
            }
        }

        /// <summary>
        /// Clips prevImage to sectorNumber pie wedges around the grid centre. Each wedge's arc end
        /// point slides back to the wedge's first edge, so the wedge narrows to nothing and
        /// uncovers what lies beneath.
        /// </summary>
        private static void BeginRadiation(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            // Half the diagonal, for example 500 for an 800 by 600 grid, so the circle reaches the
            // corners.
            double radius = Math.Sqrt(Math.Pow(grid.RenderSize.Width / 2, 2) + Math.Pow(grid.RenderSize.Height / 2, 2));
            Point center = new Point(grid.RenderSize.Width / 2, grid.RenderSize.Height / 2);
            int sectorNumber = 12;
            PathGeometry pgForRadiation = new PathGeometry();
            AnimationClock[] arcAnimationClock = new AnimationClock[sectorNumber];
            for (int i = 0; i < sectorNumber; i++)
            {
                // Wedge i runs from i * StepAngle to (i + 1) * StepAngle degrees. Both values are
                // converted to radians for Math.Cos and Math.Sin.
                double startAngle = (i * StepAngle / 180 * Math.PI);
                double rotateAngle = Math.PI * (StepAngle / 180.0);
                PathFigure pfForRadiation = new PathFigure();
                pfForRadiation.StartPoint = center;
                // The y term is subtracted because screen y grows downward, so larger angles turn
                // counterclockwise on screen, matching the arc's sweep direction.
                Point firstPointOnCircle = new Point(center.X + radius * Math.Cos(startAngle), center.Y - radius * Math.Sin(startAngle));
                Point secondPointOnCircle = new Point(center.X + radius * Math.Cos(startAngle + rotateAngle), center.Y - radius * Math.Sin(startAngle + rotateAngle));
                // The unstroked line runs from the centre to the first edge. A filled figure is
                // treated as closed, so centre, line and arc make one wedge.
                LineSegment lsForRadiation = new LineSegment(firstPointOnCircle, false);
                // isLargeArc is false, so the short arc is drawn. That matches the wedge only
                // while StepAngle is at most 180.
                ArcSegment arcForRadiation = new ArcSegment(secondPointOnCircle, new Size(radius, radius), rotateAngle, false, SweepDirection.Counterclockwise, false);
                pfForRadiation.Segments.Add(lsForRadiation);
                pfForRadiation.Segments.Add(arcForRadiation);
                pgForRadiation.Figures.Add(pfForRadiation);

                // The end point moves in a straight line along the chord, from the wedge's second
                // edge back to its first, and the wedge ends with zero width.
                PointAnimation arcAnimation = new PointAnimation(secondPointOnCircle, firstPointOnCircle, TimeSpan.FromSeconds(duration), FillBehavior.Stop);
                arcAnimation.Completed += (sender, e) =>
                {
                    grid.Children.Remove(prevImage);
                    animControllers.Remove(arcAnimation);
                    ProcessFIN(Callbacktrans);
                };
                arcAnimationClock[i] = arcAnimation.CreateClock();
                animControllers.Add(arcAnimation, arcAnimationClock[i].Controller);
                
            }
            prevImage.Clip = pgForRadiation;
            for (int i = 0; i < sectorNumber; i++)
            {
                // Index 1 is the arc, because the line segment was added first.
                PathFigure pf = pgForRadiation.Figures[i];
                ArcSegment arc = pf.Segments[1] as ArcSegment;
                arc.ApplyAnimationClock(ArcSegment.PointProperty, arcAnimationClock[i]);
            }
        }
    }
}
