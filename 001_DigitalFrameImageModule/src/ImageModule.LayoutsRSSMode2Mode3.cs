/*
 * Builds the WPF Grid layouts that show one photo with its text: a vertical RSS browser, a
 * horizontal and a vertical form of mode 2, and a horizontal mode 3. Each builder fills a grid
 * field of the partial class with row and column definitions. It places the shared image container
 * and text elements into per-mode holder grids, adds white divider lines with drop shadows, lays
 * _fog over the result and returns the grid. The image container, text elements and _fog are
 * reused by every mode, and a WPF element can have only one parent, so a builder can run only
 * while those elements are not held by another layout. Definitions and children are appended
 * without clearing, so each builder expects its grids to start empty.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : System.Windows.Controls.Control
    {

        #region 四种图片模式

        /// <summary>
        /// 显示垂直的照片浏览器  rss
        /// </summary>
        #region  垂直RSS
        /// <summary>
        /// 设置垂直的RSSLayout
        /// </summary>
        /// <returns></returns>
        private Grid _SetVerticalRSSSingleBrowserLayout(){
            // Splits the layout into columns at 5:2:1 and rows at 3:1; at 800 by 480 pixels that
            // gives columns of 500, 200 and 100 and rows of 360 and 120. Column 1 holds a blue
            // background over both rows, the image in its lower row and the title across the whole
            // column. Column 0 holds the description and column 2 stays empty. Grid lines are
            // drawn.
            RSSSingleBrowserLayout.ShowGridLines = true;
            GridLength oneStar = new GridLength(1, GridUnitType.Star);
            GridLength twoStars = new GridLength(2, GridUnitType.Star);
            GridLength fiveStars = new GridLength(5, GridUnitType.Star);
            GridLength threeStars = new GridLength(3, GridUnitType.Star);
            // At 5 pixels on every side, the image is inset inside the blue background of its
            // cell.
            Thickness magData = new Thickness();//img显示的margin属性
            magData.Top = 5;
            magData.Right = 5;
            magData.Left = 5;
            magData.Bottom = 5;
            Thickness magData2 = new Thickness();//描述折行margin属性
            magData2.Top = magData2.Bottom = 0;

            ColumnDefinition leftColumn = new ColumnDefinition();
            ColumnDefinition middleColumn = new ColumnDefinition();
            ColumnDefinition rightColumn = new ColumnDefinition();
            leftColumn.Width = fiveStars;
            middleColumn.Width = twoStars;
            rightColumn.Width = oneStar;
            RSSSingleBrowserLayout.ColumnDefinitions.Add(leftColumn);
            RSSSingleBrowserLayout.ColumnDefinitions.Add(middleColumn);
            RSSSingleBrowserLayout.ColumnDefinitions.Add(rightColumn);


            RowDefinition upperRow = new RowDefinition();
            RowDefinition lowerRow = new RowDefinition();

            upperRow.Height = threeStars;
            lowerRow.Height = oneStar;
            RSSSingleBrowserLayout.RowDefinitions.Add(upperRow);
            RSSSingleBrowserLayout.RowDefinitions.Add(lowerRow);

            //背景
            Grid BackgroundGrid = new Grid();

            // ZIndex 0 puts the background under the image (1) and the title (2), which share
            // column 1 with it.
            Grid.SetColumn(BackgroundGrid, 1);
            Grid.SetRow(BackgroundGrid, 0);
            Grid.SetRowSpan(BackgroundGrid, 2);
            Panel.SetZIndex(BackgroundGrid, 0);

            BackgroundGrid.Background = Brushes.RoyalBlue;

            RSSSingleBrowserLayout.Children.Add(BackgroundGrid);

            Grid.SetColumn(RSSSingleBrowserImageGrid, 1);
            Grid.SetRow(RSSSingleBrowserImageGrid, 1);
            Panel.SetZIndex(RSSSingleBrowserImageGrid, 1);
            RSSSingleBrowserImageGrid.Margin = magData;

            // _ImageContainer is also placed by the mode 2 and mode 3 builders, so it must not be
            // a child of their image grids when it is added here.
            RSSSingleBrowserImageGrid.Children.Add(_ImageContainer);
            RSSSingleBrowserLayout.Children.Add(RSSSingleBrowserImageGrid);

            // Title
            Grid.SetColumn(RSSSingleBrowserTitleGrid, 1);
            Grid.SetRow(RSSSingleBrowserTitleGrid, 0);
            Grid.SetRowSpan(RSSSingleBrowserTitleGrid, 2);
            // ZIndex 2 keeps the title above the image, which shares its column and lower row.
            Panel.SetZIndex(RSSSingleBrowserTitleGrid, 2);

            _TDContainer.Children.Clear();
            // With left alignment the title grid is sized to its content instead of stretching
            // across the 2-star column.
            RSSSingleBrowserTitleGrid.HorizontalAlignment = HorizontalAlignment.Left;


            RSSSingleBrowserTitleGrid.Children.Add(_title);

            RSSSingleBrowserLayout.Children.Add(RSSSingleBrowserTitleGrid);

            // The description spans both rows of the 5-star column, the widest one, so it gets
            // most of the width.
            Grid.SetColumn(RSSSingleBrowserDescGrid, 0);
            Grid.SetRow(RSSSingleBrowserDescGrid, 0);
            Grid.SetRowSpan(RSSSingleBrowserDescGrid, 2);
            _TDContainer.Children.Clear();
            RSSSingleBrowserDescGrid.HorizontalAlignment = HorizontalAlignment.Left;

            RSSSingleBrowserDescGrid.Children.Add(_description);
            RSSSingleBrowserLayout.Children.Add(RSSSingleBrowserDescGrid);

            RSSSingleBrowserLayout.Background = Brushes.White;

            return RSSSingleBrowserLayout;
        }
        #endregion

        /// <summary>
        /// 显示横向图片浏览器,返回此Grid
        /// </summary>
        #region RSS水平

         private Grid _SetMode2Layout()
        {
            // Mode 2, horizontal: fixed rows of 403, 36 and 41 pixels add up to 480 under two
            // equal star columns. The image fills the grid. The channel name and divider lines
            // share the 36-pixel row and the album name takes the 41-pixel row. The photo
            // indicator and EXIF time sit in the right half of those rows, and _fog covers
            // everything.
            Mode2Layout.ShowGridLines = false;

            RowDefinition row0 = new RowDefinition();

            row0.Height =new GridLength(403, GridUnitType.Pixel);
            Mode2Layout.RowDefinitions.Add(row0);

            //------------------------------
            RowDefinition row1 = new RowDefinition();

            row1.Height = new GridLength(36, GridUnitType.Pixel);
            Mode2Layout.RowDefinitions.Add(row1);
            //------------------------------
            RowDefinition row2 = new RowDefinition();

            row2.Height = new GridLength(41, GridUnitType.Pixel);
            Mode2Layout.RowDefinitions.Add(row2);

            ColumnDefinition col0 = new ColumnDefinition();
            Mode2Layout.ColumnDefinitions.Add(col0);
            ColumnDefinition col1 = new ColumnDefinition();
            Mode2Layout.ColumnDefinitions.Add(col1);

            //image
            Grid.SetColumn(Mode2ImageGrid, 0);
            Grid.SetRow(Mode2ImageGrid, 0);
            Grid.SetRowSpan(Mode2ImageGrid, 4);
            Grid.SetColumnSpan(Mode2ImageGrid, 3);

            // Added first with the default ZIndex, so every later child of Mode2Layout draws over
            // the image.
            Mode2ImageGrid.Children.Add(_ImageContainer);
            Mode2Layout.Children.Add(Mode2ImageGrid);

            //ChannelName
            _chName.HorizontalAlignment = HorizontalAlignment.Left;
            _chName.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2ChannelNameGrid, 1);
            Grid.SetColumn(Mode2ChannelNameGrid, 0);
            Grid.SetColumnSpan(Mode2ChannelNameGrid, 2);

            // Thickness is a value type, so each assignment to Margin takes a copy. Later edits to
            // marg do not move grids that already have it, but any side left unset carries over
            // into the next use.
            Thickness marg = new Thickness();
            marg.Left = 28;
            marg.Right = 138;
            // On an 800-pixel-wide layout, left 28 and right 138 leave the channel name 634 pixels
            // across the two columns.
            marg.Top = 5;
           
            Mode2ChannelNameGrid.Margin = marg;

            Mode2ChannelNameGrid.Children.Add(_chName);
            Mode2Layout.Children.Add(Mode2ChannelNameGrid);

            // Both divider lines use an 800-unit LineGeometry that Stretch.Fill scales to the
            // holder's width. At 2 pixels high and bottom-aligned, the two coincide at the bottom
            // of the 36-pixel row.
            Path UpperLine = new Path();
            UpperLine.Stroke = Brushes.White;
            UpperLine.Fill = Brushes.White;
            UpperLine.VerticalAlignment = VerticalAlignment.Bottom;
            UpperLine.Height =2;//线条高度
            UpperLine.Stretch = Stretch.Fill;
            UpperLine.StrokeThickness = 2;//线条粗度
            LineGeometry geoLine1 = new LineGeometry();
            geoLine1.StartPoint = new Point(0, 0);
            geoLine1.EndPoint = new Point(800, 0);//线条长度
            UpperLine.Data = geoLine1;

            // A hard-edged (Softness 0) black shadow 1 pixel deep, cast at 315 degrees (down and
            // right), outlines the white line against the photo.
            DropShadowBitmapEffect dropShadow = new DropShadowBitmapEffect();
            dropShadow.Color = Colors.Black;
            dropShadow.Direction = 315;//阴影方向
            dropShadow.ShadowDepth = 1;//阴影深度
            dropShadow.Softness = 0;
            UpperLine.BitmapEffect = dropShadow;

            Path DownLine = new Path();
            DownLine.Stroke = Brushes.White;
            DownLine.Fill = Brushes.White;
            DownLine.VerticalAlignment = VerticalAlignment.Bottom;
            DownLine.Height = 2;
            DownLine.Stretch = Stretch.Fill;
            DownLine.StrokeThickness = 2;
            LineGeometry geoLine2 = new LineGeometry();
            geoLine2.StartPoint = new Point(0, 0);
            geoLine2.EndPoint = new Point(800, 0);
            DownLine.Data = geoLine2;

            // This line casts its shadow at 90 degrees, upward, so the overlapping pair is
            // shadowed above as well as below-right.
            DropShadowBitmapEffect dropShadow0 = new DropShadowBitmapEffect();
            dropShadow0.Color = Colors.Black;
            dropShadow0.ShadowDepth = 1;
            dropShadow0.Softness = 0;
            dropShadow0.Direction = 90;
            DownLine.BitmapEffect = dropShadow0;

            Mode2LineGrid.Children.Add(DownLine);

            // Top is still 5 from the channel name margin, so the lines keep that inset; only the
            // sides change, to 28 each.
            marg.Left = 28;
            marg.Right = 28;
            Mode2LineGrid.Margin = marg;

            Grid.SetRow(Mode2LineGrid, 1);
            Grid.SetColumn(Mode2LineGrid, 0);
            Grid.SetColumnSpan(Mode2LineGrid, 2);
            Mode2LineGrid.Children.Add(UpperLine);
            Mode2Layout.Children.Add(Mode2LineGrid);

      
            //Album name
            _albumName.HorizontalAlignment = HorizontalAlignment.Left;
            _albumName.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2AlbumNameGrid, 2);
            Grid.SetColumn(Mode2AlbumNameGrid, 0);
            Grid.SetColumnSpan(Mode2AlbumNameGrid, 2);

            // Bottom 3 set here stays in marg for the indicator margin below.
            marg.Left = 28;
            marg.Right = 138;
            marg.Top = 0;
            marg.Bottom = 3;

            Mode2AlbumNameGrid.Margin = marg;

            Mode2AlbumNameGrid.Children.Add(_albumName);
            Mode2Layout.Children.Add(Mode2AlbumNameGrid);

            //photo indicator
            _photoIndicator.HorizontalAlignment = HorizontalAlignment.Left;
            _photoIndicator.VerticalAlignment = VerticalAlignment.Top;
            _photoIndicator.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2IndicatorGrid, 1);
            Grid.SetColumn(Mode2IndicatorGrid, 1);

            // Bottom remains 3. The right column starts at 400 on an 800-pixel layout, so left 256
            // and right 25 leave the indicator 119 pixels.
            marg.Left = 256;
            marg.Right = 25;
            marg.Top = 10;

            Mode2IndicatorGrid.Margin = marg;

            Mode2IndicatorGrid.Children.Add(_photoIndicator);
            Mode2Layout.Children.Add(Mode2IndicatorGrid);

            //EXIF time
            _eXIFTime.HorizontalAlignment = HorizontalAlignment.Left;
            _eXIFTime.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2EXIFTimeGrid, 2);
            Grid.SetColumn(Mode2EXIFTimeGrid, 1);

            // All four sides are set, so nothing carries over; 400 - 167 - 26 leaves the EXIF time
            // 207 pixels at 800 width.
            marg.Left = 167;
            marg.Right = 26;
            marg.Bottom = 0;
            marg.Top = 0;
            Mode2EXIFTimeGrid.Margin = marg;

            Mode2EXIFTimeGrid.Children.Add(_eXIFTime);
            Mode2Layout.Children.Add(Mode2EXIFTimeGrid);

            // _fog is added last and spans all three rows and both columns. Among children with
            // equal ZIndex, the last one added draws on top, so _fog covers the whole layout.
            Grid.SetRowSpan(_fog, 3);
            Grid.SetColumnSpan(_fog, 2);
            Mode2Layout.Children.Add(_fog);
            return Mode2Layout;
        
        }

        /// <summary>
        /// Vertical form of mode 2, built on the same Mode2Layout and holder grids as
        /// _SetMode2Layout, so the two cannot both be built on them. It uses two star rows of equal
        /// height and fixed columns of 55, 58 and 687 pixels, which add up to 800. The text sits in
        /// the two narrow left columns with a vertical divider between them, and the image covers
        /// the whole grid.
        /// </summary>
        private Grid _SetVerticalMode2Layout()
        {
            Mode2Layout.ShowGridLines = false;


            RowDefinition row0 = new RowDefinition();


            Mode2Layout.RowDefinitions.Add(row0);

         

            RowDefinition row1 = new RowDefinition();


            Mode2Layout.RowDefinitions.Add(row1);
          


            ColumnDefinition col0 = new ColumnDefinition();
            col0.Width = new GridLength(55, GridUnitType.Pixel);
            Mode2Layout.ColumnDefinitions.Add(col0);

            ColumnDefinition col1 = new ColumnDefinition();
            col1.Width = new GridLength(58, GridUnitType.Pixel);
            Mode2Layout.ColumnDefinitions.Add(col1);

            ColumnDefinition col2 = new ColumnDefinition();
            col2.Width = new GridLength(687, GridUnitType.Pixel);
            Mode2Layout.ColumnDefinitions.Add(col2);

            //image
            Grid.SetColumn(Mode2ImageGrid, 0);
            Grid.SetRow(Mode2ImageGrid, 0);
            // The image spans both rows and all three columns, under the text that is added after
            // it.
            Grid.SetRowSpan(Mode2ImageGrid, 2);
            Grid.SetColumnSpan(Mode2ImageGrid, 3);
            Mode2ImageGrid.Children.Add(_ImageContainer);
            Mode2Layout.Children.Add(Mode2ImageGrid);

            //ChannelName
            _chName.HorizontalAlignment = HorizontalAlignment.Left;
            _chName.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2ChannelNameGrid, 0);
            Grid.SetColumn(Mode2ChannelNameGrid, 1);
            // The channel name runs down column 1 across both rows. With top alignment and a top
            // margin of 28 it starts near the top edge.
            Grid.SetRowSpan(Mode2ChannelNameGrid, 2);


            Thickness marg = new Thickness();
            marg.Left = 5;
            marg.Right = 0;
            marg.Top = 28;
            marg.Bottom = 28;
            Mode2ChannelNameGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            Mode2ChannelNameGrid.Margin = marg;

            Mode2ChannelNameGrid.Children.Add(_chName);
            Mode2Layout.Children.Add(Mode2ChannelNameGrid);

            // Here the divider lines are vertical: 2 pixels wide and left-aligned in the 58-pixel
            // column 1. Their 480-unit geometry is stretched to the holder's height.
            Path UpperLine = new Path();
            UpperLine.Stroke = Brushes.White;
            UpperLine.Fill = Brushes.White;
            UpperLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            UpperLine.Width =2;//线条宽度
            UpperLine.Stretch = Stretch.Fill;
            UpperLine.StrokeThickness = 2;//线条粗度
            LineGeometry geoLine1 = new LineGeometry();
            geoLine1.StartPoint = new Point(0, 0);
            geoLine1.EndPoint = new Point(0,480);//线条长度
            UpperLine.Data = geoLine1;

            DropShadowBitmapEffect dropShadow = new DropShadowBitmapEffect();
            dropShadow.Color = Colors.Black;
            // Directions of 225 and 45 degrees cast the two shadows down-left and up-right, on
            // opposite sides of the vertical line.
            dropShadow.Direction = 225;//阴影方向
            dropShadow.ShadowDepth = 2;//阴影深度
            dropShadow.Softness = 0;
            UpperLine.BitmapEffect = dropShadow;

            Path DownLine = new Path();
            DownLine.Stroke = Brushes.White;
            DownLine.Fill = Brushes.White;
            DownLine.HorizontalAlignment = HorizontalAlignment.Left;
            DownLine.Width = 2;
            DownLine.Stretch = Stretch.Fill;
            DownLine.StrokeThickness = 2;
            LineGeometry geoLine2 = new LineGeometry();
            geoLine2.StartPoint = new Point(0, 0);
            geoLine2.EndPoint = new Point(0, 480);
            DownLine.Data = geoLine1;

            DropShadowBitmapEffect dropShadow0 = new DropShadowBitmapEffect();
            dropShadow0.Color = Colors.Black;
            dropShadow0.Direction = 45;
            dropShadow0.ShadowDepth = 2;
            dropShadow0.Softness = 0;
            DownLine.BitmapEffect = dropShadow0;

            Mode2LineGrid.Children.Add(DownLine);

           // Right stays 0 from the channel name margin. Top and bottom of 28 match the channel
           // name, so line and text start at the same height.
           marg.Top =28;
            marg.Bottom = 28;
            marg.Left = 0;
            Mode2LineGrid.Margin = marg;

            Grid.SetRow(Mode2LineGrid, 0);
            Grid.SetColumn(Mode2LineGrid, 1);

            Grid.SetRowSpan(Mode2LineGrid, 2);
            Mode2LineGrid.Children.Add(UpperLine);
            Mode2Layout.Children.Add(Mode2LineGrid);


            //Album name
            _albumName.HorizontalAlignment = HorizontalAlignment.Left;
            _albumName.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2AlbumNameGrid, 0);
            Grid.SetColumn(Mode2AlbumNameGrid, 0);
            Grid.SetRowSpan(Mode2AlbumNameGrid, 2);

            // In the 55-pixel column 0, left 21 and right 13 leave the album name 21 pixels. A
            // bottom of 96, measured over both rows, keeps it above the lower area.
            marg.Left = 21;
            marg.Right = 13;
            marg.Top = 28;
            marg.Bottom = 96;

            Mode2AlbumNameGrid.Margin = marg;

            Mode2AlbumNameGrid.Children.Add(_albumName);
            Mode2Layout.Children.Add(Mode2AlbumNameGrid);

            //photo indicator
            _photoIndicator.HorizontalAlignment = HorizontalAlignment.Left;
            _photoIndicator.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2IndicatorGrid, 1);
            Grid.SetColumn(Mode2IndicatorGrid, 1);

            // The indicator shares the lower row with the EXIF time, which sits in column 0. In
            // the 58-pixel column, left 10 and right 13 leave it 35 pixels.
            marg.Left = 10;
            marg.Right = 13;
            marg.Top = 96;
            marg.Bottom = 25;

            Mode2IndicatorGrid.Margin = marg;

            Mode2IndicatorGrid.Children.Add(_photoIndicator);
            Mode2Layout.Children.Add(Mode2IndicatorGrid);

            //EXIF time
            _eXIFTime.HorizontalAlignment = HorizontalAlignment.Left;
            _eXIFTime.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode2EXIFTimeGrid, 1);
            Grid.SetColumn(Mode2EXIFTimeGrid, 0);

            // In the 55-pixel column 0, left 22 and right 13 leave the EXIF time 20 pixels.
            marg.Left = 22;
            marg.Right = 13;
            marg.Top = 7;
            marg.Bottom = 26;
            Mode2EXIFTimeGrid.Margin = marg;

            Mode2EXIFTimeGrid.Children.Add(_eXIFTime);
            Mode2Layout.Children.Add(Mode2EXIFTimeGrid);

            // The span matches this grid's two rows and three columns, so _fog again covers
            // everything, being added last.
            Grid.SetRowSpan(_fog, 2);
            Grid.SetColumnSpan(_fog, 3);
            Mode2Layout.Children.Add(_fog);
            return Mode2Layout;

        }
        #endregion

        #region 横向图片浏览3

        /// <summary>
        /// Mode 3, horizontal: fixed rows of 377, 62 and 41 pixels add up to 480 under two equal
        /// star columns. The image fills the grid. The photo description and divider lines share
        /// the 62-pixel row, and the indicator and EXIF time split the bottom row. _fog covers all
        /// of it, and there is no channel or album name.
        /// </summary>
        private Grid _SetMode3Layout()
        {
           
            Mode3Layout.ShowGridLines = false;

            RowDefinition row0 = new RowDefinition();
            row0.Height=new GridLength(377,GridUnitType.Pixel);  
            Mode3Layout.RowDefinitions.Add(row0);

            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(62, GridUnitType.Pixel);
            Mode3Layout.RowDefinitions.Add(row1);

            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(41, GridUnitType.Pixel);
            Mode3Layout.RowDefinitions.Add(row2);

            ColumnDefinition col0 = new ColumnDefinition();
            Mode3Layout.ColumnDefinitions.Add(col0);
            ColumnDefinition col1 = new ColumnDefinition();
            Mode3Layout.ColumnDefinitions.Add(col1);
            
            //放置图像
            Grid.SetColumn(Mode3ImageGrid, 0);
            Grid.SetRow(Mode3ImageGrid, 0);
            Grid.SetRowSpan(Mode3ImageGrid, 3);
            Grid.SetColumnSpan(Mode3ImageGrid, 2);
            Mode3ImageGrid.Children.Add(_ImageContainer);
            Mode3Layout.Children.Add(Mode3ImageGrid);

            //放置描述内容
            //Photo description
            _description.HorizontalAlignment = HorizontalAlignment.Left;
            _description.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode3PhotoDescGrid, 1);
            Grid.SetColumn(Mode3PhotoDescGrid, 0);
            Grid.SetColumnSpan(Mode3PhotoDescGrid, 2);

            // A freshly created Thickness, so top and bottom stay 0 while left 25 and right 28
            // inset the description.
            Thickness marg = new Thickness();
            marg.Left = 25;
            marg.Right = 28;
            Mode3PhotoDescGrid.Margin = marg;

            Mode3PhotoDescGrid.Children.Add(_description);
            Mode3Layout.Children.Add(Mode3PhotoDescGrid);



            //创造上下flash线条
            Path UpperLine = new Path();
            UpperLine.Stroke = Brushes.White;
            UpperLine.Fill = Brushes.White;
            UpperLine.VerticalAlignment = VerticalAlignment.Bottom;
            UpperLine.Height = 2;//线条高度
            UpperLine.Stretch = Stretch.Fill;
            UpperLine.StrokeThickness = 2;//线条粗度

            // Depth 2 here against 1 for the lower line, so the shadow below-right is heavier than
            // the upward one.
            DropShadowBitmapEffect dropShadow = new DropShadowBitmapEffect();
            dropShadow.Color = Colors.Black;
            dropShadow.Direction = 315;
            dropShadow.ShadowDepth = 2;
            dropShadow.Softness = 0;
            UpperLine.BitmapEffect = dropShadow;

            LineGeometry geoLine1 = new LineGeometry();
            geoLine1.StartPoint = new Point(0, 0);
            geoLine1.EndPoint = new Point(800, 0);//线条长度
            UpperLine.Data = geoLine1;

            Path DownLine = new Path();
            DownLine.Stroke = Brushes.White;
            DownLine.Fill = Brushes.White;
            DownLine.VerticalAlignment = VerticalAlignment.Bottom;
            DownLine.Height = 2;
            DownLine.Stretch = Stretch.Fill;
            DownLine.StrokeThickness = 2;
            LineGeometry geoLine2 = new LineGeometry();
            geoLine2.StartPoint = new Point(0, 0);
            geoLine2.EndPoint = new Point(800, 0);
            DownLine.Data = geoLine2;

            DropShadowBitmapEffect dropShadow0 = new DropShadowBitmapEffect();
            dropShadow0.Color = Colors.Black;
            dropShadow0.ShadowDepth = 1;
            dropShadow0.Softness = 0;
            dropShadow0.Direction = 90;
            DownLine.BitmapEffect = dropShadow0;

            Mode3LineGrid.Children.Add(DownLine);

            // Top and bottom are still 0, so the bottom-aligned lines run along the bottom edge of
            // the 62-pixel row, under the description.
            marg.Left = 28;
            marg.Right = 28;
            Mode3LineGrid.Margin = marg;

            Grid.SetRow(Mode3LineGrid, 1);
            Grid.SetColumn(Mode3LineGrid, 0);
            Grid.SetColumnSpan(Mode3LineGrid,2);
            Mode3LineGrid.Children.Add(UpperLine);
            Mode3Layout.Children.Add(Mode3LineGrid);
           

            //photo indicator
            _photoIndicator.HorizontalAlignment = HorizontalAlignment.Left;
            _photoIndicator.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode3IndicatorGrid, 2);
            Grid.SetColumn(Mode3IndicatorGrid, 0);

            // Column 0 is 400 wide on an 800-pixel layout, so left 25 and right 256 leave the
            // indicator 119 pixels at the left edge.
            marg.Left = 25;
            marg.Right = 256;
            marg.Bottom = 1;
            marg.Top = 0;

            Mode3IndicatorGrid.Margin = marg;

            Mode3IndicatorGrid.Children.Add(_photoIndicator);
            Mode3Layout.Children.Add(Mode3IndicatorGrid);

            //EXIF time
            _eXIFTime.HorizontalAlignment = HorizontalAlignment.Left;
            _eXIFTime.Padding = new Thickness(0, 0, 0, 0);

            Grid.SetRow(Mode3EXIFTimeGrid, 2);
            Grid.SetColumn(Mode3EXIFTimeGrid, 1);

            // Same placement as the mode 2 EXIF time: 400 - 167 - 26 leaves 207 pixels at 800
            // width.
            marg.Left = 167;
            marg.Right = 26;
            marg.Bottom = 0;
            marg.Top = 0;
            Mode3EXIFTimeGrid.Margin = marg;

            Mode3EXIFTimeGrid.Children.Add(_eXIFTime);
            Mode3Layout.Children.Add(Mode3EXIFTimeGrid);

            // Added last over all three rows and both columns, so _fog is drawn above the image
            // and text.
            Grid.SetRowSpan(_fog, 3);
            Grid.SetColumnSpan(_fog, 2);
            Mode3Layout.Children.Add(_fog);
            return Mode3Layout;
        }
         #endregion

        #endregion
    }
}
