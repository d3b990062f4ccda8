/*
 * Builds cube-turn transitions from a previous image to a current one inside a Grid. Each of the
 * three methods textures the two images onto two adjacent faces of a box in a Viewport3D and swaps
 * that viewport into the grid in place of the images. It then runs two clocks over the same
 * duration: one turns the box 90 degrees about the x or y axis, and the other pulls the camera
 * back and returns it. The caller's dictionary holds each running clock's ClockController until
 * that clock completes. Each completion calls ImageModule.ProcessFIN with
 * ImageModule.Callbacktrans, so one transition makes two such calls, and the camera clock's
 * completion also puts currentImage back into the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        #region real effect

        /// <summary>
        /// Real effect of bending a cube
        /// </summary>
        private static void BeginCubeVerticallyClock(
            Grid grid, Image prevImage, Image currentImage, double duration,
            Dictionary<Animatable, ClockController> animControllers)
        {
            //以下为构造立体模型的代码
            //此处代码为简单的底图的旋转90度
            #region
            var halfWidth = grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            // The mesh is sized in units of the grid's larger side, so the longer face edge spans
            // 1 and the shorter is scaled by aspect ratio; for an 800x600 grid, halfWidth is 0.5 and
            // halfHeight is 0.375.
            var halfHeight = grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var halfDepth = halfHeight;
            // Each image is later measured and arranged at 96 times the grid's render size, which
            // is 76800x57600 for an 800x600 grid.
            var renderSize = new Size(grid.RenderSize.Width * 96, grid.RenderSize.Height * 96);
            var animForFlip = new DoubleAnimationUsingKeyFrames();
            var animForCamera = new Point3DAnimationUsingKeyFrames();
            // The turn starts at 0 degrees about the x axis. animForFlip drives this Angle, and
            // because the group's RotateTransform3D wraps this same instance, both faces turn
            // together.
            var axisAngleRotation3D = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);
            // The camera looks down -z from z = 0.8 with y up and a 90 degree field of view. The
            // camera clock ends back at 0.8, so the last frame of the animation matches the first.
            var camera = new PerspectiveCamera(
                new Point3D(0, 0, 0.8),
                new Vector3D(0, 0, -1),
                new Vector3D(0, 1, 0), 90);
            var visual = new ModelVisual3D();
            visual.Content = new AmbientLight(Colors.Transparent);
            var meshGeometry3D = new MeshGeometry3D();
            // The front face sits at z = halfDepth; here halfDepth equals halfHeight, so for a vertical turn
            // the cube depth matches the face's vertical extent and the second face can meet it at
            // a right angle along the bottom edge.
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, halfDepth));
            // The six vertices make two triangles split along the top-left to bottom-right
            // diagonal. Each triangle is listed counterclockwise as seen from +z, so its front
            // side faces the camera.
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, halfHeight, halfDepth));
            // Texture coordinates pair one-to-one with the six positions. Image corner (0,0) maps
            // to the face's top-left and (1,1) to its bottom-right, so the image appears upright.
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 0));
            // Front and back materials each get their own VisualBrush of prevImage. With
            // BackMaterial set, the face is painted whichever side is toward the camera.
            var brush1 = new VisualBrush(prevImage);
            var brush2 = new VisualBrush(prevImage);
            var model1 = new GeometryModel3D();
            model1.Geometry = meshGeometry3D;
            model1.Material = new DiffuseMaterial(brush1);
            model1.BackMaterial = new DiffuseMaterial(brush2);
            // A fresh mesh is needed here, because model1 still references the first one and any
            // vertices added to it would change that face too.
            meshGeometry3D = new MeshGeometry3D();
            // The second face lies in the plane y = -halfHeight, joining the bottom edge of the front
            // face; rotating the group by -90 degrees about the x axis brings this face round to
            // face the camera.
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, halfDepth));
            // The texture's top edge is the edge this face shares with the front face. Turning by
            // -90 degrees about x maps (y, z) to (z, -y), so (-halfWidth, -halfHeight, halfDepth)
            // lands at (-halfWidth, halfDepth, halfHeight). That is the front face's top-left
            // corner, because halfDepth equals halfHeight.
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, -halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, -halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, -halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 0));
            // The brush variables are reused for currentImage; model1 keeps the materials it was
            // given from the earlier brushes.
            brush1 = new VisualBrush(currentImage);
            brush2 = new VisualBrush(currentImage);
            var model2 = new GeometryModel3D();
            model2.Geometry = meshGeometry3D;
            model2.Material = new DiffuseMaterial(brush1);
            model2.BackMaterial = new DiffuseMaterial(brush2);
            var group = new Model3DGroup();
            group.Children.Add(model1);
            group.Children.Add(model2);
            // One RotateTransform3D on the whole group moves both faces as a single body around
            // the origin, which is the box's centre.
            group.Transform = new RotateTransform3D(axisAngleRotation3D);
            var modelVisual = new ModelVisual3D();
            modelVisual.Content = group;
            var viewPort = new Viewport3D();
            viewPort.Camera = camera;
            viewPort.Children.Add(visual);
            viewPort.Children.Add(modelVisual);
            // The viewport takes the grid's render size, so the 3D scene covers the area the
            // images occupied in the grid.
            viewPort.Width = grid.RenderSize.Width;
            viewPort.Height = grid.RenderSize.Height;
            #endregion//构造模型完毕
            //动画部分
            #region
            animForFlip.FillBehavior = FillBehavior.Stop;
            
            // The angle holds at 0 for the first 10 percent of duration, moves linearly to -90 by
            // 90 percent, then holds. For a duration of 2 seconds it stays at 0 until 0.2 s, is
            // -45 at 1 s and reaches -90 at 1.8 s.
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.1))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(-90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.9))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(-90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            // When the turn clock completes, its controller entry is dropped and ProcessFIN runs.
            // This is one of the two ProcessFIN calls each transition makes.
            animForFlip.Completed += (sender, e) =>
            {
                animControllers.Remove(animForFlip);
                ImageModule.ProcessFIN(ImageModule.Callbacktrans);
            };

            // The clock runs the key frames; its Controller is what the caller's dictionary
            // stores.
            var animClockFlip = animForFlip.CreateClock();

            animForCamera.FillBehavior = FillBehavior.Stop;
            // The camera moves from its base z of 0.8 out to 1 at half duration, then back. At
            // that moment the turn is at -45 degrees and the shared edge is nearest the camera.
            // For an 800x600 grid that edge is at z = 0.375 × √2 ≈ 0.53, which leaves it 0.47 from
            // the camera rather than 0.27.
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 1), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration / 2))));
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 0.8), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            // Once the camera clock completes, the viewport leaves the grid and currentImage goes
            // back in. prevImage is not re-added.
            animForCamera.Completed += (sender, e) =>
            {
                grid.Children.Remove(viewPort);
                grid.Children.Add(currentImage);
                animControllers.Remove(animForCamera);
                ImageModule.ProcessFIN(ImageModule.Callbacktrans);
            };

            var animClockCamera = animForCamera.CreateClock();

            // The layout pass runs while both images are still in the grid. It gives them an
            // arranged size at renderSize, and the VisualBrushes keep painting from them after
            // they are removed.
            prevImage.Measure(renderSize);
            prevImage.Arrange(new Rect(renderSize));
            prevImage.UpdateLayout();
            currentImage.Measure(renderSize);
            currentImage.Arrange(new Rect(renderSize));
            currentImage.UpdateLayout();

            // The viewport is added before the images are removed, so the grid always holds one or
            // the other.
            grid.Children.Add(viewPort);
            grid.Children.Remove(prevImage);
            grid.Children.Remove(currentImage);
            
            // Each controller is registered right after its clock is applied, keyed by the
            // animation whose Completed handler removes it. These animations are new objects on
            // every call, so Dictionary.Add never meets a repeated key from here.
            camera.ApplyAnimationClock(ProjectionCamera.PositionProperty, animClockCamera);
            animControllers.Add(animForCamera, animClockCamera.Controller);
            axisAngleRotation3D.ApplyAnimationClock(AxisAngleRotation3D.AngleProperty, animClockFlip);
            animControllers.Add(animForFlip, animClockFlip.Controller);
            #endregion
        }

        /// <summary>
        /// Real effect of turning horizontally (counter-clock)
        /// </summary>
        private static void BeginCubeHorizontallyCounterClock(
            Grid grid, Image prevImage, Image currentImage, double duration,
            Dictionary<Animatable, ClockController> animControllers)
        {
            // The half sizes are scaled by aspect ratio as in the vertical turn. The grid must
            // already be laid out: a 0x0 RenderSize gives 0/0, and both half sizes become NaN.
            var halfWidth = grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var halfHeight = grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            // For horizontal turns halfDepth equals halfWidth, so the cube depth matches the face's
            // horizontal extent and the side face can meet the front face at a right angle.
            var halfDepth = halfWidth;
            var renderSize = new Size(grid.RenderSize.Width * 96, grid.RenderSize.Height * 96);
            var animForFlip = new DoubleAnimationUsingKeyFrames();
            var animForCamera = new Point3DAnimationUsingKeyFrames();
            // The rotation here is about the y axis, so the box turns sideways instead of rolling
            // up or down.
            var axisAngleRotation3D = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
            // The camera starts at z = 1. For an 800x600 grid the front face is at z = 0.5, which
            // puts it 0.5 away. A 90 degree field of view then spans 2 × 0.5 = 1.0 across, the
            // face's full width.
            var camera = new PerspectiveCamera(
                new Point3D(0, 0, 1),
                new Vector3D(0, 0, -1),
                new Vector3D(0, 1, 0), 90);
            var visual = new ModelVisual3D();
            visual.Content = new AmbientLight(Colors.Transparent);
            var meshGeometry3D = new MeshGeometry3D();
            // The front face is built exactly as in the vertical turn and carries prevImage.
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, halfHeight, halfDepth));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 0));
            var brush1 = new VisualBrush(prevImage);
            var brush2 = new VisualBrush(prevImage);
            var model1 = new GeometryModel3D();
            model1.Geometry = meshGeometry3D;
            model1.Material = new DiffuseMaterial(brush1);
            model1.BackMaterial = new DiffuseMaterial(brush2);
            meshGeometry3D = new MeshGeometry3D();
            // The second face lies in the plane x = halfDepth, joining the right edge of the front
            // face; a -90 degree turn about y brings it round to face the camera.
            meshGeometry3D.Positions.Add(new Point3D(halfDepth, halfHeight, halfWidth));
            // Texture corner (0,0) sits at (halfDepth, halfHeight, halfWidth), on the front face's
            // right edge. Turning -90 degrees about y maps (x, z) to (-z, x), so that corner lands
            // at (-halfWidth, halfHeight, halfDepth), the front face's top-left. This face uses
            // halfWidth for z and halfDepth for x; the two are equal here.
            meshGeometry3D.Positions.Add(new Point3D(halfDepth, -halfHeight, halfWidth));
            meshGeometry3D.Positions.Add(new Point3D(halfDepth, -halfHeight, -halfWidth));
            meshGeometry3D.Positions.Add(new Point3D(halfDepth, halfHeight, halfWidth));
            meshGeometry3D.Positions.Add(new Point3D(halfDepth, -halfHeight, -halfWidth));
            meshGeometry3D.Positions.Add(new Point3D(halfDepth, halfHeight, -halfWidth));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 0));
            // The brushes are reused for currentImage, giving the right-hand face its own front
            // and back materials.
            brush1 = new VisualBrush(currentImage);
            brush2 = new VisualBrush(currentImage);
            var model2 = new GeometryModel3D();
            model2.Geometry = meshGeometry3D;
            model2.Material = new DiffuseMaterial(brush1);
            model2.BackMaterial = new DiffuseMaterial(brush2);
            var group = new Model3DGroup();
            group.Children.Add(model1);
            group.Children.Add(model2);
            group.Transform = new RotateTransform3D(axisAngleRotation3D);
            var modelVisual = new ModelVisual3D();
            modelVisual.Content = group;
            var viewPort = new Viewport3D();
            viewPort.Camera = camera;
            viewPort.Children.Add(visual);
            viewPort.Children.Add(modelVisual);
            viewPort.Width = grid.RenderSize.Width;
            viewPort.Height = grid.RenderSize.Height;
            animForFlip.FillBehavior = FillBehavior.Stop;

            // The angle holds at 0 for the first 10 percent of duration, turns linearly to -90 by
            // 90 percent, then holds. For a 2 second duration it is -45 at 1 s.
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.1))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(-90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.9))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(-90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            // Completing the turn drops its controller and makes one of this transition's two
            // ProcessFIN calls.
            animForFlip.Completed += (sender, e) =>
            {
                animControllers.Remove(animForFlip);
                ImageModule.ProcessFIN(ImageModule.Callbacktrans);
            };

            var animClockFlip = animForFlip.CreateClock();

            animForCamera.FillBehavior = FillBehavior.Stop;
            // The camera pulls out from 1 to 1.3 at half duration and returns to 1. For an 800x600
            // grid, the shared vertical edge at -45 degrees sits at z = 0.5 × √2 ≈ 0.71. That
            // leaves it 0.59 from the camera rather than 0.29.
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 1.3), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration / 2))));
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 1), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            // Once the camera clock completes, the viewport is replaced by currentImage, and the
            // second ProcessFIN call is made.
            animForCamera.Completed += (sender, e) =>
            {
                grid.Children.Remove(viewPort);
                grid.Children.Add(currentImage);
                animControllers.Remove(animForCamera);
                ImageModule.ProcessFIN(ImageModule.Callbacktrans);
            };

            var animClockCamera = animForCamera.CreateClock();

            // Both images get an arranged size at 96 times the grid's size before leaving the
            // grid, so their VisualBrushes have laid-out content to paint.
            prevImage.Measure(renderSize);
            prevImage.Arrange(new Rect(renderSize));
            prevImage.UpdateLayout();
            currentImage.Measure(renderSize);
            currentImage.Arrange(new Rect(renderSize));
            currentImage.UpdateLayout();

            // Adding the viewport before removing the images keeps the grid from being empty
            // between the two steps.
            grid.Children.Add(viewPort);
            grid.Children.Remove(prevImage);
            grid.Children.Remove(currentImage);

            // Both clocks are applied back to back over the same duration, and each controller is
            // stored under its newly created animation.
            camera.ApplyAnimationClock(ProjectionCamera.PositionProperty, animClockCamera);
            animControllers.Add(animForCamera, animClockCamera.Controller);
            axisAngleRotation3D.ApplyAnimationClock(AxisAngleRotation3D.AngleProperty, animClockFlip);
            animControllers.Add(animForFlip, animClockFlip.Controller);
        }

        /// <summary>
        /// Mirrors the counterclockwise turn. The second face is on the front face's left edge and
        /// the box turns to +90 degrees about y, so prevImage leaves to the right instead of the
        /// left. The camera path, clean-up and the two ProcessFIN calls match the other variants.
        /// </summary>
        private static void BeginCubeHorizontallyClock(
            Grid grid, Image prevImage, Image currentImage, double duration,
            Dictionary<Animatable, ClockController> animControllers)
        {
            var halfWidth = grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var halfHeight = grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var halfDepth = halfWidth;
            var renderSize = new Size(grid.RenderSize.Width * 96, grid.RenderSize.Height * 96);
            var animForFlip = new DoubleAnimationUsingKeyFrames();
            var animForCamera = new Point3DAnimationUsingKeyFrames();
            var axisAngleRotation3D = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
            var camera = new PerspectiveCamera(
                new Point3D(0, 0, 1),
                new Vector3D(0, 0, -1),
                new Vector3D(0, 1, 0), 90);
            var visual = new ModelVisual3D();
            visual.Content = new AmbientLight(Colors.Transparent);
            var meshGeometry3D = new MeshGeometry3D();
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(halfWidth, halfHeight, halfDepth));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 0));
            var brush1 = new VisualBrush(prevImage);
            var brush2 = new VisualBrush(prevImage);
            var model1 = new GeometryModel3D();
            model1.Geometry = meshGeometry3D;
            model1.Material = new DiffuseMaterial(brush1);
            model1.BackMaterial = new DiffuseMaterial(brush2);
            meshGeometry3D = new MeshGeometry3D();
            // The second face lies in the plane x = -halfWidth, joining the left edge of the front
            // face; this is why this variant turns to +90 degrees instead of -90.
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, -halfDepth));
            // Texture corner (0,0) is at (-halfWidth, halfHeight, -halfDepth). Turning +90 degrees
            // about y maps (x, z) to (z, -x), sending that corner to (-halfDepth, halfHeight,
            // halfWidth). That is the front face's top-left, since halfDepth equals halfWidth.
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, -halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, -halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, -halfHeight, halfDepth));
            meshGeometry3D.Positions.Add(new Point3D(-halfWidth, halfHeight, halfDepth));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(0, 0));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 1));
            meshGeometry3D.TextureCoordinates.Add(new Point(1, 0));
            brush1 = new VisualBrush(currentImage);
            brush2 = new VisualBrush(currentImage);
            var model2 = new GeometryModel3D();
            model2.Geometry = meshGeometry3D;
            model2.Material = new DiffuseMaterial(brush1);
            model2.BackMaterial = new DiffuseMaterial(brush2);
            var group = new Model3DGroup();
            group.Children.Add(model1);
            group.Children.Add(model2);
            group.Transform = new RotateTransform3D(axisAngleRotation3D);
            var modelVisual = new ModelVisual3D();
            modelVisual.Content = group;
            var viewPort = new Viewport3D();
            viewPort.Camera = camera;
            viewPort.Children.Add(visual);
            viewPort.Children.Add(modelVisual);
            viewPort.Width = grid.RenderSize.Width;
            viewPort.Height = grid.RenderSize.Height;
            animForFlip.FillBehavior = FillBehavior.Stop;

            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.1))));
            // The timing is the same as the other turns, but the angle ends at +90 degrees and
            // passes +45 at half duration.
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.9))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            animForFlip.Completed += (sender, e) =>
            {
                animControllers.Remove(animForFlip);
                ImageModule.ProcessFIN(ImageModule.Callbacktrans);
            };

            var animClockFlip = animForFlip.CreateClock();

            animForCamera.FillBehavior = FillBehavior.Stop;
            // The camera pull-back is the same as in the counterclockwise turn: out to 1.3 at half
            // duration, when the nearest edge is closest, then back to 1.
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 1.3), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration / 2))));
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 1), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            // The camera clock's completion swaps the viewport for currentImage, releases its
            // controller and makes the second ProcessFIN call.
            animForCamera.Completed += (sender, e) =>
            {
                grid.Children.Remove(viewPort);
                grid.Children.Add(currentImage);
                animControllers.Remove(animForCamera);
                ImageModule.ProcessFIN(ImageModule.Callbacktrans);
            };

            var animClockCamera = animForCamera.CreateClock();

            // The images are laid out at renderSize while still in the grid, so the VisualBrushes
            // have sized content once the images are removed.
            prevImage.Measure(renderSize);
            prevImage.Arrange(new Rect(renderSize));
            prevImage.UpdateLayout();
            currentImage.Measure(renderSize);
            currentImage.Arrange(new Rect(renderSize));
            currentImage.UpdateLayout();

            grid.Children.Add(viewPort);
            grid.Children.Remove(prevImage);
            grid.Children.Remove(currentImage);

            // The controllers are stored under fresh animation keys, so the caller can pause or
            // stop either clock until its Completed handler removes the entry.
            camera.ApplyAnimationClock(ProjectionCamera.PositionProperty, animClockCamera);
            animControllers.Add(animForCamera, animClockCamera.Controller);
            axisAngleRotation3D.ApplyAnimationClock(AxisAngleRotation3D.AngleProperty, animClockFlip);
            animControllers.Add(animForFlip, animClockFlip.Controller);
        }

        #endregion
    }
}
