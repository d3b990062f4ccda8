/*
 * Builds three WPF 3D transitions that carry a grid from a previous image to a current image: a
 * staggered tile flip, a single-plane flip and a two-face cube roll. Each method sizes its
 * geometry from the grid's render size, paints prevImage and currentImage onto meshes through
 * VisualBrushes, and puts a Viewport3D into the grid in place of both images. It then attaches
 * animation clocks and registers each animation with its ClockController in the caller's
 * animControllers dictionary. Every Completed handler removes its own entry and calls
 * ProcessFIN(Callbacktrans). The handler that ends a transition swaps the viewport back out for
 * currentImage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Drawing.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace DigitalFrame.ImageModule {
    public partial class ImageModule:Control {

        #region transitions
        /// <summary>
        /// Splits the frame into a 3 by 5 grid of tiles. Each tile turns 180 degrees about its own
        /// centre, in a wave that starts at the top-left tile and runs to the bottom-right one. All
        /// tiles share one axis direction, picked at random for each call.
        /// </summary>
        private static void BeginFlipTiles(Grid grid, Image prevImage,  Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers) { 
            var rows = 3; var columns = 5;

            // Scales the rectangle so its longer side spans 1 unit (half-extent 0.5). An 800x600
            // grid gives width 0.5 and height 0.375. With the camera 0.5 units away and a 90
            // degree field of view, a plane that is 1 unit wide just fills a landscape viewport.
            var height = grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) /2;
            var width = grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var Z = 0;
            // Size of one tile in model units. For 800x600 this is 1/5 = 0.2 wide and 0.75/3 =
            // 0.25 high.
            var tileX = width *2/ columns ;
            var tileY = height*2 / rows ;

            // Layout size used for both images below: the render size multiplied by 96, so 800x600
            // gives 76800x57600.
            var imageSize = new System.Windows.Size(grid.RenderSize.Width*96,(grid.RenderSize.Height*96));

            var camera = new PerspectiveCamera(
                new Point3D(0, 0, +0.5),
                new Vector3D(0, 0, -1),
                new Vector3D(0, 1, 0),
                90);

            var rotations = new AxisAngleRotation3D[rows, columns];
            var rotateAnimations = new DoubleAnimationUsingKeyFrames[rows, columns];
            var rotateAnimationClocks = new AnimationClock[rows, columns];
            var rnd = new Random();
            // Values 0 to 7 select one of the eight switch cases below, so one axis is used for
            // every tile of this transition.
            var rand = rnd.Next(0, 8);

            // The last tile (i=2, j=4) starts at 0.3*(2+4) = 1.8 seconds. The spin time left after
            // that is duration minus 1.8. For duration 4 each tile spins for 2.2 seconds, so the
            // last one reaches 180 degrees at exactly 4.0.
            var animationDuration = (duration - ((rows - 1) + (columns - 1)) * 0.3);

            #region viewport
            var imageViewPort = new ModelVisual3D();
            var ambientLightImage = new AmbientLight(Colors.Transparent);
            imageViewPort.Content = ambientLightImage;

            var imageGroup = new Model3DGroup();

            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < columns; j++) {
                    // a is the tile's top-left corner. Column j moves right from -width and row i
                    // moves down from +height, so tile (0,0) sits at the top-left of the frame.
                    var a = new Point3D(-width + j * tileX, height - i * tileY, Z);
                    var center = new Point3D(a.X + tileX / 2, a.Y - tileY / 2, a.Z);
                    var plane = new MeshGeometry3D();

                    // Two triangles, (top-left, bottom-left, bottom-right) and (top-left,
                    // bottom-right, top-right). Both wind counter-clockwise as seen from +Z, so
                    // the front face points at the camera.
                    plane.Positions.Add(a);
                    plane.Positions.Add(new Point3D(a.X, a.Y - tileY, a.Z));
                    plane.Positions.Add(new Point3D(a.X + tileX, a.Y - tileY, a.Z));

                    plane.Positions.Add(a);
                    plane.Positions.Add(new Point3D(a.X + tileX, a.Y - tileY, a.Z));
                    plane.Positions.Add(new Point3D(a.X + tileX, a.Y, a.Z));

                    // Texture coordinates follow the same vertex order, so brush point (0,0) lands
                    // on the top-left corner and (1,1) on the bottom-right.
                    plane.TextureCoordinates.Add(new Point(0, 0));
                    plane.TextureCoordinates.Add(new Point(0, 1));
                    plane.TextureCoordinates.Add(new Point(1, 1));

                    plane.TextureCoordinates.Add(new Point(0, 0));
                    plane.TextureCoordinates.Add(new Point(1, 1));
                    plane.TextureCoordinates.Add(new Point(1, 0));

                    // The front face shows prevImage, which is what the viewer sees before the
                    // tile turns. The back face shows currentImage and comes into view after the
                    // 180 degree turn.
                    var backMaterial = new VisualBrush(prevImage);                  
                    // The Viewbox is relative to the image bounds and crops the slice that belongs
                    // to this tile. Tile i=1, j=2 takes (0.4, 0.333, 0.2, 0.333), so the tiles
                    // together rebuild the whole picture.
                    backMaterial.Viewbox = new System.Windows.Rect((double)j / columns, (double)i / rows, 1.0 / columns, 1.0 / rows);
                 
                    var matImage = new VisualBrush(currentImage);                   
                    var imageTransform = new TransformGroup();
                    matImage.Viewbox = new Rect((double)j / columns, (double)i / rows, 1.0 / columns, 1.0 / rows);

                    // Each case pairs a rotation axis with a brush transform for the back face.
                    // Seen from the front, that face would otherwise show mirrored once it has
                    // turned to the camera.
                    switch (rand) {
                        #region left|right
                        // Cases 0 and 1 turn about the vertical axis in opposite directions.
                        // Turning about Y mirrors the back face left to right, so the brush is
                        // flipped horizontally about its centre.
                        case 0:
                            imageTransform.Children.Add(new ScaleTransform(-1, 1, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
                            break;
                        case 1:
                            imageTransform.Children.Add(new ScaleTransform(-1, 1, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(0, -1, 0), 0);
                            break;
                        // Cases 2 and 3 turn about the horizontal axis, so the back face is
                        // flipped top to bottom instead.
                        case 2:
                            imageTransform.Children.Add(new ScaleTransform(1, -1, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);
                            break;
                        case 3:
                            imageTransform.Children.Add(new ScaleTransform(1, -1, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(-1, 0, 0), 0);
                            break;
                        #endregion
                        #region travelling
                        // Cases 4 to 7 turn about a diagonal axis in the XY plane. A 180 degree
                        // turn about a diagonal swaps the face's horizontal and vertical
                        // directions, so a mirror is combined with a 90 degree turn of the brush.
                        case 4:
                            imageTransform.Children.Add(new ScaleTransform(-1, 1, 0.5, 0.5));
                            imageTransform.Children.Add(new RotateTransform(90, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(1, 1, 0), 0);
                            break;
                        case 5:
                            imageTransform.Children.Add(new ScaleTransform(-1, 1, 0.5, 0.5));
                            imageTransform.Children.Add(new RotateTransform(90, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(-1, -1, 0), 0);
                            break;
                        case 6:
                            imageTransform.Children.Add(new ScaleTransform(1, -1, 0.5, 0.5));
                            imageTransform.Children.Add(new RotateTransform(90, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(-1, 1, 0), 0);
                            break;
                        case 7:
                            imageTransform.Children.Add(new ScaleTransform(1, -1, 0.5, 0.5));
                            imageTransform.Children.Add(new RotateTransform(90, 0.5, 0.5));
                            rotations[i, j] = new AxisAngleRotation3D(new Vector3D(1, -1, 0), 0);
                            break;
                        #endregion
                    }

                    // RelativeTransform works in the brush's 0..1 space. The centre (0.5, 0.5)
                    // given to the transforms above is therefore the middle of the tile's slice.
                    matImage.RelativeTransform = imageTransform;

                    // Each tile turns about its own centre, not the origin. That lets all fifteen
                    // tiles flip in place without leaving their slots.
                    var geometry = new GeometryModel3D(plane,
                                                       new DiffuseMaterial(backMaterial)) {
                                                           BackMaterial = new DiffuseMaterial(matImage),
                                                           Transform = new RotateTransform3D(rotations[i, j], center)
                                                       };

                    imageGroup.Children.Add(geometry);
                }
            }

            var visual = new ModelVisual3D();
            visual.Content = imageGroup;

            // The viewport takes the grid's full render size so the 3D scene covers the area the
            // images occupied.
            var viewPort = new Viewport3D() {
                Camera = camera
            };
            viewPort.Children.Add(imageViewPort);
            viewPort.Children.Add(visual);
            viewPort.Width = grid.RenderSize.Width;
            viewPort.Height = grid.RenderSize.Height;

            #region animation
            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < columns; j++) {
                    var anim = new DoubleAnimationUsingKeyFrames() { FillBehavior = FillBehavior.Stop };
                    // Holding 0 up to 0.3*(i+j) seconds creates the diagonal wave: tile (0,0)
                    // starts at once and tile (1,2) waits 0.9 seconds. Tiles on the same
                    // anti-diagonal start together.
                    anim.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3 * (i + j)))));
                    anim.KeyFrames.Add(new LinearDoubleKeyFrame(180, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3 * (i + j) + animationDuration))));
                    // The final key holds 180 until the full duration, so every tile's clock ends
                    // at the same moment. FillBehavior.Stop then returns the angle to its base
                    // value of 0.
                    anim.KeyFrames.Add(new LinearDoubleKeyFrame(180, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
                    anim.Completed += (sender, e) => {
                        // Only the handler that finds a single entry left in animControllers swaps
                        // the viewport out for currentImage. With the fifteen tiles as the only
                        // entries, this is the last tile to complete.
                        if (animControllers.Count == 1) {
                            grid.Children.Add(currentImage);
                            grid.Children.Remove(viewPort);
                        } 
                        animControllers.Remove(anim);
                        ProcessFIN(Callbacktrans);
                    };
                    // Clocks are created now but attached only after the viewport is in the grid.
                    // They are stored per tile so the final loop can pair each clock with its
                    // rotation.
                    rotateAnimationClocks[i, j] = anim.CreateClock();
                    rotateAnimations[i, j] = anim;
                }
            }
            #endregion

            // Lays both images out at imageSize before they are removed from the grid. The
            // VisualBrushes draw from these elements while they are outside the grid's layout.
            prevImage.Measure(imageSize);
            prevImage.Arrange(new System.Windows.Rect(imageSize));
            prevImage.UpdateLayout();

            currentImage.Measure(imageSize);
            currentImage.Arrange(new System.Windows.Rect(imageSize));
            currentImage.UpdateLayout();

            // The viewport is added before the images are removed, so the grid always has a child
            // showing the picture.
            grid.Children.Add(viewPort);
            grid.Children.Remove(currentImage);
            grid.Children.Remove(prevImage);
            #endregion

            // Attaching each clock starts that tile's animation. Its controller is registered
            // under the animation object, which is the key the Completed handler removes.
            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < columns; j++) {
                    rotations[i, j].ApplyAnimationClock(AxisAngleRotation3D.AngleProperty, rotateAnimationClocks[i, j]);
                    animControllers.Add(rotateAnimations[i, j], rotateAnimationClocks[i, j].Controller);
                }
            }
        }

        /// <summary>
        /// Turns the whole frame once about the vertical axis, showing prevImage on the front and
        /// currentImage on the back. The camera pulls back and returns while the plane turns.
        /// </summary>
        private static void BeginFlip(Grid grid, Image prevImage,  Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers) {
            var height = grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var width = grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var Z = 0;
            var imageSize = new System.Windows.Size(grid.RenderSize.Width * 96, (grid.RenderSize.Height * 96));

            #region viewport
            var camera = new PerspectiveCamera(
                new Point3D(0, 0, +0.5),
                new Vector3D(0, 0, -1),
                new Vector3D(0, 1, 0),
                90);

            // A rotation about the origin with angle 0 at the start. Its Angle property is the
            // target of the flip animation.
            var rotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);

            var imageViewPort = new ModelVisual3D();
            var ambientLightImage = new AmbientLight(Colors.Transparent);
            imageViewPort.Content = ambientLightImage;

            var plane = new MeshGeometry3D();

            // The same two-triangle rectangle as one tile, but it spans the full -width..width by
            // -height..height frame.
            plane.Positions.Add(new Point3D(-width, height, Z));
            plane.Positions.Add(new Point3D(-width, -height, Z));
            plane.Positions.Add(new Point3D(width, -height, Z));

            plane.Positions.Add(new Point3D(-width, height, Z));
            plane.Positions.Add(new Point3D(width, -height, Z));
            plane.Positions.Add(new Point3D(width, height, Z));

            plane.TextureCoordinates.Add(new Point(0, 0));
            plane.TextureCoordinates.Add(new Point(0, 1));
            plane.TextureCoordinates.Add(new Point(1, 1));

            plane.TextureCoordinates.Add(new Point(0, 0));
            plane.TextureCoordinates.Add(new Point(1, 1));
            plane.TextureCoordinates.Add(new Point(1, 0));

            var backMaterial = new VisualBrush(prevImage);

            var visualBrush = new VisualBrush(currentImage);
            // The back-face brush is mirrored horizontally. After a 180 degree turn about Y,
            // currentImage then reads the right way round from the camera.
            visualBrush.Transform = new ScaleTransform(-1, 1, 0.5, 0.5);
            var geometry = new GeometryModel3D() {
                Geometry = plane,
                Material = new DiffuseMaterial(backMaterial),
                BackMaterial = new DiffuseMaterial(visualBrush),
                Transform = new RotateTransform3D(rotation)
            };

            var visual = new ModelVisual3D();
            visual.Content = geometry;

            var viewPort = new Viewport3D() {
                Camera = camera
            };
            viewPort.Children.Add(imageViewPort);
            viewPort.Children.Add(visual);
            viewPort.Width = grid.RenderSize.Width;
            viewPort.Height = grid.RenderSize.Height;

            // The plane holds at 0 for the first 10% of duration, turns to 180 by 90%, then holds.
            // With duration 2, the turn runs from 0.2 to 1.8 seconds.
            var animForFlip = new DoubleAnimationUsingKeyFrames() { FillBehavior = FillBehavior.Stop };

            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.1))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(180, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.9))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(180, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            animForFlip.Completed += (sender, e) => {
                animControllers.Remove(animForFlip);
                ProcessFIN(Callbacktrans);
            };

            var rotationAnimClock = animForFlip.CreateClock();

            // While the plane turns, its edges swing out to z = +width, which is 0.5 for a
            // landscape frame, the camera's resting distance. The camera therefore moves from 0.5
            // back to 1.2 at the halfway point and returns to 0.5 at the end.
            var animForCamera = new Point3DAnimationUsingKeyFrames() { FillBehavior = FillBehavior.Stop };

            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 1.2), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration / 2))));
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 0.5), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            // The camera animation and the flip both end at duration. This handler is the one that
            // removes the viewport and puts currentImage back into the grid.
            animForCamera.Completed += (sender, e) => {
                grid.Children.Remove(viewPort); 
                grid.Children.Add(currentImage);
                animControllers.Remove(animForCamera);
                ProcessFIN(Callbacktrans);
            };
            
            var cameraAnimationClock = animForCamera.CreateClock();

            prevImage.Measure(imageSize);
            prevImage.Arrange(new System.Windows.Rect(imageSize));
            prevImage.UpdateLayout();

            currentImage.Measure(imageSize);
            currentImage.Arrange(new System.Windows.Rect(imageSize));
            currentImage.UpdateLayout();

            // The viewport is added before the images are removed, so the grid is never left
            // without content. The clocks start only after it is in place.
            grid.Children.Add(viewPort);
            grid.Children.Remove(currentImage);
            grid.Children.Remove(prevImage);
            #endregion

            // Registers both controllers in animControllers. Their Completed handlers each remove
            // their own entry and call ProcessFIN.
            camera.ApplyAnimationClock(ProjectionCamera.PositionProperty, cameraAnimationClock);
            animControllers.Add(animForCamera, cameraAnimationClock.Controller);
            rotation.ApplyAnimationClock(AxisAngleRotation3D.AngleProperty, rotationAnimClock);
            animControllers.Add(animForFlip, rotationAnimClock.Controller);           
        }

        /// <summary>
        /// Builds two faces of a box: prevImage on the front face and currentImage on the top face.
        /// The pair is turned 90 degrees about the X axis, so the top face rolls down into view.
        /// </summary>
        private static void BeginCubeVerticallyCounterClock(Grid grid, Image prevImage,  Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers) {
            var height = grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var width = grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height) / 2;
            var imageSize = new System.Windows.Size(grid.RenderSize.Width * 96, (grid.RenderSize.Height * 96));
            // Z equals the half-height. The front face therefore sits at z = +height, and the top
            // face spans z from -height to +height, meeting the front face along its top edge.
            var Z = height;
            
            var animForCamera = new Point3DAnimationUsingKeyFrames();
            var animForFlip = new DoubleAnimationUsingKeyFrames();

            // A positive 90 degree turn about +X maps a point (x, y, z) to (x, -z, y). The top
            // face's back edge (y = h, z = -h) moves to the top of the front plane, and the old
            // front face moves underneath.
            var rotation = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);

            var camera = new PerspectiveCamera(
                new Point3D(0, 0, 0.8),
                new Vector3D(0, 0, -1),
                new Vector3D(0, 1, 0),
                90);

            var imageViewPort = new ModelVisual3D();
            var ambientLightImage = new AmbientLight(Colors.Transparent);
            imageViewPort.Content = ambientLightImage;

            // Same vertex and texture order as the flat plane, placed at z = Z so it faces the
            // camera.
            var frontFaceMesh = new MeshGeometry3D();

            frontFaceMesh.Positions.Add(new Point3D(-width, height, Z));
            frontFaceMesh.Positions.Add(new Point3D(-width, -height, Z));
            frontFaceMesh.Positions.Add(new Point3D(width, -height, Z));

            frontFaceMesh.Positions.Add(new Point3D(-width, height, Z));
            frontFaceMesh.Positions.Add(new Point3D(width, -height, Z));
            frontFaceMesh.Positions.Add(new Point3D(width, height, Z));

            frontFaceMesh.TextureCoordinates.Add(new Point(0, 0));
            frontFaceMesh.TextureCoordinates.Add(new Point(0, 1));
            frontFaceMesh.TextureCoordinates.Add(new Point(1, 1));

            frontFaceMesh.TextureCoordinates.Add(new Point(0, 0));
            frontFaceMesh.TextureCoordinates.Add(new Point(1, 1));
            frontFaceMesh.TextureCoordinates.Add(new Point(1, 0));

            // Both sides of each face use the same unmirrored brush, because these faces are seen
            // only from their front while the cube turns.
            var frontMaterialForCube = new VisualBrush(prevImage);
            var backMaterialForCube = new VisualBrush(prevImage);

            GeometryModel3D cubeUp = new GeometryModel3D();

            cubeUp.Geometry = frontFaceMesh;
            cubeUp.Material = new DiffuseMaterial(frontMaterialForCube);
            cubeUp.BackMaterial = new DiffuseMaterial(backMaterialForCube);

            // Lies in the plane y = height. After the 90 degree turn, vertex (-width, height, -Z)
            // becomes the top-left corner and (-width, height, Z) the bottom-left. That matches
            // texture coordinates (0,0) and (0,1).
            var topFaceMesh = new MeshGeometry3D();

            topFaceMesh.Positions.Add(new Point3D(-width, height, -Z));
            topFaceMesh.Positions.Add(new Point3D(-width, height, Z));
            topFaceMesh.Positions.Add(new Point3D(width, height, Z));

            topFaceMesh.Positions.Add(new Point3D(-width, height, -Z));
            topFaceMesh.Positions.Add(new Point3D(width, height, Z));
            topFaceMesh.Positions.Add(new Point3D(width, height, -Z));

            topFaceMesh.TextureCoordinates.Add(new Point(0, 0));
            topFaceMesh.TextureCoordinates.Add(new Point(0, 1));
            topFaceMesh.TextureCoordinates.Add(new Point(1, 1));

            topFaceMesh.TextureCoordinates.Add(new Point(0, 0));
            topFaceMesh.TextureCoordinates.Add(new Point(1, 1));
            topFaceMesh.TextureCoordinates.Add(new Point(1, 0));

            var frontMaterialForCube1 = new VisualBrush(currentImage);
            var backMaterialForCube1 = new VisualBrush(currentImage);

            GeometryModel3D cubeDown = new GeometryModel3D();

            cubeDown.Geometry = topFaceMesh;
            cubeDown.Material = new DiffuseMaterial(frontMaterialForCube1);
            cubeDown.BackMaterial = new DiffuseMaterial(backMaterialForCube1);

            var group = new Model3DGroup();

            group.Children.Add(cubeUp);
            group.Children.Add(cubeDown);

            // The rotation is applied to the whole group, so both faces move together about the X
            // axis through the origin.
            group.Transform = new RotateTransform3D(rotation);

            var visual = new ModelVisual3D();
            visual.Content = group;

            var viewPort = new Viewport3D() {
                Camera = camera
            };
            viewPort.Children.Add(imageViewPort);
            viewPort.Children.Add(visual);
            viewPort.Width = grid.RenderSize.Width;
            viewPort.Height = grid.RenderSize.Height;

            animForFlip.FillBehavior = FillBehavior.Stop;
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.1))));
            // The roll stops at 90 degrees, which is just enough to bring the top face to the
            // front. It has the same 10% and 90% timing as the flip.
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * 0.9))));
            animForFlip.KeyFrames.Add(new LinearDoubleKeyFrame(90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            animForFlip.Completed += (sender, e) => {
                animControllers.Remove(animForFlip);
                ProcessFIN(Callbacktrans);
            };

            var rotationAnimClock = animForFlip.CreateClock();

            // The camera starts at 0.8 because the front face sits closer to it, at z = height. It
            // backs off to 1.0 at the midpoint and returns to 0.8 by the end.
            animForCamera.FillBehavior = FillBehavior.Stop;
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 1), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration / 2))));
            animForCamera.KeyFrames.Add(new LinearPoint3DKeyFrame(new Point3D(0, 0, 0.8), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
            // As in BeginFlip, the camera animation's completion swaps the viewport back out for
            // currentImage. The rotation's handler only removes its own entry and calls
            // ProcessFIN.
            animForCamera.Completed += (sender, e) => {
                grid.Children.Remove(viewPort);
                grid.Children.Add(currentImage);
                animControllers.Remove(animForCamera);
                ProcessFIN(Callbacktrans);
            };
            var cameraAnimationClock = animForCamera.CreateClock();

            prevImage.Measure(imageSize);
            prevImage.Arrange(new System.Windows.Rect(imageSize));
            prevImage.UpdateLayout();

            currentImage.Measure(imageSize);
            currentImage.Arrange(new System.Windows.Rect(imageSize));
            currentImage.UpdateLayout();

            // Same hand-over as the other transitions: the viewport is added, the images are
            // removed, then the camera and rotation clocks are attached and registered.
            grid.Children.Add(viewPort);
            grid.Children.Remove(prevImage);
            grid.Children.Remove(currentImage);
            camera.ApplyAnimationClock(ProjectionCamera.PositionProperty, cameraAnimationClock);
            animControllers.Add(animForCamera, cameraAnimationClock.Controller);
            rotation.ApplyAnimationClock(AxisAngleRotation3D.AngleProperty, rotationAnimClock);
            animControllers.Add(animForFlip, rotationAnimClock.Controller);            
        }      
    }
    #endregion
}
