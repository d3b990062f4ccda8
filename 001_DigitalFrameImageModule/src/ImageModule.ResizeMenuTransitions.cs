/*
 * Resizes, pads and crops System.Drawing images for display and the browser, builds and highlights
 * the control's context menu, turns icon and thumbnail sources into WPF Images, and starts the
 * slide transitions between two images. The menu code shares the control's panels: _InitMenu must
 * run before _UpdateMenu, which reads the two state labels by index, reattaches the panels for the
 * current MenuType and then re-applies the stored selection through the selection properties. Each
 * animated transition stores its clock controllers in the caller's dictionary while it runs,
 * removes them on completion and then calls ProcessFIN with Callbacktrans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Drawing.Drawing2D;

namespace DigitalFrame.ImageModule
{
    /// <summary>
    /// The context menu style of the digital frame.
    ///     Main    Menu -> A circular glyph like menu on the title.
    ///     Sub     Menu -> A simple menu show commands accessible from a specific page.
    ///     Browser Menu -> A menu showing a browser dialog.
    ///     None    Menu -> Hide.
    /// </summary>
    public partial class ImageModule
        : Control
    {
        /// <summary>
        /// Implementation of Image display
        /// </summary>
        public static System.Drawing.Image SmartResizeImage(System.Drawing.Image image, Size size)
        {
            // An image that already has the target size is returned as the same instance, not a
            // copy, so callers must not dispose the input while still using the result.
            if ((image.Height == size.Height) && (image.Width == size.Width))
            {
                return image;
            }

            int width = image.Width;
            int height = image.Height;

            // Images wider than half the target are fitted to the target width, then refitted to
            // the height if too tall. Example: 800x600 into 400x300 gives width 400 and height
            // 600*400/800 = 300, which fits.
            if (2 * image.Width > size.Width)
            {
                width = (int)size.Width;
                height = (int)(image.Height * (((float)size.Width) / image.Width));
                if (height > size.Height)
                {
                    height = (int)size.Height;
                    width = (int)(image.Width * (((float)size.Height) / image.Height));
                }
            }
            else if (2 * image.Height > size.Height)
            {
                // Reached only when the image is at most half the target width; it is fitted to
                // the target height instead. Example: 150x200 into 400x300 gives height 300 and
                // width 150*300/200 = 225.
                height = (int)size.Height;
                width = (int)(image.Width * (((float)size.Height) / image.Height));
                if (width > size.Width)
                {
                    width = (int)size.Width;
                    height = (int)(image.Height * (((float)size.Width) / image.Width));
                }
            }

            // An image no larger than half the target on both axes is doubled, not stretched to
            // fill. Example: 100x50 into 400x300 becomes 200x100.
            if (2 * image.Height <= size.Height && 2 * image.Width <= size.Width)
            {
                height = 2 * image.Height;
                width = 2 * image.Width;
            }

            // Integer truncation can give zero for very thin images. Example: 1000x1 into 400x300
            // gives height (int)(1*0.4) = 0, so the input is returned unscaled.
            if (height == 0 || width == 0)
            {
                return image;
            }

            // The result is a new bitmap drawn with bicubic interpolation; the input image is left
            // as it is.
            System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(width, height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newImage);

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            g.DrawImage(image, 0, 0, width, height);
            g.Dispose();
            return newImage;
        }

        /// <summary>
        /// Provide resized image size for browser
        /// </summary>
        /// <param name="image">缩略图</param>
        /// <param name="size">缩略图尺寸</param>
        /// <returns>缩放处理后的图片</returns>

        public static System.Drawing.Image SmartZoomFillinImage(System.Drawing.Image image, Size size)
        {
            int w = 0;
            int h = 0;
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
            System.Drawing.Point p = new System.Drawing.Point();

            // get the scale factors for width and height
            int width = image.Width * 2;
            int height = image.Height * 2;
            float newImageRatio;
            // The ratio tests use doubled sizes, so the aspect ratios are those of the original
            // image; only images whose double covers the target on both axes are zoomed and
            // cropped here.
            if (height >= size.Height && width >= size.Width)
            {
                // Zoom-and-crop applies only when the image is at least half as tall as wide and
                // at most 0.8 as tall for a landscape target, or the same window with width and
                // height swapped for a portrait target. A square target meets neither test and
                // always falls back to SmartResizeImage.
                if ((size.Width > size.Height && 0.5 * width <= height && height <= 0.8 * width) || (size.Width < size.Height && 0.5 * height <= width && width <= 0.8 * height))
                {
                    float sizeRatio = (float)size.Height / (float)size.Width;
                    newImageRatio = (float)height / (float)width;

                    // A relatively taller image is fitted to the target width so its height
                    // overflows; otherwise it is fitted to the height so its width overflows.
                    // Example: 1000x600 into 800x600 has ratio 0.6, not above 0.75, so h = 600 and
                    // w = 1000.
                    if (newImageRatio > sizeRatio)
                    {
                        w = (int)size.Width;
                        h = (int)(image.Height * (((float)w) / image.Width));
                    }
                    else
                    {
                        h = (int)size.Height;
                        w = (int)(image.Width * (((float)h) / image.Height));
                    }
                }
                else
                {
                    // Images outside the aspect window are fitted without cropping.
                    return SmartResizeImage(image, size);
                }
            }
            else
            {
                // An image whose double is smaller than the target on either axis is fitted, not
                // cropped.
                return SmartResizeImage(image, size);
            }

            if (h == 0 || w == 0)
            {
                return image;
            }

            System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(w, h);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newImage);

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            g.DrawImage(image, 0, 0, w, h);
            g.Dispose();


            // The overflow is cut equally from both sides. Continuing the 1000x600 example, w
            // exceeds 800, so the crop starts at x = (1000 - 800) / 2 = 100.
            if (h > size.Height)
            {
                p = new System.Drawing.Point(0, (h - (int)size.Height) / 2);
                rect = new System.Drawing.Rectangle(p, new System.Drawing.Size((int)size.Width, (int)size.Height));

            }
            else if (w > size.Width)
            {
                p = new System.Drawing.Point((w - (int)size.Width) / 2, 0);
                rect = new System.Drawing.Rectangle(p, new System.Drawing.Size((int)size.Width, (int)size.Height));

            }
            else
            {
                // When neither side overflows, the scaled image already matches the target and is
                // returned without cropping.
                return newImage;
            }

            // Copies the centered crop rectangle pixel for pixel into a bitmap of exactly the
            // target size.
            System.Drawing.Bitmap d = new System.Drawing.Bitmap((int)size.Width, (int)size.Height);
            using (var dGFX = System.Drawing.Graphics.FromImage(d))
            {
                dGFX.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                dGFX.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                dGFX.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                dGFX.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                dGFX.DrawImage(newImage, new System.Drawing.Rectangle(0, 0, (int)size.Width, (int)size.Height), rect, System.Drawing.GraphicsUnit.Pixel);
            }

            return d;
        }

        /// <summary>
        /// Load bitmap image to fit screen size.
        /// 载入适合size的图片。
        /// </summary>
        /// <param name="bmp">
        /// Bitmap
        /// 位图图像。
        /// </param>
        /// <param name="width">
        /// Width
        /// 图片宽度。
        /// </param>
        /// <param name="height">
        /// Height
        /// 图片高度。
        /// </param>
        /// <returns>
        /// Bitmap.
        /// Bitmap.
        /// </returns>
        /// <remarks>
        /// 加入实现任意图片适合size的功能。
        /// </remarks>
        public static System.Drawing.Bitmap DrawToFitSize(System.Drawing.Bitmap bmp, int width, int height)
        {
            int x = 0;
            int y = 0;

            // An exact match is returned as the same instance.
            if (bmp.Height == height && bmp.Width == width)
            {
                return bmp;
            }

            // Scaling runs only when both sides differ; if one side already matches, the bitmap is
            // placed as it is, and any excess on the other side is clipped by the canvas.
            if (width != bmp.Width && height != bmp.Height)
            {
                bmp = (System.Drawing.Bitmap)(ScaleImagedown(bmp, new Size(width, height)));
            }

            // Only one axis is centered: a narrower bitmap gets an x offset and keeps y at 0; a
            // shorter one gets a y offset only when its width is not smaller. Example: 400x200 on
            // a 400x300 canvas gives y = 50.
            if (bmp.Width < width)
            {
                x = (width - bmp.Width) / 2;
            }
            else if (bmp.Height < height)
            {
                y = (height - bmp.Height) / 2;
            }

            // A zero-sized canvas cannot be created, so the possibly scaled bitmap is returned
            // instead.
            if (width == 0 || height == 0)
            {
                return bmp;
            }

            // Areas of the canvas the bitmap does not cover keep the new bitmap's initial
            // transparent pixels.
            System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(width, height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newImage);

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            g.DrawImage(bmp, x, y, bmp.Width, bmp.Height);

            g.Dispose();

            return newImage;
        }

        /// <summary>
        /// Sets up the menu parts that _UpdateMenu places: the menu sits in the middle cell of
        /// _menuGrid, and the state panel holds the two labels it indexes. The item, hint and
        /// navigation labels are made by the setters from the first entries they are given.
        /// </summary>
        private void _InitMenu()
        {
            // Row 1, column 1 is the star-sized middle cell of the three-by-three layout
            // _UpdateMenu builds.
            Grid.SetRow(_currentMenu, 1);
            Grid.SetColumn(_currentMenu, 1);
            // The array is sized by the state panel's child count, which is at least two after
            // this call but can be larger if the panel already held more labels.
            _originalMenuStates = new object[_AddMenuLabels(_menuStatePanel, 2)];
        }

        /// <summary>
        /// Adds labels until the panel holds count children and returns the child count. In a
        /// Grid each label gets a column of its own, so the labels stand side by side.
        /// </summary>
        private static int _AddMenuLabels(Panel panel, int count)
        {
            // Counting starts from the existing children, so a repeated call adds nothing once the
            // panel holds count children.
            for (int i = panel.Children.Count; i < count; i++)
            {
                Label label = new Label();
                Grid grid = panel as Grid;
                if (grid != null)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                    Grid.SetColumn(label, i);
                }
                panel.Children.Add(label);
            }
            return panel.Children.Count;
        }

        /// <summary>
        /// Draw the menu.
        /// </summary>
        private void _UpdateMenu()
        {
            // Clearing first detaches _currentMenu, which has to happen before it is added again,
            // since a WPF element can have only one parent.
            _menuGrid.RowDefinitions.Clear();
            _menuGrid.ColumnDefinitions.Clear();
            _menuGrid.Children.Clear();

            // The transparent background is what remains when MenuType is None and the method
            // returns early.
            _menuGrid.Background = Brushes.Transparent;


            RowDefinition rowDef = new RowDefinition();
            ColumnDefinition colDef = new ColumnDefinition();

            // Main layout has a 64-pixel top row, a 40-pixel bottom row and 33-pixel side columns
            // around the stretching middle cell.
            if (MenuType == MenuType.Main)
            {
                rowDef = new RowDefinition();
                rowDef.Height = new GridLength(64, GridUnitType.Pixel);
                _menuGrid.RowDefinitions.Add(rowDef);

                rowDef = new RowDefinition();
                rowDef.Height = new GridLength(1, GridUnitType.Star);
                _menuGrid.RowDefinitions.Add(rowDef);

                rowDef = new RowDefinition();
                rowDef.Height = new GridLength(40, GridUnitType.Pixel);
                _menuGrid.RowDefinitions.Add(rowDef);

                colDef = new ColumnDefinition();
                colDef.Width = new GridLength(33, GridUnitType.Pixel);
                _menuGrid.ColumnDefinitions.Add(colDef);

                colDef = new ColumnDefinition();
                colDef.Width = new GridLength(1, GridUnitType.Star);
                _menuGrid.ColumnDefinitions.Add(colDef);

                colDef = new ColumnDefinition();
                colDef.Width = new GridLength(33, GridUnitType.Pixel);
                _menuGrid.ColumnDefinitions.Add(colDef);
            }
            else if (MenuType == MenuType.SubMenu || MenuType == MenuType.BrowserMenu)
            {
                // Sub and browser menus share a layout with a 28-pixel top row and a 34-pixel
                // bottom row.
                rowDef = new RowDefinition();
                rowDef.Height = new GridLength(28, GridUnitType.Pixel);
                _menuGrid.RowDefinitions.Add(rowDef);

                rowDef = new RowDefinition();
                rowDef.Height = new GridLength(1, GridUnitType.Star);
                _menuGrid.RowDefinitions.Add(rowDef);

                rowDef = new RowDefinition();
                rowDef.Height = new GridLength(34, GridUnitType.Pixel);
                _menuGrid.RowDefinitions.Add(rowDef);

                colDef = new ColumnDefinition();
                colDef.Width = new GridLength(33, GridUnitType.Pixel);
                _menuGrid.ColumnDefinitions.Add(colDef);

                colDef = new ColumnDefinition();
                colDef.Width = new GridLength(1, GridUnitType.Star);
                _menuGrid.ColumnDefinitions.Add(colDef);

                colDef = new ColumnDefinition();
                colDef.Width = new GridLength(33, GridUnitType.Pixel);
                _menuGrid.ColumnDefinitions.Add(colDef);
            }
            else if (MenuType == MenuType.None)
            {
                return;
            }

            // Any visible menu gets an opaque black background behind its middle cell.
            _menuGrid.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0));

            _menuGrid.Children.Add(_currentMenu);

            // The shared panels are removed and re-added in order on every update, so the children
            // of _currentMenu always match the current MenuType.
            _currentMenu.Children.Clear();

            if (MenuType == MenuType.SubMenu || MenuType == MenuType.BrowserMenu)
            {
                _currentMenu.Children.Add(_menuHintPanel);
            }

            if (MenuType == MenuType.Main)
            {
                _menuTitle.Margin = new Thickness(0, 0, 0, 0);
                _menuTitle.BorderThickness = new Thickness(+1f, +1f, +1f, +1f);
            }
            else if (MenuType == MenuType.SubMenu || MenuType == MenuType.BrowserMenu)
            {
                _menuTitle.Margin = new Thickness(0, 5, 0, 5);
                _menuTitle.BorderThickness = new Thickness(0, 0, 0, 0);
            }

            _currentMenu.Children.Add(_menuTitle);

            // The 34-pixel label reserves space between the title and the main items.
            if (MenuType == MenuType.Main)
            {
                Label holder = new Label();
                holder.Height = 34;
                _currentMenu.Children.Add(holder);
                _currentMenu.Children.Add(_mainMenuItemsPanel);
            }
            else if (MenuType == MenuType.SubMenu)
            {
                _currentMenu.Children.Add(_subMenuItemsPanel);
            }
            else if (MenuType == MenuType.BrowserMenu)
            {
                _currentMenu.Children.Add(_browserMenuItemsPanel);
            }

            if (MenuType == MenuType.BrowserMenu)
            {
                _currentMenu.Children.Add(_browserMenuComment);
            }
            if (MenuType == MenuType.SubMenu || MenuType == MenuType.BrowserMenu)
            {
                _currentMenu.Children.Add(_menuNavPanel);
            }

            // The state labels are read by index and must be Labels; the two children come from
            // _InitMenu, so calling this first throws on the missing index.
            if (MenuType == MenuType.Main)
            {
                (_menuStatePanel.Children[0] as Label).Margin = new Thickness(0, 0, 0, 0);
                (_menuStatePanel.Children[1] as Label).Margin = new Thickness(0, 0, 0, 0);
            }
            else if (MenuType == MenuType.SubMenu || MenuType == MenuType.BrowserMenu)
            {
                (_menuStatePanel.Children[0] as Label).Margin = new Thickness(0, 5, 0, 5);
                (_menuStatePanel.Children[1] as Label).Margin = new Thickness(0, 5, 0, 5);
            }

            _currentMenu.Children.Add(_menuStatePanel);



            // Assigning each property its own stored value runs its setter again with the current
            // selection after the panels have been reattached.
            if (MenuType == MenuType.Main)
            {
                SelectedMainMenuItem = _selectedMainMenuItem;
            }
            else if (MenuType == MenuType.SubMenu)
            {
                SelectedSubMenuItem = _selectedSubMenuItem;
            }
            else if (MenuType == MenuType.BrowserMenu)
            {
                SelectedBrowserMenuItem = _selectedBrowserMenuItem;
            }
        }

        private void _SelectMainMenuItem(int x)
        {
            // The field is stored before the loop because the switch below reads the selection
            // through SelectedMainMenuItem.
            _selectedMainMenuItem = x;
            // Only DockPanel children are styled; each must hold at least two Labels, and both get
            // the same colors.
            for (int i = 0; i < _mainMenuItemsPanel.Children.Count; i++)
            {
                DockPanel o = _mainMenuItemsPanel.Children[i] as DockPanel;

                if (o == null)
                {
                    continue;
                }

                // The selected item is the DockPanel at twice the index. Example: selection 1
                // highlights child 2 in red with white text, and every other DockPanel becomes
                // transparent with gray text.
                if (i == _selectedMainMenuItem * 2)
                {

                    switch (SelectedMainMenuItem)
                    {
                        case 0:
                            (o.Children[0] as Label).Background = (o.Children[1] as Label).Background = new SolidColorBrush(Color.FromRgb(0, 51, 204));
                            (o.Children[1] as Label).Foreground = (o.Children[0] as Label).Foreground = Brushes.White;
                            break;
                        case 1:
                            (o.Children[0] as Label).Background = (o.Children[1] as Label).Background = new SolidColorBrush(Color.FromRgb(254, 0, 0));
                            (o.Children[1] as Label).Foreground = (o.Children[0] as Label).Foreground = Brushes.White;
                            break;
                        case 2:
                            (o.Children[0] as Label).Background = (o.Children[1] as Label).Background = new SolidColorBrush(Color.FromRgb(1, 204, 0));
                            (o.Children[1] as Label).Foreground = (o.Children[0] as Label).Foreground = Brushes.White;
                            break;
                        case 3:
                            (o.Children[0] as Label).Background = (o.Children[1] as Label).Background = new SolidColorBrush(Color.FromRgb(255, 153, 0));
                            (o.Children[1] as Label).Foreground = (o.Children[0] as Label).Foreground = Brushes.White;
                            break;
                        // A selection above 3 matches no case, so its DockPanel keeps its previous
                        // colors while the others still turn gray.
                        default:
                            break;
                    }
                }
                else
                {
                    (o.Children[0] as Label).Background = (o.Children[1] as Label).Background = Brushes.Transparent;
                    (o.Children[1] as Label).Foreground = (o.Children[0] as Label).Foreground = Brushes.Gray;
                }




            }
        }

        private void _SelectSubMenuItem(int x)
        {
            // Every child must be a Label; the selected one takes MenuTitleBackground as its
            // border and all others get a transparent border.
            _selectedSubMenuItem = x;
            for (int i = 0; i < _subMenuItemsPanel.Children.Count; i++)
            {
                if (i != SelectedSubMenuItem)
                {
                    (_subMenuItemsPanel.Children[i] as Label).BorderBrush = Brushes.Transparent;
                }
                else
                {
                    (_subMenuItemsPanel.Children[i] as Label).BorderBrush = MenuTitleBackground;
                }
            }
        }

        private void _SelectBrowserMenuItem(int x)
        {
            // The border logic matches the sub menu; in addition, the selected entry's name is
            // shown in _browserMenuComment.
            _selectedBrowserMenuItem = x;
            for (int i = 0; i < _browserMenuItemsPanel.Children.Count; i++)
            {
                if (i != SelectedBrowserMenuItem)
                {
                    (_browserMenuItemsPanel.Children[i] as Label).BorderBrush = Brushes.Transparent;
                }
                else
                {
                    // The entries are backslash-separated paths, and x indexes both
                    // _originalBrowserMenuItems and the item labels.
                    string[] splited = (_originalBrowserMenuItems[x] as string).Split('\\');
                    // A trailing backslash leaves an empty last segment, so the folder name before
                    // it is used. Example: "Photos\Trip\" gives "Trip", while "Photos\a.jpg" gives
                    // "a.jpg".
                    string target = splited[splited.Length - 1] == string.Empty ? splited[splited.Length - 2] : splited[splited.Length - 1];
                    (_browserMenuItemsPanel.Children[i] as Label).BorderBrush = MenuTitleBackground;
                    _browserMenuComment.Content = target;
                }
            }
        }

        private static object _LoadIcon(object x)
        {
            Image icon = null;
            BitmapSource bms = null;
            // An int source always throws, so only bitmaps, bitmap sources, URIs and formatted
            // text become images.
            if (x is int)
            {
                throw new Exception("Resource not built yet!");
            }
            else if (x is System.Drawing.Bitmap)
            {
                // System.Drawing bitmaps are converted to a BitmapSource before being wrapped in
                // an Image.
                bms = ImageModule.Bitmap2BitmapSource(x as System.Drawing.Bitmap);
                icon = new Image();
                icon.Source = bms;
                icon.Width = bms.PixelWidth;
                icon.Height = bms.Height;
            }
            else if (x is BitmapSource)
            {
                bms = x as BitmapSource;
                icon = new Image();
                icon.Source = bms;
                icon.Width = bms.PixelWidth;
                icon.Height = bms.Height;
            }
            else if (x is Uri)
            {
                bms = new BitmapImage(x as Uri);
                icon = new Image();
                icon.Source = bms;
                icon.Width = bms.PixelWidth;
                icon.Height = bms.Height;
            }
            else if (x is FormattedText)
            {
                icon = new Image();
                // The text is drawn at the origin and rendered into a fixed 340x22 bitmap at 96
                // DPI, so text beyond that area is cut off.
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawText(x as FormattedText, new Point(0, 0));
                }

                // Creates the RenderedBitmap
                RenderTargetBitmap bmp = new RenderTargetBitmap(340, 22, 96, 96, PixelFormats.Default);
                      
                bmp.Render(drawingVisual);
                icon.Source = bmp;

                // Freezing makes the rendered bitmap unmodifiable once it is set as the Image
                // source.
                bmp.Freeze();
            }
            else
            {
                // Any other type, such as a string, is returned unchanged, so callers receive
                // either an Image or the original object.
                return x;
            }
            return icon;
        }

        private static Image _LoadThumbnail(object x)
        {
            Image thumbnail = new Image();

            if (x is string)
            {
                // Paths ending in a backslash are folders; they, and any non-string input, produce
                // an Image with no source.
                if ((x as string).EndsWith("\\"))
                {
                    // Folders get an empty thumbnail.
                }
                else
                {
                    System.Drawing.Bitmap bitmap;
                    // Loading the file throws if the path cannot be read as an image.
                    using (bitmap = new System.Drawing.Bitmap(x as string))
                    {
                        // The picture is scaled into a 78x78 bitmap on a transparent background.
                        using (System.Drawing.Bitmap t_size = ImageModule.CreateScaledBitmap(bitmap, new System.Drawing.Size(78, 78), System.Drawing.Color.Transparent))
                        {
                            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(t_size))
                            {
                                // The border passes through Width-1 and Height-1, so the one-pixel
                                // gray frame stays inside the bitmap.
                                g.DrawLines(new System.Drawing.Pen(System.Drawing.Color.Gray), new System.Drawing.Point[] {
                                new System.Drawing.Point(0,0),
                                new System.Drawing.Point(t_size.Width-1,0),
                                new System.Drawing.Point(t_size.Width-1,t_size.Height-1),
                                new System.Drawing.Point(0,t_size.Height-1),
                                new System.Drawing.Point(0,0)});
                            }
                            // Conversion must happen inside the using blocks, before t_size and
                            // the loaded bitmap are disposed.
                            thumbnail.Source = ImageModule.Bitmap2BitmapSource(t_size);
                        }
                    }
                }
            }

            return thumbnail;
        }

        private static void ProcessFIN(CallBackFinishTransition pf)
        {
            // A null delegate throws a NullReferenceException here.
            pf();
        }

        private static void BeginXXXEffect(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {


        }

        private static void BeginNoEffect(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            // The previous image is removed at once; nothing is added to animControllers.
            grid.Children.Remove(prevImage);
        }

        private static void BeginMirror(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
        }

        private static void BeginPixelate(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            // The current image's Source must be a BitmapSource; its pixel format is shown in a
            // message box.
            System.Drawing.Bitmap updateFrom = ImageModule.BitmapSource2Bitmap(currentImage.Source as System.Windows.Media.Imaging.BitmapSource);

            MessageBox.Show(updateFrom.PixelFormat.ToString());
        }

        private static void BeginMOVEIN(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            TranslateTransform ttForCurrent = new TranslateTransform();
            AnimationClock clockForCurrent;

            // Both images move right together over the same duration. Example: with a 800-pixel
            // grid, current goes from -800 to 0 while previous goes from 0 to 800, so at halfway
            // they meet edge to edge at x = 400.
            DoubleAnimation animForCurrent = new DoubleAnimation(-grid.RenderSize.Width, 0, TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            // With FillBehavior.Stop the offset returns to its base value on completion, and the
            // translation is removed so repeated transitions do not pile up transforms.
            animForCurrent.Completed += (sender, e) =>
            {
                // NOTE: here we assume that image already possesses a transform
                // this should be done in application initialization
                ((currentImage.RenderTransform as TransformGroup)).Children.Remove(ttForCurrent);
                animControllers.Remove(animForCurrent);

                ProcessFIN(Callbacktrans);
            };
            // The Completed handlers are attached before CreateClock, because a clock takes its
            // timeline's handlers when it is created.
            clockForCurrent = animForCurrent.CreateClock();

            // Each of the two completions calls ProcessFIN, so Callbacktrans runs once per
            // finished animation.
            DoubleAnimation animForPrev = new DoubleAnimation(0, grid.RenderSize.Width, TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            animForPrev.Completed += (sender, e) =>
            {
                grid.Children.Remove(prevImage);
                animControllers.Remove(animForPrev);
                
                ProcessFIN(Callbacktrans);
            };
            AnimationClock clockForPrev = animForPrev.CreateClock();

            // Both images must already have a TransformGroup as RenderTransform, or the cast
            // yields null and adding the translation throws.
            TranslateTransform ttForPrev = new TranslateTransform();
            ((currentImage.RenderTransform as TransformGroup)).Children.Add(ttForCurrent);
            ((prevImage.RenderTransform as TransformGroup)).Children.Add(ttForPrev);

            ttForCurrent.ApplyAnimationClock(TranslateTransform.XProperty, clockForCurrent);
            // The dictionary is keyed by the animation, so it holds the controllers of animations
            // still running; each Completed handler removes its own entry.
            animControllers.Add(animForCurrent, clockForCurrent.Controller);

            ttForPrev.ApplyAnimationClock(TranslateTransform.XProperty, clockForPrev);
            animControllers.Add(animForPrev, clockForPrev.Controller);
        }

        private static void BeginFADEIN(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {
            // Only the previous image is animated, fading its opacity from 1 to 0 over duration
            // seconds before it is removed from the grid.
            DoubleAnimation animForPrev = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(duration), FillBehavior.Stop);
            animForPrev.Completed += (sender, e) =>
            {
                grid.Children.Remove(prevImage);
                animControllers.Remove(animForPrev);

                ProcessFIN(Callbacktrans);
            };
            AnimationClock clockForPrev = animForPrev.CreateClock();
            // FillBehavior.Stop would restore the opacity on completion, but the image is removed
            // from the grid in the same handler.
            prevImage.ApplyAnimationClock(Image.OpacityProperty, clockForPrev);
            animControllers.Add(animForPrev, clockForPrev.Controller);
        }
    }
}
