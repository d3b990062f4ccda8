/*
 * Builds the WPF visual tree for each display mode of the image control and renders the image
 * title. _LoadTitle draws TitleText into a bitmap and adds an outer glow. It wraps the result in a
 * DrawingVisual and passes that to the effect delegate chosen by TitleEffect. The result goes into
 * a new _title label, which is rotated 90 degrees for the vertical subtitle and RSS modes.
 * _LoadLayout clears the old layout, picks one builder by _displaymode and _layoutangle, and puts
 * its grid into _main under the menu grid. The builders reuse grids and containers held in fields,
 * and each builder adds whatever label _title holds at the moment it runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Bitmap = System.Drawing.Bitmap;
using RectangleF = System.Drawing.RectangleF;

namespace DigitalFrame.ImageModule {
	public partial class ImageModule : Control {
		#region -- Private Methods --
		/// <summary>
		/// Display the title of an image.
		/// </summary>
		private void _LoadTitle() {
			// This runs before anything new is rendered, so the previous title's transition is
			// dealt with before _title is replaced further down.
			this.FinishTitleTransition();
			// The text calls below fill this list through their out parameter. Its Count is used
			// as the number of lines, and its first entry gives the size of one line.
			List<RectangleF> TextLines = null;
			System.Drawing.Bitmap TextBitmap = null;
			// This starts as the full output size. The cast to int truncates fractional pixels.
			System.Drawing.Size SubtitleSize = new System.Drawing.Size((int)this.OutputSize.Width, (int)this.OutputSize.Height);
			// In the 90-degree setup the height is cut to two thirds when _titleSize differs from
			// the full output. For example, a 1080 by 1920 output becomes 1080 by 1280. The width
			// assignment keeps the same value.
			if (_layoutangle == "90" && _titleSize != SubtitleSize) { //NOTE: Only in vertical setup and resolution
				SubtitleSize.Width = (int)this.OutputSize.Width;
				SubtitleSize.Height = (int)this.OutputSize.Height * 2 / 3;
			}
			// Marquee always renders through the cascaded variant with _titleSize, at any angle.
			// Every other effect goes through Text2Bitmap with a size chosen by mode and angle.
			switch (this.TitleEffect) {
				case TextTransitionEffect.MARQUEE:
					TextBitmap = this.Text2CascadedBitmap(this.TitleText, _titleSize, this.TitleFont, this.TitleFgColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Center, out TextLines);
					break;
				default:
					if(_layoutangle == "90" && this.DisplayMode == LayoutStyle.Subtitle) {
						// The text is laid out unrotated, SubtitleSize.Height wide and
						// _titleSize.Width high. The 90-degree transform applied further down then
						// turns these lengths to run along the screen's height and width.
						TextBitmap = this.Text2Bitmap(this.TitleText, new System.Drawing.Size(SubtitleSize.Height, _titleSize.Width), this.TitleFont,
								  this.TitleFgColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Center, out TextLines);
					} else if(_layoutangle == "90" && this.DisplayMode == LayoutStyle.RSSSingleBrowser) { //NOTE: Need to reverse W-H first then transform
						// The width and height of SubtitleSize are swapped, so the text is laid
						// out as if the screen were landscape before the later rotation.
						TextBitmap = this.Text2Bitmap(this.TitleText, new System.Drawing.Size(SubtitleSize.Height,SubtitleSize.Width), this.TitleFont,
								  this.TitleFgColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Center, out TextLines);
					} else {
						// Horizontal layouts, and vertical modes other than these two, use
						// _titleSize as is and get no rotation later.
						TextBitmap = this.Text2Bitmap(this.TitleText, _titleSize, this.TitleFont,
								  this.TitleFgColor, System.Drawing.Color.Transparent, System.Drawing.StringAlignment.Center, out TextLines);
					}
					break;
			}
			// A null bitmap leaves _title unchanged, because it is only replaced further down.
			if (TextBitmap == null) return;
			// The glow step also receives LayoutAngle. Its result is the bitmap actually shown,
			// and the using block below disposes it once the title is built.
			Bitmap SBitmap = this.ApplyOuterGlowEffect(TextBitmap, this.TitleGlowColor, this.LayoutAngle);
			using (SBitmap) {
				if (SBitmap == null) return;
				// A setting of -1 means all lines. With 4 lines and -1, ShowLines is 4. With a
				// setting of 2, it is 2 whatever the line count.
				int ShowLines = (this.TitleLinesShownOnce == -1) ? TextLines.Count : this.TitleLinesShownOnce;
				DrawingVisual SDVText = new DrawingVisual();
				// The glowing bitmap is converted to a BitmapSource and drawn at the origin, using
				// its pixel width and height as the rectangle size.
				using (DrawingContext SDC = SDVText.RenderOpen()) {
					SDC.DrawImage(Bitmap2BitmapSource(SBitmap), new System.Windows.Rect(new System.Windows.Point(0, 0), new System.Windows.Size(SBitmap.Width, SBitmap.Height)));
				}
				TextEffectDelegate del;
				// Any effect value other than scroll, fade-in and marquee falls back to
				// NoEffectText.
				switch (this.TitleEffect) {
					case TextTransitionEffect.SCROLL: del = ScrollText; break;
					case TextTransitionEffect.FADEIN: del = FadeText; break;
					case TextTransitionEffect.MARQUEE: del = MarqueeText; break;
					default: del = NoEffectText; break;
				}
				Label LbTitle = new Label();
				// The first line's rectangle sets the label size, so TextLines must hold at least
				// one entry here. With ShowLines 2 and a line height of 40, the label is 80 high.
				LbTitle.Width = TextLines[0].Width;
				LbTitle.Height = ShowLines * TextLines[0].Height;
				// The delegate receives the lines, the visual, the per-line duration, the
				// shown-line count, the repeat behavior and _titleAnimControllers. The brush it
				// returns paints the label's background, so the title appears through the
				// background rather than the content.
				LbTitle.Background = del(TextLines, SDVText, this.TitleDurationPerLine, ShowLines, this.TitleRepeatBehavior, _titleAnimControllers);

				// One 90-degree clockwise rotation is shared by both vertical branches. In every
				// other case LbTitle is not rotated.
				RotateTransform CWRotateTransform = new RotateTransform(90);
				// A new outer label is created on each call. A layout grid that already holds the
				// previous _title keeps that old instance until a builder adds the new one.
				_title = new Label();
				if (_layoutangle == "90" && this.DisplayMode == LayoutStyle.Subtitle) {
					// The rotation turns about the top-left corner. The outer label gets
					// _titleSize with width and height swapped, so it reserves the area the turned
					// text covers.
					LbTitle.RenderTransformOrigin = new System.Windows.Point(0.0, 0.0);
					LbTitle.RenderTransform = CWRotateTransform;
					_title.Height = _titleSize.Width;
					_title.Width = _titleSize.Height;
				} else if(_layoutangle == "90" && this.DisplayMode == LayoutStyle.RSSSingleBrowser) { //NOTE:need to adjust the actual title position
					// The origin (0.2, 0.8) puts the pivot near the lower left of the label, which
					// shifts where the turned title lands. The outer label takes SubtitleSize with
					// width and height swapped.
					LbTitle.RenderTransformOrigin = new System.Windows.Point(0.2, 0.8);
					LbTitle.RenderTransform = CWRotateTransform;
					_title.Height = SubtitleSize.Width;
					_title.Width = SubtitleSize.Height;
				}
				// Outside the two vertical branches, _title gets no explicit size and only wraps
				// LbTitle.
				_title.Content = LbTitle;
				// The source text bitmap is released here. The glow bitmap is released by the
				// enclosing using.
				TextBitmap.Dispose();
			}
		}


		private void _LoadLayout() {
			// The previous layout is cleared before any builder runs, and each builder then adds
			// shared elements such as _ImageContainer, _title and _fog to its own grid.
			this._CleanAllLayout();
			// Each 90-degree test comes before the plain test for the same mode, because the plain
			// test checks only the mode and would also match at 90 degrees. Browser has no
			// vertical builder, so it is used at any angle. A mode that matches nothing adds only
			// the menu grid.
			if (_layoutangle == "90" && this._displaymode == LayoutStyle.Normal) {
				//垂直模式
				this._main.Children.Add(_SetVerticalNormalLayout());
			}
			else if (this._displaymode == LayoutStyle.Normal) {
				// 正常顯示版面
				this._main.Children.Add(_SetNormalLayout());
			} else if (_layoutangle == "90" && this._displaymode == LayoutStyle.Subtitle) {
				//垂直模式
				this._main.Children.Add(_SetVerticalSubtitleLayout());
			}
            else if (this._displaymode == LayoutStyle.Subtitle) {
                this._main.Children.Add(_SetSubtitleLayout());
            }
            else if (this._displaymode == LayoutStyle.Browser) {
                // 瀏覽版面
                this._main.Children.Add(_SetBrowserLayout());
            }
            else if (_layoutangle == "90" && this._displaymode == LayoutStyle.RSSSingleBrowser) {
                //垂直模式
                this._main.Children.Add(_SetVerticalRSSSingleBrowserLayout());
            }
            else if (this._displaymode == LayoutStyle.RSSSingleBrowser) {
                this._main.Children.Add(_SetRSSSingleBrowserLayout());
            } else if (_layoutangle == "90" && this._displaymode == LayoutStyle.Mode2) {
				//垂直
				this._main.Children.Add(_SetVerticalMode2Layout());
			} else if (this._displaymode == LayoutStyle.Mode2) {
				// 橫式版面
				this._main.Children.Add(_SetMode2Layout());
			} else if (_layoutangle == "90" && this._displaymode == LayoutStyle.Mode3) {
				//垂直
				this._main.Children.Add(_SetVerticalMode3Layout());
			} else if (this._displaymode == LayoutStyle.Mode3) {
				// 橫式版面
				this._main.Children.Add(_SetMode3Layout());
			} else if (_layoutangle == "90" && this._displaymode == LayoutStyle.Mode4) {
				//垂直
				this._main.Children.Add(_SetVerticalMode4Layout());
			} else if (this._displaymode == LayoutStyle.Mode4) {
				// 橫式版面
				this._main.Children.Add(_SetMode4Layout());
            }
            
            // The menu grid goes last so that it covers the layout when a menu is shown.
            this._main.Children.Add(this._menuGrid);
            // _main becomes the root's single child only after all of its children have been
            // added.
            this._rootDisplay.Child = this._main;
		}

		/// <summary>
		/// 建立正常圖片顯示-橫式版面
		/// </summary>
		/// <returns></returns>
		private Grid _SetNormalLayout() {
			// Two fixed rows of 440 and 40 pixels give a frame 480 pixels high. The image grid
			// spans both rows, and the EXIF time sits in the 40-pixel band at the bottom.
			this._NormalLayout.ShowGridLines = false;
			// 宣告格線變數
			GridLength RowGridLength = new GridLength(440, GridUnitType.Pixel);
			GridLength RowGridLength0 = new GridLength(40, GridUnitType.Pixel);

			RowDefinition RowGrid1 = new RowDefinition();
			RowGrid1.Height = RowGridLength;
			RowDefinition RowGrid2 = new RowDefinition();
			RowGrid2.Height = RowGridLength0;

			this._NormalLayout.RowDefinitions.Add(RowGrid1);
			this._NormalLayout.RowDefinitions.Add(RowGrid2);

			// Spanning both rows lets the image use the full height, with the time strip laid over
			// its lower part.
			Grid.SetRow(this._NormalImageGrid, 0);
			Grid.SetRowSpan(this._NormalImageGrid, 2);
			this._NormalImageGrid.Children.Add(this._ImageContainer);

			this._NormalLayout.Children.Add(this._NormalImageGrid);

			//EXIF time
			Thickness EXIFTimeMarginSetting = new Thickness();

			this._eXIFTime.HorizontalAlignment = HorizontalAlignment.Left;
			this._eXIFTime.Padding = new Thickness(0, 0, 0, 0);

			// The time grid shares row 1 with the image grid at the same Z-index 0. Because it is
			// added later, it draws above the image.
			Grid.SetRow(this.NormalEXIFTimeGrid, 1);
			Grid.SetColumn(this.NormalEXIFTimeGrid, 0);
			Panel.SetZIndex(this.NormalEXIFTimeGrid, 0);

			// The 567-pixel left margin pushes the time toward the right of the bottom band and
			// leaves 26 pixels at the right edge.
			EXIFTimeMarginSetting.Left = 567;
			EXIFTimeMarginSetting.Right = 26;
			EXIFTimeMarginSetting.Bottom = 0;
			EXIFTimeMarginSetting.Top = 0;

			this.NormalEXIFTimeGrid.Margin = EXIFTimeMarginSetting;
			this.NormalEXIFTimeGrid.Children.Add(this._eXIFTime);
            
			this._NormalLayout.Children.Add(this.NormalEXIFTimeGrid);

			Grid.SetRowSpan(this._fog, 2);
			Grid.SetColumnSpan(this._fog, 2);
			// Z-index 1 keeps the fog layer above the image inside the image grid. The time label
			// is in a separate grid added after it, so it still draws over the fog.
			Panel.SetZIndex(this._fog, 1);
			this._NormalImageGrid.Children.Add(this._fog);

			return this._NormalLayout;
		}

		/// <summary>
		/// 建立正常圖片顯示-直式版面
		/// </summary>
		/// <returns></returns>
		private Grid _SetVerticalNormalLayout() {
			// The portrait version uses columns instead of rows: 40 and 760 pixels, 800 in total.
			// The image grid spans both columns.
			this._NormalLayout.ShowGridLines = false;
			// Column
			GridLength ColumnGridLength = new GridLength(40, GridUnitType.Pixel);
			GridLength ColumnGridLength1= new GridLength(760, GridUnitType.Pixel);

			ColumnDefinition ColumnGrid1 = new ColumnDefinition();
			ColumnGrid1.Width = ColumnGridLength;
			ColumnDefinition ColumnGrid2 = new ColumnDefinition();
			ColumnGrid2.Width = ColumnGridLength1;
			this._NormalLayout.ColumnDefinitions.Add(ColumnGrid1);
			this._NormalLayout.ColumnDefinitions.Add(ColumnGrid2);

			Grid.SetColumn(this._NormalImageGrid, 0);
			Grid.SetColumnSpan(this._NormalImageGrid, 2);
			this._NormalImageGrid.Children.Add(this._ImageContainer);

			this._NormalLayout.Children.Add(this._NormalImageGrid);
            
			//EXIF time
			Thickness EXIFTimeMarginSetting = new Thickness();

			this._eXIFTime.HorizontalAlignment = HorizontalAlignment.Left;
			this._eXIFTime.Padding = new Thickness(0, 0, 0, 0);

			// The time grid sits in the 40-pixel first column. The margins, 247 from the top and
			// 22 from the left, position it inside that column.
			Grid.SetColumn(this.NormalEXIFTimeGrid, 0);
			Grid.SetRow(this.NormalEXIFTimeGrid, 0);
			Panel.SetZIndex(this.NormalEXIFTimeGrid, 0);

			EXIFTimeMarginSetting.Top = 247;
			EXIFTimeMarginSetting.Left = 22;

			this.NormalEXIFTimeGrid.Margin = EXIFTimeMarginSetting;
			this.NormalEXIFTimeGrid.Children.Add(this._eXIFTime);

			this._NormalLayout.Children.Add(this.NormalEXIFTimeGrid);

			// The fog is placed as in the landscape version: Z-index 1 inside the image grid, so
			// it covers the image but not the separately added time grid.
			Grid.SetRowSpan(this._fog, 2);
			Grid.SetColumnSpan(this._fog, 2);
			Panel.SetZIndex(this._fog, 1);
			this._NormalImageGrid.Children.Add(this._fog);

			return this._NormalLayout;
		}

		/// <summary>
		/// 建立文告百葉窗顯示-字幕橫式版面
		/// </summary>
		/// <returns></returns>
		private Grid _SetSubtitleLayout() {
			//版面格線寬度設定
			GridLength RowGridLength0 = new GridLength(5, GridUnitType.Star);
			// The star rows 5 and 1 split the height 5:1. For example, 480 pixels becomes 400 for
			// the image area and 80 for the text band.
			GridLength RowGridLength1 = new GridLength(1, GridUnitType.Star);

			Thickness ImageMarginSetting = new Thickness();

			Thickness TextMarginSetting = new Thickness();
			ImageMarginSetting.Bottom = 5;
			ImageMarginSetting.Left = 5;
			ImageMarginSetting.Right = 5;
			ImageMarginSetting.Top = 5;
			TextMarginSetting.Bottom = 0;
			TextMarginSetting.Top = 0;

			// 宣告格線變數
			RowDefinition RowGrid0 = new RowDefinition();
			RowDefinition RowGrid1 = new RowDefinition();
			RowGrid0.Height = RowGridLength0;
			RowGrid1.Height = RowGridLength1;

			this.SubtitleLayout.RowDefinitions.Add(RowGrid0);
			this.SubtitleLayout.RowDefinitions.Add(RowGrid1);

			// The image grid spans both rows, so the picture runs under the text band instead of
			// stopping above it.
			Grid.SetRowSpan(this.SubtitleImageGrid, 2);
			this.SubtitleImageGrid.Children.Add(this._ImageContainer);

			this.SubtitleLayout.Children.Add(this.SubtitleImageGrid);

			//文字區塊設定
			this.SubtitleTextblockGrid.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(100, 0, 0, 0));
			// The band's black background has alpha 100 out of 255, so the image stays partly
			// visible behind the subtitle. The top and bottom margins are zero.
			this.SubtitleTextblockGrid.Margin = TextMarginSetting;
			//====Demo TextBlock
			TextBlock tb1 = new TextBlock();
			tb1.TextWrapping = TextWrapping.Wrap;
			tb1.Margin = ImageMarginSetting;
			tb1.FontSize = 30;
			tb1.Foreground = Brushes.AntiqueWhite;
			tb1.VerticalAlignment = VerticalAlignment.Center;
			tb1.Inlines.Add(new Italic(new Bold(new Run("12345上山打老虎 老虎打不到 打到小松鼠 松鼠有幾隻 讓我數一數 數來又數去TextBlock"))));

			Grid.SetRow(this.SubtitleTextblockGrid, 1);
            
			this._TDContainer.Children.Clear();
			// The title goes into the band grid in row 1, so the subtitle fills only the lower
			// sixth.
			this.SubtitleTextblockGrid.Children.Add(this._title);

			this.SubtitleLayout.Children.Add(this.SubtitleTextblockGrid);
			// _fog is added last with no Z-index set here, so it draws over both the image and the
			// text band.
			this.SubtitleLayout.Children.Add(this._fog);

			return this.SubtitleLayout;
		}

		/// <summary>
		/// 建立文告百葉窗顯示-字幕垂直版面
		/// </summary>
		/// <returns></returns>
		private Grid _SetVerticalSubtitleLayout() {
			//版面格線寬度設定
			GridLength ColumnGridLength0 = new GridLength(5, GridUnitType.Star);
			// The star columns 1, 5 and 1 split the width 1:5:1. On a screen 1080 pixels wide that
			// is about 154, 771 and 154 pixels.
			GridLength ColumnGridLength1 = new GridLength(1, GridUnitType.Star);

			Thickness ImageMarginSetting = new Thickness();

			Thickness TextMarginSetting = new Thickness();
			ImageMarginSetting.Bottom = 5;
			ImageMarginSetting.Left = 5;
			ImageMarginSetting.Right = 5;
			ImageMarginSetting.Top = 5;
			TextMarginSetting.Bottom = 0;
			TextMarginSetting.Top = 0;

			// 宣告格線變數
			ColumnDefinition ColumnGrid0 = new ColumnDefinition();
			ColumnDefinition ColumnGrid1 = new ColumnDefinition();
			ColumnDefinition ColumnGrid2 = new ColumnDefinition();
			ColumnGrid0.Width = ColumnGridLength1;
			ColumnGrid1.Width = ColumnGridLength0;
			ColumnGrid2.Width = ColumnGridLength1;

			this.SubtitleLayout.ColumnDefinitions.Add(ColumnGrid0);
			this.SubtitleLayout.ColumnDefinitions.Add(ColumnGrid1);
			this.SubtitleLayout.ColumnDefinitions.Add(ColumnGrid2);

			// The image grid spans all three columns, so the picture fills the whole width under
			// the text strip.
			Grid.SetColumnSpan(this.SubtitleImageGrid, 3);
			this.SubtitleImageGrid.Children.Add(this._ImageContainer);

			this.SubtitleLayout.Children.Add(this.SubtitleImageGrid);

			//文字區塊設定
			this.SubtitleTextBackgroundGrid.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(100, 0, 0, 0));
			// The translucent strip, alpha 100 out of 255, covers only the first column.
			Grid.SetColumn(this.SubtitleTextBackgroundGrid, 0);

			this._TDContainer.Children.Clear();
			this.SubtitleLayout.Children.Add(this.SubtitleTextBackgroundGrid);

			// The text grid spans the first two columns, which gives the rotated title room beyond
			// the narrow strip. The third column holds only the image and the fog.
			Grid.SetColumn(this.SubtitleTextGrid, 0);
			Grid.SetColumnSpan(this.SubtitleTextGrid, 2);
			this.SubtitleTextGrid.Children.Add(this._title);

			this.SubtitleLayout.Children.Add(this.SubtitleTextGrid);
			// The fog is added last and covers the image, the strip and the title.
			this.SubtitleLayout.Children.Add(this._fog);
            
			return this.SubtitleLayout;
		}


		/// <summary>
		/// 瀏覽版面
		/// </summary>
		/// <returns></returns>
		private Grid _SetBrowserLayout() {
			// 圖片區塊設定
			Thickness ImageMarginSetting = new Thickness();
			// All three image cells use this 5-pixel margin.
			ImageMarginSetting.Bottom = 5;
			ImageMarginSetting.Left = 5;
			ImageMarginSetting.Right = 5;
			ImageMarginSetting.Top = 5;

			// Only the first image is framed: a yellow 5-pixel border with 15-pixel rounded
			// corners and 5 pixels of padding wraps _ImageContainer.
			SurroundBorder.BorderBrush = Brushes.Yellow;
			SurroundBorder.BorderThickness = new Thickness(5, 5, 5, 5);
			SurroundBorder.Padding = new Thickness(5);
			SurroundBorder.CornerRadius = new CornerRadius(15);

			SurroundBorder.Child = this._ImageContainer;

			this.BrowserImage01.Margin = ImageMarginSetting;
			this.BrowserImage01.Children.Add(SurroundBorder);
			// The images fill column 0 with one per row, and rows 0 to 2 hold _ImageContainer,
			// _ImageContainer2 and _ImageContainer3.
			Grid.SetColumn(this.BrowserImage01, 0);
			Grid.SetRow(this.BrowserImage01, 0);
			Panel.SetZIndex(this.BrowserImage01, 1);

			this.BrowserImage02.Margin = ImageMarginSetting;
			this.BrowserImage02.Children.Add(this._ImageContainer2);
			Grid.SetColumn(this.BrowserImage02, 0);
			Grid.SetRow(this.BrowserImage02, 1);
			Panel.SetZIndex(this.BrowserImage02, 1);

			this.BrowserImage03.Margin = ImageMarginSetting;
			this.BrowserImage03.Children.Add(this._ImageContainer3);
			Grid.SetColumn(this.BrowserImage03, 0);
			Grid.SetRow(this.BrowserImage03, 2);
			Panel.SetZIndex(this.BrowserImage03, 1);

			Thickness GridMargin = new Thickness();
			// A 2-pixel margin on every side is used for the whole layout.
			GridMargin.Bottom = GridMargin.Top = 2;
			GridMargin.Left = GridMargin.Right = 2;
            
			this.BrowserLayout.ShowGridLines = false;
			this.BrowserLayout.Background = Brushes.Black;
			this.BrowserLayout.Margin = GridMargin;
			//版面格線寬度設定
			GridLength ColumnGridLength0 = new GridLength(1, GridUnitType.Star);
			// The columns split 1:2, so the images take a third of the width and the text two
			// thirds. The three rows have no height set, so as default star rows they share the
			// height equally.
			GridLength ColumnGridLength1 = new GridLength(2, GridUnitType.Star);

			// 宣告格線變數
			ColumnDefinition ColumnGrid0 = new ColumnDefinition();
			ColumnDefinition ColumnGrid1 = new ColumnDefinition();
			ColumnGrid0.Width = ColumnGridLength0;
			ColumnGrid1.Width = ColumnGridLength1;

			this.BrowserLayout.ColumnDefinitions.Add(ColumnGrid0);
			this.BrowserLayout.ColumnDefinitions.Add(ColumnGrid1);

			RowDefinition RowGrid0 = new RowDefinition();
			RowDefinition RowGrid1 = new RowDefinition();
			RowDefinition RowGrid2 = new RowDefinition();

            this.BrowserLayout.RowDefinitions.Add(RowGrid0);
			this.BrowserLayout.RowDefinitions.Add(RowGrid1);
			this.BrowserLayout.RowDefinitions.Add(RowGrid2);

			Grid g = new Grid();
			g.Margin = GridMargin;
			//row0

			GridLength g1h = this.BrowserLayout.RowDefinitions[0].Height;
			g.Background = System.Windows.Media.Brushes.Yellow;
			Grid.SetRow(g, 0);
			Grid.SetColumn(g, 0);
			// The separator Path stretches an ellipse to fill a 2-pixel height at the bottom of
			// its cell. Because it spans both columns, it draws a white line under row 0.
			Path line1 = new Path();
			line1.Stroke = Brushes.White;
			line1.Fill = Brushes.White;
			line1.VerticalAlignment = VerticalAlignment.Bottom;
			line1.Height = 2;
			line1.Stretch = Stretch.Fill;
			EllipseGeometry ellipseGeometry = new EllipseGeometry();
			ellipseGeometry.Center = new System.Windows.Point(0, 0);
			ellipseGeometry.RadiusX = 5;
			ellipseGeometry.RadiusY = 5;
			line1.Data = ellipseGeometry;
			Grid.SetRow(line1, 0);
			Grid.SetColumnSpan(line1, 2);


			Path line2 = new Path();
			line2.Stroke = Brushes.White;
			line2.Fill = Brushes.White;
			line2.VerticalAlignment = VerticalAlignment.Bottom;
			line2.Height = 2;
			line2.Stretch = Stretch.Fill;
			// line2 reuses the same geometry object and draws the same line under row 1.
			line2.Data = ellipseGeometry;
			Grid.SetRow(line2, 1);
			Grid.SetColumnSpan(line2, 2);

			// The text grids sit in column 1 with one per row. They hold _title, _title2 and
			// _title3 beside the matching images.
			Grid.SetColumn(this.BrowserTextGrid1, 1);
			Grid.SetRow(this.BrowserTextGrid1, 0);
			this.BrowserTextGrid1.Children.Add(this._title);

			Grid.SetColumn(this.BrowserTextGrid2, 1);
			Grid.SetRow(this.BrowserTextGrid2, 1);
			this.BrowserTextGrid2.Children.Add(this._title2);

			Grid.SetColumn(this.BrowserTextGrid3, 1);
			Grid.SetRow(this.BrowserTextGrid3, 2);
			this.BrowserTextGrid3.Children.Add(this._title3);

               //===== Demo TextBlock
            TextBlock tb1 = new TextBlock();
			tb1.TextWrapping = TextWrapping.Wrap;
			tb1.Margin = ImageMarginSetting;
			tb1.FontSize = 30;
			tb1.Foreground = Brushes.AntiqueWhite;
			tb1.VerticalAlignment = VerticalAlignment.Center;
			tb1.Inlines.Add(new Italic(new Bold(new Run("12345上山打老虎 老虎打不到 打到小松鼠 松鼠有幾隻 讓我數一數 數來又數去TextBlock"))));
			Grid.SetColumn(tb1, 1);
			Grid.SetRow(tb1, 0);

			TextBlock tb2 = new TextBlock();
			tb2.TextWrapping = TextWrapping.Wrap;
			tb2.Margin = ImageMarginSetting;
			tb2.FontSize = 30;
			tb2.Foreground = Brushes.Gray;
			tb2.VerticalAlignment = VerticalAlignment.Center; 
			tb2.Inlines.Add(new Italic(new Bold(new Run("12345上山打老虎 老虎打不到 打到小松鼠 松鼠有幾隻"))));
			Grid.SetColumn(tb2, 1);
			Grid.SetRow(tb2, 1);

			TextBlock tb3 = new TextBlock();
			tb3.TextWrapping = TextWrapping.Wrap;
			tb3.Margin = ImageMarginSetting;
			tb3.FontSize = 30;
			tb3.Foreground = Brushes.Gray;
			tb3.VerticalAlignment = VerticalAlignment.Center;
			tb3.Inlines.Add(new Italic(new Bold(new Run("1234567891012345abcdefghijASDASDASDASDASD "))));
			Grid.SetColumn(tb3, 1);
			Grid.SetRow(tb3, 2);

			// Images go in first, then the separators, then the text grids, so the later elements
			// draw over earlier ones that have the same Z-index.
			BrowserLayout.Children.Add(BrowserImage01);
			BrowserLayout.Children.Add(BrowserImage02);
			BrowserLayout.Children.Add(BrowserImage03);

			BrowserLayout.Children.Add(line1);
			BrowserLayout.Children.Add(line2);

			BrowserLayout.Children.Add(BrowserTextGrid1);
			BrowserLayout.Children.Add(BrowserTextGrid2);
			BrowserLayout.Children.Add(BrowserTextGrid3);

            // The fog is added last, so it covers the separators and text grids. The image grids
            // have ZIndex 1 and still draw above it while the fog keeps the default ZIndex of 0.
            BrowserLayout.Children.Add(this._fog);

			return BrowserLayout;
		}


		/// <summary>
		/// RSS閱讀模式
		/// </summary>
		/// <returns></returns>
		private Grid _SetRSSSingleBrowserLayout()
		{
            //版面格線寬度設定
            GridLength OneStar = new GridLength(1, GridUnitType.Star);
			// The rows split 1:2:5, so 800 pixels gives 100, 200 and 500. The columns split 3:1.
			GridLength TwoStars = new GridLength(2, GridUnitType.Star);
			GridLength FiveStars = new GridLength(5, GridUnitType.Star);
			GridLength ThreeStars = new GridLength(3, GridUnitType.Star);

			Thickness ImageMarginSetting = new Thickness();

			Thickness TextMarginSetting = new Thickness();
			ImageMarginSetting.Bottom = 5;
			ImageMarginSetting.Left = 5;
			ImageMarginSetting.Right = 5;
			ImageMarginSetting.Top = 5;
			TextMarginSetting.Bottom = 0;
			TextMarginSetting.Top = 0;

            // 宣告格線變數
            RowDefinition RowGrid0 = new RowDefinition();
            RowDefinition RowGrid1 = new RowDefinition();
            RowDefinition RowGrid2 = new RowDefinition();
            RowGrid0.Height = OneStar;
            RowGrid1.Height = TwoStars;
            RowGrid2.Height = FiveStars;


            this.RSSSingleBrowserLayout.RowDefinitions.Add(RowGrid0);
			this.RSSSingleBrowserLayout.RowDefinitions.Add(RowGrid1);
			this.RSSSingleBrowserLayout.RowDefinitions.Add(RowGrid2);

            ColumnDefinition ColumnGrid0 = new ColumnDefinition();
			ColumnDefinition ColumnGrid1 = new ColumnDefinition();
			ColumnGrid0.Width = ThreeStars;
			ColumnGrid1.Width = OneStar;

			this.RSSSingleBrowserLayout.ColumnDefinitions.Add(ColumnGrid0);
			this.RSSSingleBrowserLayout.ColumnDefinitions.Add(ColumnGrid1);

            // The royal blue band fills row 1 across both columns at Z-index 0. It is the backdrop
            // for the title and the image.
            Grid BG = new Grid();

            Grid.SetRow(BG, 1);
            Grid.SetColumn(BG, 0);
            Grid.SetColumnSpan(BG, 2);
            Panel.SetZIndex(BG, 0);
            BG.Background = Brushes.RoyalBlue;
			this.RSSSingleBrowserLayout.Children.Add(BG);

            // The image takes the right quarter of row 1 at Z-index 1, above the blue band.
            Grid.SetRow(this.RSSSingleBrowserImageGrid, 1);
			Grid.SetColumn(this.RSSSingleBrowserImageGrid, 1);
            Panel.SetZIndex(this.RSSSingleBrowserImageGrid, 1);
			this.RSSSingleBrowserImageGrid.Margin = ImageMarginSetting;
			this.RSSSingleBrowserImageGrid.Children.Add(this._ImageContainer);
			this.RSSSingleBrowserLayout.Children.Add(this.RSSSingleBrowserImageGrid);

            Grid.SetRow(this.RSSSingleBrowserTitleGrid, 1);
			Grid.SetColumn(this.RSSSingleBrowserTitleGrid, 0);
			Grid.SetColumnSpan(this.RSSSingleBrowserTitleGrid, 2);
            // The title grid spans both columns of row 1 at Z-index 2, so a long title draws over
            // the image. Left alignment starts it at the left edge.
            Panel.SetZIndex(this.RSSSingleBrowserTitleGrid, 2);

            //Adding title page
            this._TDContainer.Children.Clear();
            this.RSSSingleBrowserTitleGrid.HorizontalAlignment = HorizontalAlignment.Left;
            this.RSSSingleBrowserTitleGrid.Children.Add(this._title);
            
            this.RSSSingleBrowserLayout.Children.Add(this.RSSSingleBrowserTitleGrid);

            //Adding description page
            Grid.SetRow(this.RSSSingleBrowserDescGrid, 2);
            Grid.SetColumn(this.RSSSingleBrowserDescGrid, 0);
            Grid.SetColumnSpan(this.RSSSingleBrowserDescGrid, 2);
            
            this._TDContainer.Children.Clear();
            this.RSSSingleBrowserDescGrid.HorizontalAlignment = HorizontalAlignment.Left;
            this.RSSSingleBrowserDescGrid.Children.Add(this._description);
            
            this.RSSSingleBrowserLayout.Children.Add(this.RSSSingleBrowserDescGrid);

            // The black layout background shows in row 0, and in the description row wherever no
            // child paints.
            this.RSSSingleBrowserLayout.Background = Brushes.Black;
			this.RSSSingleBrowserLayout.Children.Add(this._fog);

			return this.RSSSingleBrowserLayout;
		}
		#endregion
	}
}
