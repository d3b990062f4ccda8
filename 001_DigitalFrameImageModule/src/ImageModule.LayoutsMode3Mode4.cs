/*
 * Builds two fixed-pixel WPF Grid layouts for the ImageModule control, each placing the same
 * shared pieces (image, description, photo indicator, EXIF time label, fog overlay) into
 * mode-specific cells. Mode 3 lays a full-size image under a narrow left strip made of three fixed
 * columns totalling 800 pixels: indicator and time sit in the 53-pixel column, and the description
 * and a pair of white shadowed divider lines sit in the 70-pixel column. Mode 4 uses five fixed
 * rows totalling 480 pixels and three equal star columns. The image covers the first two columns,
 * and album text, gray divider lines and the description fill the third. Both methods fill grid
 * members of the class and return them, and a WPF element can have only one parent at a time, so
 * the shared labels must be detached from one layout before the other method adds them.
 */
#define PROFILE
#define LONG_RUNNING
#define PROFILE_LIGHT
#define STATISTIC

using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Resources;

using System.Windows.Threading;


namespace DigitalFrame.ImageModule
{
    #region ImageModule

    public partial class ImageModule : Control
    {
          #region Mode3

          /// <summary>
          /// Fills Mode3Layout and returns it. Rows, columns and children are appended, not
          /// replaced, so this expects a grid that has no definitions or children yet.
          /// </summary>
          private Grid _SetVerticalMode3Layout()
          {
               Mode3Layout.ShowGridLines = false;

               // Both rows keep the default star height and split the grid's height equally. That
               // split only decides where the indicator (row 0) ends and the EXIF time (row 1)
               // begins.
               RowDefinition rowHeader = new RowDefinition();
               Mode3Layout.RowDefinitions.Add(rowHeader);
               RowDefinition rowMain = new RowDefinition();
               Mode3Layout.RowDefinitions.Add(rowMain);

               // Column order matters: index 0 is 53 px, index 1 is 70 px and index 2 is 677 px,
               // for a total of 53 + 70 + 677 = 800 px.
               ColumnDefinition columnLeftBar = new ColumnDefinition();
               GridLength gridLeftBarColumn = new GridLength(53, GridUnitType.Pixel);
               columnLeftBar.Width = gridLeftBarColumn;
               Mode3Layout.ColumnDefinitions.Add(columnLeftBar);
               ColumnDefinition columnRightBar = new ColumnDefinition();
               GridLength gridRightBarColumn = new GridLength(70, GridUnitType.Pixel);
               columnRightBar.Width = gridRightBarColumn;
               Mode3Layout.ColumnDefinitions.Add(columnRightBar);

               ColumnDefinition columnContainer = new ColumnDefinition();
               GridLength gridContainerColumn = new GridLength(677, GridUnitType.Pixel);
               columnContainer.Width = gridContainerColumn;
               Mode3Layout.ColumnDefinitions.Add(columnContainer);

               // The image grid spans both rows and all three columns, so the picture fills the
               // whole width. The text strips added later are drawn over its left 123 pixels.
               Grid.SetColumn(Mode3ImageGrid, 0);
               Grid.SetRow(Mode3ImageGrid, 0);
               Grid.SetRowSpan(Mode3ImageGrid, 2);
               Grid.SetColumnSpan(Mode3ImageGrid, 3);
               Mode3ImageGrid.Children.Add(this._ImageContainer);
               Mode3Layout.Children.Add(Mode3ImageGrid);

               //描述

               this._description.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._description.Padding = new Thickness(0, 0, 0, 0);

               // The description sits in the 70-pixel column 1 across both rows. Its 10-pixel left
               // margin leaves at most 60 pixels of width, and its 28-pixel top and bottom margins
               // match the divider grid.
               Grid.SetRow(Mode3PhotoDescGrid, 0);
               Grid.SetColumn(Mode3PhotoDescGrid, 1);
               Grid.SetRowSpan(Mode3PhotoDescGrid, 2);
               // Thickness is a struct, so assigning it to Margin stores a copy. The same local is
               // then edited and reused for later margins without changing grids already set, and
               // any side not reassigned carries over to the next use.
               Thickness thickness;
               thickness = new Thickness();
               thickness.Left = 10;
               thickness.Right = 0;
               thickness.Top = 28;
               thickness.Bottom = 28;
               Mode3PhotoDescGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
               Mode3PhotoDescGrid.Margin = thickness;
               Mode3PhotoDescGrid.Children.Add(this._description);
               Mode3Layout.Children.Add(Mode3PhotoDescGrid);

               //分割线
               Path path = new Path();
               // The line geometry has no width, and Stretch.Fill stretches it over the height the
               // cell leaves inside its margins. The 480 end point therefore sets the direction,
               // not the drawn length.
               path.Stroke = Brushes.White;
               path.Fill = Brushes.White;
               path.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               path.Width = 2;
               path.Stretch = Stretch.Fill;
               path.StrokeThickness = 2;
               // WPF measures shadow direction counterclockwise from the right, so 225 throws the
               // black shadow down and to the left.
               DropShadowBitmapEffect dropShadow1 = new DropShadowBitmapEffect();
               dropShadow1.Color = Colors.Black;
               dropShadow1.Direction = 225;
               dropShadow1.ShadowDepth = 2;
               dropShadow1.Softness = 0;
               path.BitmapEffect = dropShadow1;
               LineGeometry myLineGeometry = new LineGeometry();
               myLineGeometry.StartPoint = new Point(0, 0);
               myLineGeometry.EndPoint = new Point(0, 480);
               path.Data = myLineGeometry;

               // This second line has the same stroke and size but a 45-degree shadow, up and to
               // the right. Both lines are left-aligned in the same cell, so they overlap and give
               // the white line a dark edge on both sides.
               Path path2 = new Path();
               path2.Stroke = Brushes.White;
               path2.Fill = Brushes.White;
               path2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               path2.Width = 2;
               path2.Stretch = Stretch.Fill;
               path2.StrokeThickness = 2;
               LineGeometry myLineGeometry2 = new LineGeometry();
               myLineGeometry2.StartPoint = new Point(0, 0);
               myLineGeometry2.EndPoint = new Point(0, 480);
               path2.Data = myLineGeometry;
               DropShadowBitmapEffect dropShadow2 = new DropShadowBitmapEffect();
               dropShadow2.Color = Colors.Black;
               dropShadow2.Direction = 45;
               dropShadow2.ShadowDepth = 2;
               dropShadow2.Softness = 0;
               path2.BitmapEffect = dropShadow2;
               // path2 is added before path, so path is drawn on top of it.
               Mode3LineGrid.Children.Add(path2);

               // Only Top, Bottom and Left are reassigned; Right is still 0 from the description
               // margin, so this grid gets margins 0, 28, 0, 28.
               thickness.Top = 28;
               thickness.Bottom = 28;
               thickness.Left = 0;
               Mode3LineGrid.Margin = thickness;

               Grid.SetRow(Mode3LineGrid, 0);
               Grid.SetColumn(Mode3LineGrid, 1);
               Grid.SetRowSpan(Mode3LineGrid, 2);
               Mode3LineGrid.Children.Add(path);
               Mode3Layout.Children.Add(Mode3LineGrid);

               //标识
               this._photoIndicator.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               // The indicator cell is row 0 of the 53-pixel column 0. Margins of 22 and 13 leave
               // 53 - 22 - 13 = 18 pixels of width, and the 96-pixel bottom margin keeps it off
               // the lower part of the row.
               this._photoIndicator.Padding = new Thickness(0, 0, 0, 0);
               Grid.SetRow(Mode3IndicatorGrid, 0);
               Grid.SetColumn(Mode3IndicatorGrid, 0);
               thickness.Left = 22;
               thickness.Right = 13;
               thickness.Top = 28;
               thickness.Bottom = 96; ;
               Mode3IndicatorGrid.Margin = thickness;
               Mode3IndicatorGrid.Children.Add(this._photoIndicator);
               Mode3Layout.Children.Add(Mode3IndicatorGrid);

               //Exif拍摄时间
               this._eXIFTime.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._eXIFTime.Padding = new Thickness(0, 0, 0, 0);
               // The EXIF time goes in row 1 of the same column with the same 18-pixel width. It
               // starts 7 pixels below the row top and ends 26 pixels above the grid bottom.
               Grid.SetRow(Mode3EXIFTimeGrid, 1);
               Grid.SetColumn(Mode3EXIFTimeGrid, 0);
               thickness.Left = 22;
               thickness.Right = 13;
               thickness.Top = 7;
               thickness.Bottom = 26;
               Mode3EXIFTimeGrid.Margin = thickness;
               Mode3EXIFTimeGrid.Children.Add(this._eXIFTime);
               Mode3Layout.Children.Add(Mode3EXIFTimeGrid);

               // The fog spans every row and column and is added last. With equal Z-index, WPF
               // draws later children above earlier ones, so the fog covers the image, the text
               // and the lines.
               Grid.SetRowSpan(this._fog, 2);
               Grid.SetColumnSpan(this._fog, 3);
               Mode3Layout.Children.Add(this._fog);
               return Mode3Layout;
          }
          #endregion

          #region Mode4

          /// <summary>
          /// Fills Mode4Layout and returns it, appending definitions and children like the Mode 3
          /// builder. It reuses the same _description, _photoIndicator, _eXIFTime and _fog
          /// elements, which must not still be children of the Mode 3 grids.
          /// </summary>
          private Grid _SetMode4Layout()
          {
               Mode4Layout.ShowGridLines = false;
               // Five fixed rows of 61 + 63 + 58 + 253 + 45 = 480 pixels. The variable names skip
               // 4, but the grid indices run 0 to 4, so row5 is index 3 and row6 is index 4.
               GridLength gridRow1Height = new GridLength(61, GridUnitType.Pixel);
               RowDefinition row1 = new RowDefinition();
               row1.Height = gridRow1Height;
               Mode4Layout.RowDefinitions.Add(row1);

               GridLength gridRow2Height = new GridLength(63, GridUnitType.Pixel);
               RowDefinition row2 = new RowDefinition();
               row2.Height = gridRow2Height;
               Mode4Layout.RowDefinitions.Add(row2);

               GridLength row3Height = new GridLength(58, GridUnitType.Pixel);
               RowDefinition row3 = new RowDefinition();
               row3.Height = row3Height;
               Mode4Layout.RowDefinitions.Add(row3);

               GridLength row5Height = new GridLength(253, GridUnitType.Pixel);
               RowDefinition row5 = new RowDefinition();
               row5.Height = row5Height;
               Mode4Layout.RowDefinitions.Add(row5);

               GridLength gridRow6Height = new GridLength(45, GridUnitType.Pixel);
               RowDefinition row6 = new RowDefinition();
               row6.Height = gridRow6Height;
               Mode4Layout.RowDefinitions.Add(row6);

               // The three star columns split the width equally; the image takes the first two
               // thirds and the text panel the last third.
               ColumnDefinition column1 = new ColumnDefinition();
               Mode4Layout.ColumnDefinitions.Add(column1);

               ColumnDefinition column2 = new ColumnDefinition();
               Mode4Layout.ColumnDefinitions.Add(column2);

               ColumnDefinition column3 = new ColumnDefinition();
               Mode4Layout.ColumnDefinitions.Add(column3);

               // The image grid covers rows 0 to 4 and columns 0 to 1 with zero margin; nothing is
               // added to it in this method.
               Grid.SetColumn(Mode4ImageGrid, 0);
               Grid.SetRow(Mode4ImageGrid, 0);
               Grid.SetRowSpan(Mode4ImageGrid, 5);
               Grid.SetColumnSpan(Mode4ImageGrid, 2);
               Thickness thickness;
               thickness = new Thickness();
               thickness.Left = 0;
               thickness.Right = 0;
               thickness.Top = 0;
               thickness.Bottom = 0;
               Mode4ImageGrid.Margin = thickness;
               Mode4Layout.Children.Add(Mode4ImageGrid);

               //相册名
               this._chName.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._chName.Padding = new Thickness(0);
               this._chName.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
               // _chName is bottom-aligned in the 61-pixel row 0 with a 10-pixel bottom margin.
               // This puts it just above the divider line that shares that cell.
               Grid.SetRow(Mode4ChNameGrid, 0);
               Grid.SetColumn(Mode4ChNameGrid, 2);
               thickness.Left = 25;
               thickness.Right = 25;
               thickness.Top = 0;
               thickness.Bottom = 10;
               Mode4ChNameGrid.Margin = thickness;
               Mode4ChNameGrid.Children.Add(this._chName);
               Mode4Layout.Children.Add(Mode4ChNameGrid);

               //分割线1

               Path SplitLinePath1 = new Path();
               // A gray (82, 82, 82) line, 1 pixel high and bottom-aligned. Stretch.Fill scales
               // its 800-pixel horizontal geometry to whatever width the column leaves after the
               // margins.
               SplitLinePath1.Stroke = new SolidColorBrush(Color.FromRgb(82, 82, 82));
               SplitLinePath1.Fill = new SolidColorBrush(Color.FromRgb(82, 82, 82));
               SplitLinePath1.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
               SplitLinePath1.Height = 1;
               SplitLinePath1.Stretch = Stretch.Fill;
               SplitLinePath1.StrokeThickness = 1;
               LineGeometry myLineGeometry = new LineGeometry();
               myLineGeometry.StartPoint = new Point(0, 0);
               myLineGeometry.EndPoint = new Point(800, 0);
               SplitLinePath1.Data = myLineGeometry;

               // Top is still 0 from the _chName margin, and Bottom 0 puts this line on the bottom
               // edge of row 0, 10 pixels below the label.
               thickness.Left = 24;
               thickness.Right = 25;
               thickness.Bottom = 0;
               Mode4ChNameLineGrid.Margin = thickness;

               Grid.SetRow(Mode4ChNameLineGrid, 0);
               Grid.SetColumn(Mode4ChNameLineGrid, 2);
               Mode4ChNameLineGrid.Children.Add(SplitLinePath1);
               Mode4Layout.Children.Add(Mode4ChNameLineGrid);

               //相册名
               this._albumName.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._albumName.VerticalAlignment = System.Windows.VerticalAlignment.Top;
               this._albumName.Padding = new Thickness(0, 0, 0, 0);
               // The album name is top-aligned in row 1 with a 10-pixel top margin, so it starts
               // 10 pixels under the first divider.
               Grid.SetRow(Mode4AlbumNameGrid, 1);
               Grid.SetColumn(Mode4AlbumNameGrid, 2);
               thickness.Left = 25;
               thickness.Right = 25;
               thickness.Bottom = 0;
               thickness.Top = 10;
               Mode4AlbumNameGrid.Margin = thickness;
               Mode4AlbumNameGrid.Children.Add(this._albumName);
               Mode4Layout.Children.Add(Mode4AlbumNameGrid);
               //资源名
               this._resource.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._resource.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
               this._resource.Padding = new Thickness(0, 0, 0, 0);
               Grid.SetRow(Mode4ResourceGrid, 2);
               Grid.SetColumn(Mode4ResourceGrid, 2);
               thickness.Left = 25;
               thickness.Right = 25;
               thickness.Bottom = 25;
               thickness.Top = 0;
               Mode4ResourceGrid.Margin = thickness;
               Mode4ResourceGrid.Children.Add(this._resource);
               Mode4Layout.Children.Add(Mode4ResourceGrid);
               //分割线2
               SplitLinePath1 = new Path();
               SplitLinePath1.Stroke = new SolidColorBrush(Color.FromRgb(82, 82, 82));
               SplitLinePath1.Fill = new SolidColorBrush(Color.FromRgb(82, 82, 82));
               SplitLinePath1.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
               SplitLinePath1.Height = 1;
               SplitLinePath1.Stretch = Stretch.Fill;
               SplitLinePath1.StrokeThickness = 1;
               myLineGeometry = new LineGeometry();
               myLineGeometry.StartPoint = new Point(0, 0);
               myLineGeometry.EndPoint = new Point(800, 0);
               SplitLinePath1.Data = myLineGeometry;

               thickness.Left = 24;
               thickness.Right = 25;
               thickness.Bottom = 10;
               thickness.Top = 0;
               Mode4ResourceLineGrid.Margin = thickness;

               Grid.SetRow(Mode4ResourceLineGrid, 2);
               Grid.SetColumn(Mode4ResourceLineGrid, 2);
               Mode4ResourceLineGrid.Children.Add(SplitLinePath1);
               Mode4Layout.Children.Add(Mode4ResourceLineGrid);

               //描述
               this._description.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._description.Padding = new Thickness(0, 0, 0, 0);
               // The description spans rows 3 and 4 (253 + 45 = 298 pixels) in column 2 and starts
               // 5 pixels below the top of row 3.
               Grid.SetRow(Mode4DrescriptionGrid, 3);
               Grid.SetColumn(Mode4DrescriptionGrid, 2);
               Grid.SetRowSpan(Mode4DrescriptionGrid, 2);
               thickness.Left = 25;
               thickness.Right = 23;
               thickness.Bottom = 0;
               thickness.Top = 5;
               Mode4DrescriptionGrid.Margin = thickness;
               Mode4DrescriptionGrid.Children.Add(this._description);
               Mode4Layout.Children.Add(Mode4DrescriptionGrid);

               //标识
               this._photoIndicator.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._photoIndicator.Padding = new Thickness(0, 0, 0, 0);
               // The indicator and EXIF time share the 45-pixel bottom row but lie in columns 0
               // and 1, over the lower edge of the image. The 123-pixel right margin narrows the
               // indicator inside its third.
               Grid.SetRow(Mode4IndicatorGrid, 4);
               Grid.SetColumn(Mode4IndicatorGrid, 0);
               thickness.Left = 25;
               thickness.Right = 123;
               thickness.Bottom = 0;
               thickness.Top = 0; ;
               Mode4IndicatorGrid.Margin = thickness;
               Mode4IndicatorGrid.Children.Add(this._photoIndicator);
               Mode4Layout.Children.Add(Mode4IndicatorGrid);

               //Exif拍摄时间
               this._eXIFTime.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
               this._eXIFTime.Padding = new Thickness(0, 0, 0, 0);
               Grid.SetRow(Mode4EXIFTimeGrid, 4);
               Grid.SetColumn(Mode4EXIFTimeGrid, 1);
               thickness.Left = 28;
               thickness.Right = 25;
               thickness.Bottom = 0;
               thickness.Top = 0;
               Mode4EXIFTimeGrid.Margin = thickness;
               Mode4EXIFTimeGrid.Children.Add(this._eXIFTime);
               Mode4Layout.Children.Add(Mode4EXIFTimeGrid);
               // The fog spans all 5 rows and 3 columns and is added last, so it is drawn above
               // every other child of Mode4Layout.
               Grid.SetRowSpan(this._fog, 5);
               Grid.SetColumnSpan(this._fog, 3);
               Mode4Layout.Children.Add(this._fog);
               return Mode4Layout;
          }

          #endregion
    }
    #endregion
}
