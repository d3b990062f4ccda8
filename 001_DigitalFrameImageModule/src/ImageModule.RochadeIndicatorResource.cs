/*
 * Builds two kinds of visuals for the image module. BeginRochade swaps two images in a grid for
 * two Viewport3D scenes, each a textured quad with a faded mirror strip below it. It then moves
 * two perspective cameras in two half-length phases, raising the incoming scene's z-order between
 * phases and putting currentImage back into the grid at the end. The two loaders render text to a
 * GDI+ bitmap, add a glow, and draw it into a DrawingVisual. A chosen effect delegate turns that
 * visual into the background of a Label stored in _photoIndicator or _resource, and the effects'
 * clocks go into the matching controllers dictionary.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace DigitalFrame.ImageModule {
	public partial class ImageModule : Control {
		#region Private methods
		/// <summary>
		/// Finished animations are removed from animControllers inside their Completed handlers;
		/// the method never adds to it. Both images must be children of grid, and grid must already
		/// have a render size.
		/// </summary>
		private static void BeginRochade(System.Windows.Controls.Grid grid, System.Windows.Controls.Image prevImage, System.Windows.Controls.Image currentImage, double duration,
			Dictionary<Animatable, ClockController> animControllers)
		{
			// base
			double xmax = grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
			double ymax = grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
			double z = 0;

			System.Windows.Size size = new System.Windows.Size(
				grid.RenderSize.Width * 96,
				grid.RenderSize.Height * 96);

			// first image

			PerspectiveCamera camera = new PerspectiveCamera(
				new Point3D(0, 0, 0.5),
				new Vector3D(0, 0, -1),
				new Vector3D(0, 1, 0),
				90);
			// With a 90 degree field of view, the visible width at distance d is 2d. At z = 0.5
			// the first camera sees exactly 1 unit, the full width of a landscape quad. The second
			// camera's 1.7 start gives way to 2.3 as soon as animForZoom2 runs.
			PerspectiveCamera camera2 = new PerspectiveCamera(
				new Point3D(0, 0, 1.7),
				new Vector3D(0, 0, -1),
				new Vector3D(0, 1, 0),
				90);

			Model3DGroup modelGroup = new Model3DGroup();

			ModelVisual3D shader = new ModelVisual3D();
			shader.Content = new AmbientLight(Colors.Transparent);

			MeshGeometry3D meshGeometry;
			meshGeometry = new MeshGeometry3D();
			// Two counter-clockwise triangles, seen from +z, form the image rectangle. Texture
			// (0,0) maps to the top-left corner, so the image appears upright to a camera looking
			// down -z.
			meshGeometry.Positions.Add(new Point3D(-xmax, ymax, z));
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(-xmax, ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, ymax, z));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 0));
			VisualBrush imageVisualBrush = new VisualBrush(prevImage);

			modelGroup.Children.Add(new GeometryModel3D(
				meshGeometry, new DiffuseMaterial(imageVisualBrush)));

			// The reflection strip hangs directly under the first quad and is ymax tall, half the
			// image quad's height.
			meshGeometry = new MeshGeometry3D();
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax - ymax * 1, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax - ymax * 1, z));
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax - ymax * 1, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax, z));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 0));
			imageVisualBrush = new VisualBrush(prevImage);
			// A relative Viewbox of (0, 0.5, 1, 0.5) takes only the lower half of the image, the
			// part nearest the strip.
			imageVisualBrush.Viewbox = new Rect(0, 0.5, 1, 0.5);

			// The vertical gradient runs from fully transparent at the top to opaque black at the
			// bottom. It is used below as an opacity mask so the reflection fades.
			LinearGradientBrush gbrush1 = new LinearGradientBrush();
			gbrush1.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(0, 0, 0, 0), 0.0));
			gbrush1.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 0, 0, 0), 1));
			gbrush1.StartPoint = new System.Windows.Point(0.5, 0);
			gbrush1.EndPoint = new System.Windows.Point(0.5, 1);

			Label opacityLabel = new Label();
			opacityLabel.Padding = new Thickness(0, 0, 0, 0);
			opacityLabel.BorderThickness = new Thickness(0, 1, 0, 1);
			opacityLabel.BorderBrush = System.Windows.Media.Brushes.Black;
			opacityLabel.Width = 800;
			opacityLabel.Height = 240;
			opacityLabel.Background = imageVisualBrush;
			// The vertical flip also flips the opacity mask. The mirrored image is therefore most
			// visible at the edge touching the photo and fades away from it.
			opacityLabel.RenderTransform = new System.Windows.Media.ScaleTransform(1, -1, 0.5, 0.5);
			opacityLabel.OpacityMask = gbrush1;

			modelGroup.Children.Add(new GeometryModel3D(
				meshGeometry, new DiffuseMaterial(new VisualBrush(opacityLabel))));

			ModelVisual3D model = new ModelVisual3D();
			model.Content = modelGroup;

			// The viewport takes the grid's rendered size so the projected quad fills the area the
			// image occupied.
			Viewport3D viewPort = new Viewport3D();
			viewPort.Camera = camera;
			viewPort.Children.Add(shader);
			viewPort.Children.Add(model);
			viewPort.Width = grid.RenderSize.Width;
			viewPort.Height = grid.RenderSize.Height;

			// second image

			modelGroup = new Model3DGroup();

			shader = new ModelVisual3D();
			shader.Content = new AmbientLight(Colors.Transparent);

			meshGeometry = new MeshGeometry3D();
			meshGeometry.Positions.Add(new Point3D(-xmax, ymax, z));
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(-xmax, ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, ymax, z));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 0));
			imageVisualBrush = new VisualBrush(currentImage);

			modelGroup.Children.Add(new GeometryModel3D(
				meshGeometry, new DiffuseMaterial(imageVisualBrush)));

			meshGeometry = new MeshGeometry3D();
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax, z));
			// This strip is 2 * ymax tall, where the first scene's strip is ymax tall.
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax - ymax * 2, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax - ymax * 2, z));
			meshGeometry.Positions.Add(new Point3D(-xmax, -ymax, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax - ymax * 2, z));
			meshGeometry.Positions.Add(new Point3D(xmax, -ymax, z));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			meshGeometry.TextureCoordinates.Add(new System.Windows.Point(1, 0));
			imageVisualBrush = new VisualBrush(currentImage);
			imageVisualBrush.Viewbox = new Rect(0, 0.5, 1, 0.5);

			gbrush1 = new LinearGradientBrush();
			gbrush1.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(0, 0, 0, 0), 0.0));
			gbrush1.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 0, 0, 0), 1));
			gbrush1.StartPoint = new System.Windows.Point(0.5, 0);
			gbrush1.EndPoint = new System.Windows.Point(0.5, 1);

			opacityLabel = new Label();
			opacityLabel.Padding = new Thickness(0, 0, 0, 0);
			opacityLabel.BorderThickness = new Thickness(0, 1, 0, 1);
			opacityLabel.BorderBrush = System.Windows.Media.Brushes.Black;
			opacityLabel.Width = 800;
			opacityLabel.Height = 240;
			opacityLabel.Background = imageVisualBrush;
			opacityLabel.RenderTransform = new System.Windows.Media.ScaleTransform(1, -1, 0.5, 0.5);
			opacityLabel.OpacityMask = gbrush1;
			modelGroup.Children.Add(new GeometryModel3D(
			   meshGeometry, new DiffuseMaterial(new VisualBrush(opacityLabel))));

			model = new ModelVisual3D();
			model.Content = modelGroup;

			Viewport3D viewPort2 = new Viewport3D();
			viewPort2.Camera = camera2;
			viewPort2.Children.Add(shader);
			viewPort2.Children.Add(model);
			viewPort2.Width = grid.RenderSize.Width;
			viewPort2.Height = grid.RenderSize.Height;

			// animation

			Point3DAnimation animForZoom = new Point3DAnimation(
				new Point3D(0, 0, 0.5), new Point3D(0.5, 0, 1.4),
				TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
			// Phase two of the first camera begins here. Because FillBehavior.Stop returns the
			// camera to its base value on completion, the next animation starts explicitly from
			// the previous end point (0.5, 0, 1.4) so the view does not jump.
			animForZoom.Completed += new EventHandler(delegate(object sender, EventArgs e)
			{
				// animForZoom is a captured variable. It is reassigned in this handler, so the
				// inner handler's Remove call refers to the phase-two instance, not this one.
				animControllers.Remove(animForZoom);

				// move current

				Panel.SetZIndex(viewPort2, Panel.GetZIndex(viewPort) + 1);
				animForZoom = new Point3DAnimation(
				   new Point3D(0.5, 0, 1.4), new Point3D(0, 0, 2.3),
				   TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
				animForZoom.Completed += new EventHandler(delegate(object S, EventArgs E)
				{
					// The first scene leaves the grid only after its camera has pulled back to z =
					// 2.3.
					grid.Children.Remove(viewPort);

					animControllers.Remove(animForZoom);
					ProcessFIN(Callbacktrans);
				});
				camera.BeginAnimation(ProjectionCamera.PositionProperty, animForZoom);
			});
			// The look direction swings slightly right and back again over the two phases, in step
			// with the sideways drift of the camera position.
			Vector3DAnimation animForLookDirection = new Vector3DAnimation(
				new Vector3D(0, 0, -1), new Vector3D(0.1, 0, -1),
				TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
			animForLookDirection.Completed += new EventHandler(delegate(object sender, EventArgs e)
			{
				animControllers.Remove(animForLookDirection);
				animForLookDirection = new Vector3DAnimation(
					new Vector3D(0.1, 0, -1), new Vector3D(0, 0, -1),
					TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
				animForLookDirection.Completed += new EventHandler(delegate(object S, EventArgs E)
				{
					animControllers.Remove(animForLookDirection);
				});
				camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, animForLookDirection);
			});

			// The second camera starts far away at z = 2.3, offset to the left, and mirrors the
			// first camera's path. Its phase two ends at (0,0,0.5), the same framing the first
			// camera had at the start.
			Point3DAnimation animForZoom2 = new Point3DAnimation(
				new Point3D(0, 0, 2.3), new Point3D(-0.5, 0, 1.4),
				TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
			animForZoom2.Completed += new EventHandler(delegate(object sender, EventArgs e)
			{
				animControllers.Remove(animForZoom2);
				animForZoom2 = new Point3DAnimation(
				   new Point3D(-0.5, 0, 1.4), new Point3D(0, 0, 0.5),
				   TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
				animForZoom2.Completed += new EventHandler(delegate(object S, EventArgs E)
				{

					// Once the incoming scene reaches full-frame framing, the real image element
					// replaces its 3D copy, and the grid is left as it was before the transition
					// but showing currentImage.
					grid.Children.Remove(viewPort2);
					grid.Children.Add(currentImage);
					animControllers.Remove(animForZoom2);
					ProcessFIN(Callbacktrans);
				});
				camera2.BeginAnimation(ProjectionCamera.PositionProperty, animForZoom2);
			});
			Vector3DAnimation animForLookDirection2 = new Vector3DAnimation(
				new Vector3D(0, 0, -1), new Vector3D(-0.1, 0, -1),
				TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
			animForLookDirection2.Completed += new EventHandler(delegate(object sender, EventArgs e)
			{
				animControllers.Remove(animForLookDirection2);
				animForLookDirection2 = new Vector3DAnimation(
					new Vector3D(-0.1, 0, -1), new Vector3D(0, 0, -1),
					TimeSpan.FromSeconds(duration / 2), FillBehavior.Stop);
				animForLookDirection2.Completed += new EventHandler(delegate(object S, EventArgs E)
				{
					animControllers.Remove(animForLookDirection2);
				});
				camera2.BeginAnimation(ProjectionCamera.LookDirectionProperty, animForLookDirection2);
			});

			// force render

			prevImage.Measure(size);
			prevImage.Arrange(new Rect(size));
			prevImage.UpdateLayout();

			currentImage.Measure(size);
			currentImage.Arrange(new Rect(size));
			currentImage.UpdateLayout();

			// viewPort2 is added first, so at equal z-index viewPort is drawn above it until phase
			// one ends.
			grid.Children.Add(viewPort2);
			grid.Children.Add(viewPort);
			grid.Children.Remove(currentImage);
			grid.Children.Remove(prevImage);

			// begin animation

			camera.BeginAnimation(ProjectionCamera.PositionProperty, animForZoom);
			camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, animForLookDirection);
			camera2.BeginAnimation(ProjectionCamera.PositionProperty, animForZoom2);
			camera2.BeginAnimation(ProjectionCamera.LookDirectionProperty, animForLookDirection2);
		}

		/// <summary>
		/// Rebuilds _photoIndicator from the PhotoIndicator* settings after finishing any running
		/// indicator transition. It returns without building anything if bitmap creation, rotation
		/// or glow yields nothing.
		/// </summary>
		private void _LoadPhotoIndicator()
		{
			FinishPhotoIndicatorTransition();
			// Convert.ToInt32 rounds the double output size to the nearest integer, with halves
			// going to the even value.
			System.Drawing.Size maxSize = new System.Drawing.Size(
				Convert.ToInt32(OutputSize.Width),
				Convert.ToInt32(OutputSize.Height));
			List<RectangleF> lines = null;
			Bitmap textBitmap = null;
			RectangleF lineRect;
			switch (PhotoIndicatorEffect)
			{
				case TextTransitionEffect.MARQUEE:
					// Marquee text is rendered as a cascaded bitmap, right-aligned, with one
					// rectangle per line in lines.
					textBitmap = Text2CascadedBitmap(PhotoIndicatorText, maxSize, PhotoIndicatorFont,
						PhotoIndicatorColor, System.Drawing.Color.Transparent, StringAlignment.Far, out lines);
					break;

				case TextTransitionEffect.NONE:
					// The static case renders into the fixed PhotoIndicatorSize. Alignment is Far
					// in Mode2 and Near otherwise, and lines holds a single rectangle covering the
					// whole bitmap.
					if (DisplayMode == LayoutStyle.Mode2)
						textBitmap = Text2Bitmap(PhotoIndicatorText, PhotoIndicatorSize, PhotoIndicatorFont,
							PhotoIndicatorColor, System.Drawing.Color.Transparent, StringAlignment.Far);
					else
						textBitmap = Text2Bitmap(PhotoIndicatorText, PhotoIndicatorSize, PhotoIndicatorFont,
							PhotoIndicatorColor, System.Drawing.Color.Transparent, StringAlignment.Near);
					lineRect = new RectangleF(0, 0, PhotoIndicatorSize.Width, PhotoIndicatorSize.Height);
					lines = new List<RectangleF>();
					lines.Add(lineRect);
					// In portrait layout the bitmap is turned 90 degrees clockwise; a failure here
					// abandons the reload.
					if (LayoutAngle == "90")
						try
						{
							textBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
						}
						catch (Exception)
						{
							return;
						}
					break;

				default:
					// All other effects wrap the text into lines bounded by the output size.
					textBitmap = Text2Bitmap(PhotoIndicatorText, maxSize, PhotoIndicatorFont,
						PhotoIndicatorColor, System.Drawing.Color.Transparent, StringAlignment.Near, out lines);
					break;
			}

			if (textBitmap == null)
				return;
			Bitmap glowTextBitmap = ApplyOuterGlowEffect(textBitmap, PhotoIndicatorGlowColor, LayoutAngle);

			// The finally block disposes the glow bitmap on every path out of this block,
			// including the early return.
			try
			{
				if (glowTextBitmap == null)
					return;

				// -1 means show every line at once. With 5 lines and -1, linesShown is 5; any
				// other value is used as given.
				int linesShown = (PhotoIndicatorLinesShownOnce == -1 ? lines.Count : PhotoIndicatorLinesShownOnce);
				DrawingVisual visual = new DrawingVisual();
				// The glow bitmap is drawn at its own pixel size at the origin, so line rectangles
				// measured on the text bitmap address the same area of the visual.
				using (DrawingContext dc = visual.RenderOpen())
					dc.DrawImage(Bitmap2BitmapSource(glowTextBitmap), new Rect(new System.Windows.Point(0, 0),
						new System.Windows.Size(glowTextBitmap.Width, glowTextBitmap.Height)));

				TextEffectDelegate textEffect;
				switch (PhotoIndicatorEffect)
				{
					case TextTransitionEffect.SCROLL:
						textEffect = ScrollText;
						break;

					case TextTransitionEffect.FADEIN:
						textEffect = FadeText;
						break;

					case TextTransitionEffect.MARQUEE:
						textEffect = MarqueeText;
						break;

					default:
						textEffect = NoEffectText;
						break;
				}

				// l carries the text brush and sits as the content of the outer _photoIndicator
				// label.
				Label l = new Label();
				_photoIndicator = new Label();
				// Portrait layout paints the visual as a plain brush, without an effect, and the
				// outer label is 800 tall and, outside Mode4, 480 wide.
				if (LayoutAngle == "90")
				{
					l.Background = new VisualBrush(visual);
					l.Width = textBitmap.Width;
					l.Height = textBitmap.Height;
					l.Padding = new Thickness(0, 0, 0, 0);
					if (DisplayMode != LayoutStyle.Mode4)
						_photoIndicator.Width = 480;
					_photoIndicator.Height = 800;
				}
				else
				{
					l.Width = lines[0].Width;
					// The visible window is linesShown lines of the first line's height. For
					// example, 3 lines of 40 gives 120, and the effect brush scrolls, fades or
					// marquees through the lines within that window.
					l.Height = linesShown * lines[0].Height;
					l.Padding = new Thickness(0, 0, 0, 0);
					// The effect delegate receives the line rectangles, the source visual, timing
					// and repeat settings, and the controllers dictionary for its clocks, and
					// returns the brush to show.
					l.Background = textEffect(lines, visual, PhotoIndicatorDurationPerLine, linesShown,
						PhotoIndicatorRepeatBehavior, _photoIndicatorAnimControllers);
					_photoIndicator.Width = Math.Min(maxSize.Width, lines[0].Width);
					_photoIndicator.Height = Math.Min(maxSize.Height, linesShown * lines[0].Height);
					_photoIndicator.Width = 800;
					_photoIndicator.Height = 480;
				}
				_photoIndicator.Content = l;
			}
			finally
			{
				if (glowTextBitmap != null)
				{
					glowTextBitmap.Dispose();
				}
			}
			// The source text bitmap is released last, after the glow bitmap derived from it.
			textBitmap.Dispose();
		}
		/// <summary>
		/// Rebuilds _resource from the Resource* settings in the same way as the photo indicator.
		/// The differences are that alignment is always Near, Mode4 draws the text without glow,
		/// and the landscape container size is clamped to the output size.
		/// </summary>
		private void _LoadResource()
		{
			FinishResourceTransition();
			System.Drawing.Size maxSize = new System.Drawing.Size(
				Convert.ToInt32(OutputSize.Width),
				Convert.ToInt32(OutputSize.Height));
			List<RectangleF> lines = null;
			Bitmap textBitmap = null;
			RectangleF lineRect;
			switch (ResourceEffect)
			{
				case TextTransitionEffect.MARQUEE:
					textBitmap = Text2CascadedBitmap(ResourceText, maxSize, ResourceFont,
						ResourceColor, System.Drawing.Color.Transparent, StringAlignment.Near, out lines);
					break;

				case TextTransitionEffect.NONE:
					textBitmap = Text2Bitmap(ResourceText, ResourceSize, ResourceFont,
						ResourceColor, System.Drawing.Color.Transparent, StringAlignment.Near);
					lineRect = new RectangleF(0, 0, ResourceSize.Width, ResourceSize.Height);
					lines = new List<RectangleF>();
					lines.Add(lineRect);
					if (LayoutAngle == "90")
						try
						{
							textBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
						}
						catch (Exception)
						{
							return;
						}
					break;

				default:
					textBitmap = Text2Bitmap(ResourceText, maxSize, ResourceFont,
						ResourceColor, System.Drawing.Color.Transparent, StringAlignment.Near, out lines);
					break;
			}

			if (textBitmap == null)
				return;
			Bitmap glowTextBitmap = ApplyOuterGlowEffect(textBitmap, ResourceGlowColor, LayoutAngle);

			try
			{
				if (glowTextBitmap == null)
					return;

				// -1 again means all lines; otherwise the setting fixes how many lines show at
				// once.
				int linesShown = (ResourceLinesShownOnce == -1 ? lines.Count : ResourceLinesShownOnce);
				DrawingVisual visual = new DrawingVisual();
				// In Mode4 the plain text bitmap is drawn, although a glow bitmap must still have
				// been produced for the code to get this far.
				using (DrawingContext dc = visual.RenderOpen())
					if (DisplayMode == LayoutStyle.Mode4)
						dc.DrawImage(Bitmap2BitmapSource(textBitmap), new Rect(new System.Windows.Point(0, 0),
							new System.Windows.Size(textBitmap.Width, textBitmap.Height)));
					else
						dc.DrawImage(Bitmap2BitmapSource(glowTextBitmap), new Rect(new System.Windows.Point(0, 0),
							new System.Windows.Size(glowTextBitmap.Width, glowTextBitmap.Height)));

				TextEffectDelegate textEffect;
				switch (ResourceEffect)
				{
					case TextTransitionEffect.SCROLL:
						textEffect = ScrollText;
						break;

					case TextTransitionEffect.FADEIN:
						textEffect = FadeText;
						break;

					case TextTransitionEffect.MARQUEE:
						textEffect = MarqueeText;
						break;

					default:
						textEffect = NoEffectText;
						break;
				}

				Label l = new Label();
				_resource = new Label();
				if (LayoutAngle == "90")
				{
					l.Background = new VisualBrush(visual);
					l.Width = textBitmap.Width;
					l.Height = textBitmap.Height;
					l.Padding = new Thickness(0, 0, 0, 0);
					if (DisplayMode != LayoutStyle.Mode4)
						_resource.Width = 480;
					_resource.Height = 800;
				}
				else
				{
					l.Width = lines[0].Width;
					l.Height = linesShown * lines[0].Height;
					l.Padding = new Thickness(0, 0, 0, 0);
					l.Background = textEffect(lines, visual, ResourceDurationPerLine, linesShown,
						ResourceRepeatBehavior, _resourceAnimControllers);
					// The container never exceeds the output area. A 950-wide line on an 800-wide
					// output gives a width of 800, while narrower text keeps its own width.
					_resource.Width = Math.Min(maxSize.Width, lines[0].Width);
					_resource.Height = Math.Min(maxSize.Height, linesShown * lines[0].Height);
				}
				_resource.Content = l;
			}
			finally
			{
				if (glowTextBitmap != null)
				{
					glowTextBitmap.Dispose();
				}
			}
			textBitmap.Dispose();
		}
		#endregion
	}
}
