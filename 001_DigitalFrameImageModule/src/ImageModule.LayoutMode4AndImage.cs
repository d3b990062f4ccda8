/*
 * Builds and clears the picture layouts, loads a new picture with a transition, and rotates the
 * shown picture with or without animation. `_CleanAllLayout` empties every layout panel and drops
 * their row and column definitions, so `_SetVerticalMode4Layout` can add its two rows and six
 * columns and re-parent its holders without carrying anything over from before. `_LoadImage` and
 * `_rotate` share `_originalBitmap`, which is kept unrotated while `_rotationAngle` records the
 * turn on screen, and the controller dictionaries that track running animations. `DisplayMode`
 * chooses whether pictures go into `Mode4ImageGrid` or `_ImageContainer`, and each method reads
 * that choice again, so it should not change mid-call.
 */
namespace DigitalFrame.ImageModule
{
    using System.Windows.Media.Media3D;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Effects;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Media;
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Windows.Interop;
    using System.Windows.Shapes;
    using System.Drawing;
    using System.Windows.Threading;
    using Pen = System.Windows.Media.Pen;
    using Rectangle = System.Windows.Shapes.Rectangle;
    using Size = System.Windows.Size;
    using Thickness = System.Windows.Thickness;
    using Image = System.Windows.Controls.Image;
    using Path = System.Windows.Shapes.Path;
    using Color = System.Windows.Media.Color;
    using Point = System.Windows.Point;

    public partial class ImageModule : Control
    {
        //Layout Mode4
        private Grid _SetVerticalMode4Layout()
        {
            // The two rows use the default star height, so each gets half of the layout's height;
            // only the indicator (row 0) and the shooting time (row 1) use a single row, and every
            // other holder spans both.
            Mode4Layout.ShowGridLines = false;
            Mode4Layout.RowDefinitions.Add(new RowDefinition());
            Mode4Layout.RowDefinitions.Add(new RowDefinition());
            // There are six fixed columns: 40 + 124 + 43 + 29 + 44 + 520 = 800 px. Column 1 holds
            // the description, 2 the source, 3 the album title, 4 the author name and 5 the
            // picture.
            ColumnDefinition indicatorColumnDefinition = new ColumnDefinition();
            // Column 0 is left out of the column comment above: it holds the photo indicator and,
            // below it, the shooting time.
            indicatorColumnDefinition.Width = new GridLength(40, GridUnitType.Pixel);
            Mode4Layout.ColumnDefinitions.Add(indicatorColumnDefinition);
            ColumnDefinition descriptionColumnDefinition = new ColumnDefinition();
            descriptionColumnDefinition.Width = new GridLength(124, GridUnitType.Pixel);
            Mode4Layout.ColumnDefinitions.Add(descriptionColumnDefinition);
            ColumnDefinition resourceColumnDefinition = new ColumnDefinition();
            resourceColumnDefinition.Width = new GridLength(43, GridUnitType.Pixel);
            Mode4Layout.ColumnDefinitions.Add(resourceColumnDefinition);
            ColumnDefinition albumNameColumnDefinition = new ColumnDefinition();
            albumNameColumnDefinition.Width = new GridLength(29, GridUnitType.Pixel);
            Mode4Layout.ColumnDefinitions.Add(albumNameColumnDefinition);
            ColumnDefinition channelNameColumnDefinition = new ColumnDefinition();
            channelNameColumnDefinition.Width = new GridLength(44, GridUnitType.Pixel);
            Mode4Layout.ColumnDefinitions.Add(channelNameColumnDefinition);
            ColumnDefinition imageColumnDefinition = new ColumnDefinition();
            imageColumnDefinition.Width = new GridLength(520, GridUnitType.Pixel);
            Mode4Layout.ColumnDefinitions.Add(imageColumnDefinition);

            //Mode4ImageGrid图片
            Grid.SetColumn(Mode4ImageGrid, 5);
            // The picture holder spans both rows, so it takes the full height of the 520 px
            // column.
            Grid.SetRow(Mode4ImageGrid, 0);
            Grid.SetRowSpan(Mode4ImageGrid, 2);

            // A 13 px left gap inside the 520 px column leaves 507 px of width for the picture.
            Mode4ImageGrid.Margin = new Thickness() { Left = 13, Right = 0, Top = 0, Bottom = 0 };
            // `Mode4ImageGrid` is cleared but not replaced by `_CleanAllLayout`, so this add works
            // a second time only after `Mode4Layout.Children` has been cleared; a WPF element can
            // have one parent only.
            Mode4Layout.Children.Add(Mode4ImageGrid);

            //作者
            _chName.HorizontalAlignment = HorizontalAlignment.Left;
            // Column 4 is 44 px wide and the 20 px left margin below leaves 24 px for the author
            // text.
            _chName.Padding = new Thickness(0, 0, 0, 0);
            Grid.SetRow(Mode4ChNameGrid, 0);
            Grid.SetColumn(Mode4ChNameGrid, 4);
            Grid.SetRowSpan(Mode4ChNameGrid, 2);

            // The top margin of 28 matches the top of the divider lines, so the text starts level
            // with them.
            Mode4ChNameGrid.Margin = new Thickness() { Left = 20, Right = 0, Top = 28, Bottom = 25 };
            Mode4ChNameGrid.Children.Add(_chName);
            Mode4Layout.Children.Add(Mode4ChNameGrid);
            // Each divider is a `Path` holding a vertical `LineGeometry` from (0,0) to (0,480);
            // with `Stretch.Fill` the geometry is scaled to the path's layout size, so the drawn
            // length depends on the cell and its margins rather than on the raw 480 units.
            Path mode4ChName = new Path();
            mode4ChName.Stroke = new SolidColorBrush(Color.FromRgb(82, 82, 82));
            mode4ChName.Fill = new SolidColorBrush(Color.FromRgb(82, 82, 82));
            mode4ChName.VerticalAlignment = VerticalAlignment.Bottom;
            mode4ChName.Width = 1;
            mode4ChName.Stretch = System.Windows.Media.Stretch.Fill;
            // This divider is drawn at 0.6 thickness, thinner than the 1 px lines beside the
            // source and the description.
            mode4ChName.StrokeThickness = 0.6;
            LineGeometry mode4ChNameLinegeometry = new LineGeometry();
            mode4ChNameLinegeometry.StartPoint = new Point(0, 0);
            mode4ChNameLinegeometry.EndPoint = new Point(0, 480);
            mode4ChName.Data = mode4ChNameLinegeometry;
            // The line shares column 4 with the author text but sits in its own grid, with a 20 px
            // right margin and the same 28 px top and bottom insets.
            Mode4ChNameLineGrid.Margin = new Thickness() { Left = 0, Right = 20, Bottom = 28, Top = 28 };

            Grid.SetRow(Mode4ChNameLineGrid, 0);
            Grid.SetColumn(Mode4ChNameLineGrid, 4);
            Grid.SetRowSpan(Mode4ChNameLineGrid, 2);
            Mode4ChNameLineGrid.Children.Add(mode4ChName);
            Mode4Layout.Children.Add(Mode4ChNameLineGrid);

            //相册题目
            _albumName.HorizontalAlignment = HorizontalAlignment.Right;
            // The album title is right-aligned and top-aligned, so in the 29 px column it hugs the
            // right edge next to the author column.
            _albumName.VerticalAlignment = VerticalAlignment.Top;
            _albumName.Padding = new Thickness(0, 0, 0, 0);
            Grid.SetRow(Mode4AlbumNameGrid, 0);
            Grid.SetColumn(Mode4AlbumNameGrid, 3);
            Grid.SetRowSpan(Mode4AlbumNameGrid, 2);

            // The holder spans both rows and is inset 28 px at the top and bottom, like the
            // dividers.
            Mode4AlbumNameGrid.Margin = new Thickness() { Left = 0, Right = 0, Bottom = 28, Top = 28 };
            Mode4AlbumNameGrid.Children.Add(_albumName);
            Mode4Layout.Children.Add(Mode4AlbumNameGrid);

            //图片来源
            _resource.HorizontalAlignment = HorizontalAlignment.Left;
            // The source text is left-aligned and top-aligned.
            _resource.VerticalAlignment = VerticalAlignment.Top;
            _resource.Padding = new Thickness(0, 0, 0, 0);
            Grid.SetRow(Mode4ResourceGrid, 0);
            Grid.SetColumn(Mode4ResourceGrid, 2);
            Grid.SetRowSpan(Mode4ResourceGrid, 2);
            // `Right` is not set and stays 0; the 23 px left margin in the 43 px column leaves 20
            // px for the text.
            Mode4ResourceGrid.Margin = new Thickness() { Left = 23, Bottom = 28, Top = 28 };

            Mode4ResourceGrid.Children.Add(_resource);
            Mode4Layout.Children.Add(Mode4ResourceGrid);
            Path mode4Resource = new Path();
            mode4Resource.Stroke = new SolidColorBrush(Color.FromRgb(82, 82, 82));
            mode4Resource.Fill = new SolidColorBrush(Color.FromRgb(82, 82, 82));
            mode4Resource.VerticalAlignment = VerticalAlignment.Top;
            mode4Resource.HorizontalAlignment = HorizontalAlignment.Left;
            mode4Resource.Width = 1;
            mode4Resource.Stretch = System.Windows.Media.Stretch.Fill;
            // This divider is left-aligned and top-aligned in its grid, unlike the bottom-aligned
            // author divider.
            mode4Resource.StrokeThickness = 1;
            LineGeometry mode4ResourceLinegeometry = new LineGeometry();
            mode4ResourceLinegeometry.StartPoint = new Point(0, 0);
            mode4ResourceLinegeometry.EndPoint = new Point(0, 480);
            mode4Resource.Data = mode4ResourceLinegeometry;
            // A 10 px left margin puts this line inside the 23 px gap left of the source text.
            Mode4ResourceLineGrid.Margin = new Thickness() { Left = 10, Right = 0, Bottom = 28, Top = 28 };

            Grid.SetRow(Mode4ResourceLineGrid, 0);
            Grid.SetColumn(Mode4ResourceLineGrid, 2);
            Grid.SetRowSpan(Mode4ResourceLineGrid, 2);
            Mode4ResourceLineGrid.Children.Add(mode4Resource);
            Mode4Layout.Children.Add(Mode4ResourceLineGrid);

            //描述
            _description.HorizontalAlignment = HorizontalAlignment.Right;
            // The description is right-aligned, so it lines up against the source column.
            _description.VerticalAlignment = VerticalAlignment.Top;
            _description.Padding = new Thickness(0, 0, 0, 0);
            Grid.SetRow(Mode4DrescriptionGrid, 0);
            Grid.SetColumn(Mode4DrescriptionGrid, 1);
            Grid.SetRowSpan(Mode4DrescriptionGrid, 2);
            // The description holder ends 25 px above the bottom, like the author holder; the
            // album and source holders use 28.
            Mode4DrescriptionGrid.Margin = new Thickness() { Left = 0, Right = 0, Bottom = 25, Top = 28 };

            Mode4DrescriptionGrid.Children.Add(_description);
            Mode4Layout.Children.Add(Mode4DrescriptionGrid);
            Path mode4Descriptio = new Path();
            mode4Descriptio.Stroke = new SolidColorBrush(Color.FromRgb(82, 82, 82));
            mode4Descriptio.Fill = new SolidColorBrush(Color.FromRgb(82, 82, 82));
            // This line sits at the left edge of column 1, between the indicator column and the
            // description.
            mode4Descriptio.VerticalAlignment = VerticalAlignment.Bottom;
            mode4Descriptio.HorizontalAlignment = HorizontalAlignment.Left;
            mode4Descriptio.Width = 1;
            mode4Descriptio.Stretch = System.Windows.Media.Stretch.Fill;
            mode4Descriptio.StrokeThickness = 1;
            LineGeometry mode4DescriptioLinegeometry = new LineGeometry();
            mode4DescriptioLinegeometry.StartPoint = new Point(0, 0);
            mode4DescriptioLinegeometry.EndPoint = new Point(0, 480);
            mode4Descriptio.Data = mode4DescriptioLinegeometry;
            // Zero side margins keep the line at the column's left boundary; the 28 px top and
            // bottom match the other dividers.
            Mode4DescriptionLineGrid.Margin = new Thickness() { Left = 0, Right = 0, Bottom = 28, Top = 28 };

            Grid.SetRow(Mode4DescriptionLineGrid, 0);
            Grid.SetColumn(Mode4DescriptionLineGrid, 1);
            Grid.SetRowSpan(Mode4DescriptionLineGrid, 2);
            Mode4DescriptionLineGrid.Children.Add(mode4Descriptio);
            Mode4Layout.Children.Add(Mode4DescriptionLineGrid);

            //图片编号
            _photoIndicator.HorizontalAlignment = HorizontalAlignment.Left;
            // The indicator is left-aligned and top-aligned in column 0.
            _photoIndicator.VerticalAlignment = VerticalAlignment.Top;
            _photoIndicator.Padding = new Thickness(0, 0, 0, 0);
            Grid.SetRow(Mode4IndicatorGrid, 0);
            Grid.SetColumn(Mode4IndicatorGrid, 0);
            // It sits only in row 0, 5 px from the left, and the 96 px bottom margin keeps it in
            // the upper part of that half.
            Mode4IndicatorGrid.Margin = new Thickness() { Left = 5, Right = 0, Bottom = 96, Top = 28 };

            Mode4IndicatorGrid.Children.Add(_photoIndicator);
            Mode4Layout.Children.Add(Mode4IndicatorGrid);


            //拍摄时间
            _eXIFTime.HorizontalAlignment = HorizontalAlignment.Left;
            _eXIFTime.VerticalAlignment = VerticalAlignment.Top;
            _eXIFTime.Padding = new Thickness(0, 0, 0, 0);
            // The shooting time goes in row 1 of column 0, under the indicator.
            Grid.SetRow(Mode4EXIFTimeGrid, 1);
            Grid.SetColumn(Mode4EXIFTimeGrid, 0);
            // The 7 px top margin sets it just below the start of row 1; the 26 px bottom margin
            // ends it near the 25 px bottom inset of the author and description holders.
            Mode4EXIFTimeGrid.Margin = new Thickness() { Left = 5, Right = 0, Bottom = 26, Top = 7 };

            Mode4EXIFTimeGrid.Children.Add(_eXIFTime);
            Mode4Layout.Children.Add(Mode4EXIFTimeGrid);

            // `_fog` spans both rows and all six columns. Because it is added last, it is drawn
            // above every other child of the panel.
            Grid.SetRowSpan(_fog, 2);
            Grid.SetColumnSpan(_fog, 6);
            Mode4Layout.Children.Add(_fog);
            // The same `Mode4Layout` instance is returned on every call; only its contents are
            // rebuilt.
            return Mode4Layout;
        }

        //All Layout reset
        private void _CleanAllLayout()
        {
            // Emptying `_main` first detaches whichever layout was shown before its own children
            // are cleared.
            _main.Children.Clear();

            // Each layout loses its children and its row and column definitions. Without this,
            // every rebuild would add more definitions, and re-adding an element that still has a
            // parent would throw.
            _NormalLayout.Children.Clear();
            _NormalImageGrid.Children.Clear();
            _NormalLayout.RowDefinitions.Clear();
            _NormalLayout.ColumnDefinitions.Clear();
            NormalEXIFTimeGrid.Children.Clear();
            // The shooting-time holder is swapped for a fresh `Grid`, which has no parent, margins
            // or attached row and column values.
            NormalEXIFTimeGrid = new Grid();

            SubtitleLayout.RowDefinitions.Clear();
            SubtitleLayout.ColumnDefinitions.Clear();
            SubtitleLayout.Children.Clear();
            SubtitleLayout.RowDefinitions.Clear();

            SubtitleImageGrid.Children.Clear();
            SubtitleTextblockGrid.Children.Clear();
            SubtitleTextBackgroundGrid.Children.Clear();
            SubtitleTextGrid.Children.Clear();

            BrowserLayout.Children.Clear();
            BrowserLayout.RowDefinitions.Clear();
            BrowserLayout.ColumnDefinitions.Clear();

            BrowserImage01.Children.Clear();
            BrowserImage02.Children.Clear();
            BrowserImage03.Children.Clear();
            BrowserTextGrid1.Children.Clear();
            BrowserTextGrid2.Children.Clear();
            BrowserTextGrid3.Children.Clear();
            // Setting `Child` to null frees whatever element the border held, so it can be placed
            // elsewhere.
            SurroundBorder.Child = null;
            RSSSingleBrowserDescGrid.Children.Clear();
            RSSSingleBrowserImageGrid.Children.Clear();
            RSSSingleBrowserLayout.Children.Clear();
            RSSSingleBrowserTitleGrid.Children.Clear();

            RSSSingleBrowserLayout.RowDefinitions.Clear();
            RSSSingleBrowserLayout.ColumnDefinitions.Clear();

            Mode2Layout.RowDefinitions.Clear();
            Mode2Layout.ColumnDefinitions.Clear();
            Mode2Layout.Children.Clear();
            Mode2ImageGrid.Children.Clear();
            Mode2ChannelNameGrid.Children.Clear();
            Mode2AlbumNameGrid.Children.Clear();
            Mode2PhotoCountGrid.Children.Clear();
            Mode2DateTimeGrid.Children.Clear();

            Mode2LineGrid.Children.Clear();

            Mode2IndicatorGrid.Children.Clear();
            Mode2EXIFTimeGrid.Children.Clear();
            // The Mode2 line holder is replaced after being cleared, so the next build starts with
            // a new, unparented grid.
            Mode2LineGrid = new Grid();

            Mode3Layout.RowDefinitions.Clear();
            Mode3Layout.ColumnDefinitions.Clear();
            Mode3Layout.Children.Clear();
            Mode3ImageGrid.Children.Clear();
            Mode3LineGrid.Children.Clear();
            Mode3IndicatorGrid.Children.Clear();
            Mode3PhotoDescGrid.Children.Clear();
            Mode3EXIFTimeGrid.Children.Clear();
            // The Mode3 line holder is replaced the same way.
            Mode3LineGrid = new Grid();

            Mode4Layout.RowDefinitions.Clear();
            Mode4Layout.ColumnDefinitions.Clear();
            Mode4Layout.Children.Clear();
            // `Mode4ImageGrid` is emptied but kept; `_LoadImage` and `_rotate` reach it through
            // this same field.
            Mode4ImageGrid.Children.Clear();
            Mode4ChNameGrid.Children.Clear();
            Mode4AlbumNameGrid.Children.Clear();
            Mode4ResourceGrid.Children.Clear();
            Mode4DrescriptionGrid.Children.Clear();
            Mode4DescriptionLineGrid.Children.Clear();
            Mode4ChNameLineGrid.Children.Clear();
            Mode4ResourceLineGrid.Children.Clear();
            Mode4IndicatorGrid.Children.Clear();
            Mode4EXIFTimeGrid.Children.Clear();
            // All Mode4 holders except `Mode4ImageGrid` and `Mode4EXIFTimeGrid` become new
            // instances, so `_SetVerticalMode4Layout` sets their margins and grid positions on
            // clean objects.
            Mode4DescriptionLineGrid = new Grid();
            Mode4ChNameLineGrid = new Grid();
            Mode4ResourceLineGrid = new Grid();
            Mode4IndicatorGrid = new Grid();
            Mode4DrescriptionGrid = new Grid();
            Mode4ChNameGrid = new Grid();
            Mode4ResourceGrid = new Grid();
            Mode4AlbumNameGrid = new Grid();
        }

        private void _LoadImage()
        {
            // If either a transition or a rotation is running, both finishers are called before
            // the bitmaps are swapped.
            if (IsOnTransition || IsOnRotation)
            {
                FinishTransition();
                FinishRotation();
            }
            //remove the rotation;
            if (_originalBitmap != null)
            {
                // The current turn is baked into `_originalBitmap`, so the outgoing picture looks
                // as it did on screen. For example, after a turn to `Rotate90` the stored bitmap
                // is wrapped in a 90° `TransformedBitmap`. The default case wraps it at 0°, so any
                // non-null bitmap becomes a `TransformedBitmap` here.
                switch (_rotationAngle)
                {
                    case Rotation.Rotate180:
                        _originalBitmap = new TransformedBitmap(_originalBitmap, new RotateTransform(180, 0.5, 0.5));
                        break;
                    case Rotation.Rotate270:
                        _originalBitmap = new TransformedBitmap(_originalBitmap, new RotateTransform(270, 0.5, 0.5));
                        break;
                    case Rotation.Rotate90:
                        _originalBitmap = new TransformedBitmap(_originalBitmap, new RotateTransform(90, 0.5, 0.5));
                        break;
                    default:
                        _originalBitmap = new TransformedBitmap(_originalBitmap, new RotateTransform(0, 0.5, 0.5));
                        break;
                }
            }
            // The angle is reset because the newly loaded bitmap arrives unrotated.
            _rotationAngle = Rotation.Rotate0;

            //Auto adjust size
            System.Windows.Controls.Image prevImage = new System.Windows.Controls.Image();
            // In Mode4 the picture is scaled to the bitmap's own `Width` and `Height`; other modes
            // scale it to `imagesize`.
            if (DisplayMode == LayoutStyle.Mode4)
            {
                if (_originalBitmap != null)
                {
                    // `prevImage` is built from the old bitmap and keeps an empty source when
                    // there was none.
                    prevImage.Source = ScaleBitmap(_originalBitmap, new Size(_originalBitmap.Width, _originalBitmap.Height), BgBrush);
                }
            }
            else
            {
                if (_originalBitmap != null)
                {
                    prevImage.Source = ScaleBitmap(_originalBitmap, imagesize, BgBrush);
                }
            }
            // Each image gets an empty `TransformGroup`, as `_rotate` also does, so transforms can
            // be added to its `Children`.
            prevImage.RenderTransform = new TransformGroup();

            //Load image
            try
            {
                // A non-empty `SourcePath` takes precedence; an empty string counts as no path and
                // falls through to the stream.
                if (SourcePath != null && SourcePath != String.Empty)
                {
                    _originalBitmap = new BitmapImage(new Uri(SourcePath));
                }
                else
                {
                    // The stream is cast to `System.Drawing.Bitmap` and converted, then disposed.
                    // Any exception from either branch, including a failed cast, lands in the
                    // catch.
                    _originalBitmap = Bitmap2BitmapSource((System.Drawing.Bitmap)SourceStream);
                    SourceStream.Dispose();
                }
            }
            catch (Exception e)
            {
                // On failure the previous picture, already rotated and scaled, becomes the current
                // bitmap, so the transition below runs from the old picture to itself.
                _originalBitmap = (BitmapSource)prevImage.Source;
                Console.WriteLine("prevImage.Source" + e.Message);
                if (_originalBitmap == null)
                {
                    // With no previous picture either, nothing is shown and the containers are
                    // left as they were.
                    return;
                }
            }

            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            if (DisplayMode == LayoutStyle.Mode4)
            {
                // The new image uses the same scaling rule as `prevImage` did, so both match in
                // size for the transition.
                image.Source = ScaleBitmap(_originalBitmap, new Size(_originalBitmap.Width, _originalBitmap.Height), BgBrush);
            }
            else
            {
                image.Source = ScaleBitmap(_originalBitmap, imagesize, BgBrush);
            }

            image.RenderTransform = new TransformGroup();

            // Both containers are cleared in every mode, so a picture left in the other container
            // does not stay behind.
            Mode4ImageGrid.Children.Clear();
            //Where to show the picture
            _ImageContainer.Children.Clear();
            if (DisplayMode == LayoutStyle.Mode4)
            {
                // `image` is added before `prevImage`, so the outgoing picture lies on top of the
                // incoming one when the effect starts.
                Mode4ImageGrid.Children.Add(image);
                Mode4ImageGrid.Children.Add(prevImage);
            }
            else
            {
                _ImageContainer.Children.Add(image);
                _ImageContainer.Children.Add(prevImage);
            }
            EffectDelegate effect;
            // A new `Random` is made on each load and is used only to pick a cube direction.
            Random rnd = new Random();
            switch (TransitionEffect)
            {
                case TransitionEffect.BARN:
                    effect = BeginBarn;
                    break;
                case TransitionEffect.CHESSBOARD:
                    effect = BeginChessboardEnlarge;
                    break;
                case TransitionEffect.EXTENSION:
                    effect = BeginExtension;
                    break;
                case TransitionEffect.FADEIN:
                    effect = BeginFADEIN;
                    break;
                case TransitionEffect.FLUSH_HORIZONTALLY:
                    effect = BeginFlushHorizontally;
                    break;
                case TransitionEffect.FLUSH_RADALLY:
                    effect = BeginFlushRadially;
                    break;
                case TransitionEffect.MOVEIN:
                    effect = BeginMOVEIN;
                    break;
                case TransitionEffect.RADIATION:
                    effect = BeginRadiation;
                    break;
                case TransitionEffect.SHUTTERS:
                    effect = BeginShutters;
                    break;
                case TransitionEffect.ZOOMOUT:
                    effect = BeginZoomOut;
                    break;
                // 新动画效果  flip
                case TransitionEffect.FLIP:
                    effect = BeginFlip;
                    break;
                case TransitionEffect.FLIPTILES:
                    effect = BeginFlipTiles;
                    break;
                case TransitionEffect.CUBE:
                    // `Next(0, 4)` returns 0 to 3; a value of 3 falls to the default and picks the
                    // vertical clockwise cube.
                    switch (rnd.Next(0, 4))
                    {
                        case 0:
                            effect = BeginCubeHorizontallyCounterClock;
                            break;
                        case 1:
                            effect = BeginCubeHorizontallyClock;
                            break;
                        case 2:
                            effect = BeginCubeVerticallyCounterClock;
                            break;
                        default:
                            effect = BeginCubeVerticallyClock;
                            break;
                    }
                    break;
                case TransitionEffect.CUBETILES:
                    effect = BeginCubes;
                    break;
                case TransitionEffect.ROCHADE:
                    effect = BeginRochade;
                    break;
                // Any other `TransitionEffect` value, including unknown ones, uses
                // `BeginNoEffect`.
                default:
                    effect = BeginNoEffect;
                    break;
            }
            if (DisplayMode == LayoutStyle.Mode4)
            {
                // The effect receives the container, both images, the duration and the shared
                // transition-controller dictionary.
                effect(Mode4ImageGrid, prevImage, image, TransitionDuration, _transitionAnimControllers);
            }
            else
            {
                effect(_ImageContainer, prevImage, image, TransitionDuration, _transitionAnimControllers);
            }
        }

        //TEST for rotation
        private void _rotate(Rotation toAngle, bool clockwise, double duration)
        {

            // Without a bitmap there is nothing to turn.
            if (_originalBitmap == null)
            {
                return;
            }
            // If anything is running, it is finished and this call returns without rotating; the
            // caller must ask again.
            if (IsOnTransition || IsOnRotation)
            {
                FinishTransition();
                FinishRotation();
                return;
            }

            TransformedBitmap b = null;
            System.Windows.Controls.Image rotatedImage = null;
            // The target container follows `DisplayMode` in the same way as `_LoadImage`.
            Grid container = DisplayMode == LayoutStyle.Mode4 ? Mode4ImageGrid : _ImageContainer;

            // With zero duration, the new angle is stored at once and the picture is redrawn from
            // the unrotated bitmap turned to `toAngle`. `clockwise` is ignored. The size is
            // `OutputSize`, not the size rule used by `_LoadImage`.
            if (duration == 0)
            {
                _rotationAngle = toAngle;
                switch (_rotationAngle)
                {
                    case Rotation.Rotate180:
                        b = new TransformedBitmap(_originalBitmap, new RotateTransform(180, 0.5, 0.5));
                        break;
                    case Rotation.Rotate270:
                        b = new TransformedBitmap(_originalBitmap, new RotateTransform(270, 0.5, 0.5));
                        break;
                    case Rotation.Rotate90:
                        b = new TransformedBitmap(_originalBitmap, new RotateTransform(90, 0.5, 0.5));
                        break;
                    default:
                        b = new TransformedBitmap(_originalBitmap, new RotateTransform(0, 0.5, 0.5));
                        break;
                }
                rotatedImage = new System.Windows.Controls.Image();
                rotatedImage.Source = ScaleBitmap(b, OutputSize, BgBrush);
                rotatedImage.RenderTransform = new TransformGroup();
                // The container is emptied first, so only the rotated image stays in it.
                container.Children.Clear();
                container.Children.Add(rotatedImage);
                return;
            }


            // The animated path starts from the current angle; `_rotationAngle` changes only
            // later, through the zero-duration call that `Completed` makes.
            switch (_rotationAngle)
            {
                case Rotation.Rotate180:
                    b = new TransformedBitmap(_originalBitmap, new RotateTransform(180, 0.5, 0.5));
                    break;
                case Rotation.Rotate270:
                    b = new TransformedBitmap(_originalBitmap, new RotateTransform(270, 0.5, 0.5));
                    break;
                case Rotation.Rotate90:
                    b = new TransformedBitmap(_originalBitmap, new RotateTransform(90, 0.5, 0.5));
                    break;
                default:
                    b = new TransformedBitmap(_originalBitmap, new RotateTransform(0, 0.5, 0.5));
                    break;
            }

            rotatedImage = new System.Windows.Controls.Image();
            //rectationプロパティを変更する前に、回転前の画像を削除
            rotatedImage.Source = ScaleBitmap(b, container.RenderSize, BgBrush);

            // A centre origin makes the spin turn about the middle of the image.
            rotatedImage.RenderTransformOrigin = new Point(0.5, 0.5);
            rotatedImage.RenderTransform = new TransformGroup();

            container.Children.Clear();
            container.Children.Add(rotatedImage);

            RotateTransform rt = new RotateTransform();
            (rotatedImage.RenderTransform as TransformGroup).Children.Add(rt);

            // The enum's integer values are treated as quarter turns, and `delta` is the clockwise
            // step count, 0 to 3. For example, from value 3 to value 1: (1 - 3 + 4) % 4 = 2, so
            // the animation goes to 180°.
            int delta = ((int)toAngle - (int)_rotationAngle + 4) % 4;
            if (!clockwise)
            {
                // For a counterclockwise turn, the remaining steps are made negative. With `delta`
                // = 1: ((-1) * 3) % 4 = -3, giving -270°; `delta` = 0 stays 0, so no spin happens.
                delta = (-1) * (4 - delta) % 4;
            }

            DoubleAnimation anim = new DoubleAnimation();
            // Only `To` is set, so the angle animates from the new transform's starting value of
            // 0.
            anim.To = delta * 90;
            anim.Duration = TimeSpan.FromSeconds(duration);
            // When the spin ends, the animated transform is dropped and the duration-0 path
            // redraws from a bitmap already turned to toAngle. The final picture is then a rotated
            // bitmap, not an image under a transform. The controller entry is removed first,
            // under the same key it was added with, so the duration-0 call does not take the
            // rotation as still running.
            anim.Completed += delegate
            {
                (rotatedImage.RenderTransform as TransformGroup).Children.Remove(rt);
                _rotationAnimControllers.Remove(anim);
                _rotate(toAngle, true, 0);
                ProcessFIN(Callbacktrans);
            };
            // The clock's controller is stored under the animation as its key; `Completed` removes
            // the same key.
            AnimationClock anim_clock = anim.CreateClock();

            _rotationAnimControllers.Add(anim, anim_clock.Controller);
            // Applying the clock to `AngleProperty` starts the spin.
            rt.ApplyAnimationClock(RotateTransform.AngleProperty, anim_clock);
        }
    }
}
