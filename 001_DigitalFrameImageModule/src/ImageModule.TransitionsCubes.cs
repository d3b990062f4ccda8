/*
 * Builds a cube-flip transition from one image to the next. The grid's area is cut into 3 rows and
 * 5 columns of 3D cube segments. Each segment shows its slice of prevImage on the front face and
 * its slice of currentImage on one side face. Each segment turns -90 degrees about its own centre
 * until that side faces the camera. The animations are keyed in the shared animControllers
 * dictionary, and the handler that finds itself the last entry swaps the Viewport3D back out for
 * currentImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Ink;

namespace DigitalFrame.ImageModule
{
    public partial class ImageModule : Control
    {
        
        /// <summary>
        /// Despite their names, width counts rows (x moves down in Y) and height counts columns (y
        /// moves right in X). Every cube gets its own clock, registered under its animation in
        /// animControllers, whose Count drives the final swap.
        /// </summary>
        private static void BeginCubes(Grid grid, Image prevImage, Image currentImage, double duration, Dictionary<Animatable, ClockController> animControllers)
        {            
            int width = 3;
            int height = 5;
            
            // Sizes are normalised so the larger grid side spans 1 unit, centred on the origin.
            // For an 800×600 grid, cubeHalfWidth = 0.5 and cubeHalfHeight = 0.375. A 0×0 grid
            // gives 0/0, so every size below becomes NaN.
            double cubeHalfWidth = (grid.RenderSize.Width / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height)) / 2;
            double cubeHalfHeight = (grid.RenderSize.Height / Math.Max(grid.RenderSize.Width, grid.RenderSize.Height)) / 2;
            // Tracing 800×600: distance = 0.1, trueCubeWidth = 0.2, trueCubeHeight = 0.25 and
            // trueCubeDepth = 0.2. Depth always equals one column's width, so each cube runs from
            // z = -distance to z = +distance.
            double distance = (cubeHalfWidth / height);
            double trueCubeWidth = cubeHalfWidth * 2 / height;
            double trueCubeHeight = cubeHalfHeight * 2 / width;
            double trueCubeDepth = distance * 2;
            Size size = new Size(grid.RenderSize.Width * 96, grid.RenderSize.Height * 96);

            // Explanation for designations in comments: (X,Y,Z)
            DoubleAnimationUsingKeyFrames[,] rotationAnimation = new DoubleAnimationUsingKeyFrames[width, height];
            AnimationClock[,] clocks = new AnimationClock[width, height];
            AxisAngleRotation3D[,] rot3D = new AxisAngleRotation3D[width, height];
            // The camera sits 0.5 in front of the front plane (z = distance). A 90 degree
            // horizontal field of view then spans exactly 1 unit across that plane, which fills
            // the view when the grid is wider than tall.
            PerspectiveCamera camera = new PerspectiveCamera(new Point3D(0, 0, 0.5 + distance), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 90);
            
            ModelVisual3D visual1 = new ModelVisual3D();
            visual1.Content = new AmbientLight(Colors.Transparent);
            Model3DGroup group = new Model3DGroup();
            
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Model3DGroup cubeGroup = new Model3DGroup();
                    // Next we need to create a perfect horizontal plane, because cube segments always join onto the top or bottom of a cube.
                    Point3D cubeStart = new Point3D(-cubeHalfWidth + y * trueCubeWidth, cubeHalfHeight - x * trueCubeHeight, trueCubeDepth / 2);
                    // The pivot is the cube's centre, at z = 0, so each segment turns in place
                    // instead of swinging around a face edge.
                    Point3D cubePivot = new Point3D(cubeStart.X + trueCubeWidth / 2, cubeStart.Y - trueCubeHeight / 2, cubeStart.Z - trueCubeDepth / 2);
                   
                    // The front side
                    MeshGeometry3D triangleArea = new MeshGeometry3D();
                    // The front face is two triangles, (top-left, bottom-left, bottom-right) and
                    // (top-left, bottom-right, top-right). They wind counter-clockwise seen from
                    // +Z, so they face the camera.
                    triangleArea.Positions.Add(cubeStart);
                    triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                    triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                    triangleArea.Positions.Add(cubeStart);
                    triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                    triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y, cubeStart.Z));
                    triangleArea.TextureCoordinates.Add(new Point(0, 0));
                    triangleArea.TextureCoordinates.Add(new Point(0, 1));
                    triangleArea.TextureCoordinates.Add(new Point(1, 1));
                    triangleArea.TextureCoordinates.Add(new Point(0, 0));
                    triangleArea.TextureCoordinates.Add(new Point(1, 1));
                    triangleArea.TextureCoordinates.Add(new Point(1, 0));
                    VisualBrush frontBrush = new VisualBrush(prevImage);
                    frontBrush.Viewbox = new Rect((double)y / (double)height, (double)x / (double)width, 1d / height, 1d / width);
                    GeometryModel3D frontModel = new GeometryModel3D(triangleArea, new DiffuseMaterial(frontBrush));
                    
                    // The side side, some side. It depends what this cube segment's axis of rotation will be
                    int rotAround = x % 2 == 0 ? (y % 2 == 0) ? 0 : 1 : (y % 2 == 0) ? 2 : 3;
                   
                    triangleArea = new MeshGeometry3D();
                    // rotAround gives a checkerboard of turns. Even row and even column gives 0,
                    // even row and odd column gives 1, odd row and even column gives 2, and both
                    // odd gives 3 (x = 1, y = 2 gives 2). Each case builds the face that a -90
                    // degree turn about its axis brings to the front.
                    switch (rotAround)
                    {
                        // Right face (X + width) with axis +Y. A -90 degree turn about +Y carries
                        // +X to +Z.
                        case 0:
                            // Cube segment is rotating around the Y-axis
                            triangleArea = new MeshGeometry3D();
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y, cubeStart.Z - trueCubeDepth));
                            rot3D[x, y] = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
                            break;
                        // Left face with axis -Y. This is +90 degrees about +Y, which carries -X
                        // to +Z.
                        case 1:
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y - trueCubeHeight, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y, cubeStart.Z));
                            rot3D[x, y] = new AxisAngleRotation3D(new Vector3D(0, -1, 0), 0);
                            break;
                        // Top face with axis -X. This is +90 degrees about +X, which carries +Y to
                        // +Z.
                        case 2:
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y, cubeStart.Z - trueCubeDepth));
                            rot3D[x, y] = new AxisAngleRotation3D(new Vector3D(-1, 0, 0), 0);
                            break;
                        // Bottom face with axis +X. A -90 degree turn carries -Y to +Z.
                        case 3:
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y - trueCubeHeight, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z - trueCubeDepth));
                            triangleArea.Positions.Add(new Point3D(cubeStart.X + trueCubeWidth, cubeStart.Y - trueCubeHeight, cubeStart.Z));
                            rot3D[x, y] = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);
                            break;

                    }
                    // These reuse the front face's texture order. Each case lists its corners so
                    // that after the turn, point (0,0) lands on the top-left of the shown face and
                    // the slice appears upright.
                    triangleArea.TextureCoordinates.Add(new Point(0, 0));
                    triangleArea.TextureCoordinates.Add(new Point(0, 1));
                    triangleArea.TextureCoordinates.Add(new Point(1, 1));
                    triangleArea.TextureCoordinates.Add(new Point(0, 0));
                    triangleArea.TextureCoordinates.Add(new Point(1, 1));
                    triangleArea.TextureCoordinates.Add(new Point(1, 0));
                    VisualBrush sideBrush = new VisualBrush(currentImage);
                    sideBrush.Viewbox = new Rect((double)y / (double)height, (double)x / (double)width, 1d / height, 1d / width);
                    GeometryModel3D sideModel = new GeometryModel3D(triangleArea, new DiffuseMaterial(sideBrush));
                    
                    cubeGroup.Children.Add(frontModel);
                    cubeGroup.Children.Add(sideModel);
                    // The rotation is shared with rot3D[x, y] so that the animation clock applied
                    // later drives this transform directly.
                    cubeGroup.Transform = new RotateTransform3D(rot3D[x, y], cubePivot);
                    group.Children.Add(cubeGroup);
                }
            }

            // visual2 holds every cube, and visual1 holds the ambient light. The viewport takes
            // the grid's render size, so its aspect matches the scene built above.
            ModelVisual3D visual2 = new ModelVisual3D();
            visual2.Content = group;

            Viewport3D viewPort = new Viewport3D();
            viewPort.Camera = camera;
            viewPort.Children.Add(visual1);
            viewPort.Children.Add(visual2);
            viewPort.Width = grid.RenderSize.Width;
            viewPort.Height = grid.RenderSize.Height;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Creates an animation that rotates the specific cube.
                    DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
                    animation = new DoubleAnimationUsingKeyFrames();
                    // There is only one key frame, so the angle goes from its base value 0 to -90
                    // over duration seconds. With FillBehavior.Stop the angle drops back to 0 when
                    // the clock ends, which is why the viewport must be replaced at that point.
                    animation.FillBehavior = FillBehavior.Stop;
                    animation.KeyFrames.Add(new LinearDoubleKeyFrame(-90, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration))));
                    // animation is declared inside the loop, so each handler captures and removes
                    // its own key.
                    animation.Completed += delegate(object sender, EventArgs e)
                    {
                        if (animControllers.Count == 1)
                        {
                           
                            // currentImage is added before the viewport is removed, so the grid is
                            // never left showing neither.
                            grid.Children.Add(currentImage);
                            grid.Children.Remove(viewPort);
                        }
                        animControllers.Remove(animation);
                        // ProcessFIN runs after every cube's completion, not only after the last
                        // one.
                        ImageModule.ProcessFIN(ImageModule.Callbacktrans);
                    };
                    clocks[x, y] = animation.CreateClock();
                    rotationAnimation[x, y] = animation;
                }
            }

            // We're about to start setting stuff up, so we need our two images to have proper rendersizes.
            prevImage.Measure(size);
            // The VisualBrushes render these images, and the images are taken out of the grid just
            // below. They are laid out explicitly first so the brushes have a size to draw.
            prevImage.Arrange(new Rect(size));
            prevImage.UpdateLayout();
            currentImage.Measure(size);
            currentImage.Arrange(new Rect(size));
            currentImage.UpdateLayout();

            // Add the 3D canvas and remove our other images, since they're no longer important to shows
            grid.Children.Add(viewPort);
            // The viewport is added before the images are removed, so the grid always has content.
            grid.Children.Remove(prevImage);
            grid.Children.Remove(currentImage);

            // ApplyAnimationClock starts each cube turning. The dictionary stores the clock's
            // controller under its animation, and Add would throw on a duplicate key. Each
            // animation here is new, so no duplicates arise within one call.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Add the clock to the cube's rotation, and add the clock's controller to a controller list
                    rot3D[x, y].ApplyAnimationClock(AxisAngleRotation3D.AngleProperty, clocks[x, y]);
                    animControllers.Add(rotationAnimation[x, y], clocks[x, y].Controller);
                }
            }
            
        }


    }   
}
