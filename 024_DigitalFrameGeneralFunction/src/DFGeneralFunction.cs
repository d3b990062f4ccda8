using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace DigitalFrame.GeneralFunction
{
    /// <summary>
    /// Helpers shared by the control center, the setting manager and the plug-ins:
    /// folders and files, image rotation, shuffling and window messages.
    /// </summary>
    public static class DFGeneralFunction
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".bmp", ".png", ".gif" };
        private static readonly Random random = new Random();
        private const int PropertyTagOrientation = 0x0112;

        /// <summary>Running total of getDirectorySize; the caller sets it to 0 before each folder.</summary>
        public static long DirPathSize = 0;

        public static class PInvoke
        {
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        }

        /// <summary>A random order of the indexes 0..count-1.</summary>
        public static List<int> RandomShuffle(int count)
        {
            List<int> order = new List<int>();
            for (int i = 0; i < count; i++)
            {
                order.Add(i);
            }
            lock (random)
            {
                for (int i = count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    int tmp = order[i];
                    order[i] = order[j];
                    order[j] = tmp;
                }
            }
            return order;
        }

        /// <summary>
        /// Makes the folder if it is missing. DFR_GF_CardNotExist when its drive is not there,
        /// DFR_GF_ReadOnly when it cannot be made or is read-only, else DFR_GF_OK.
        /// </summary>
        public static int CheckDirectory(string path)
        {
            try
            {
                string root = Path.GetPathRoot(path);
                if (!string.IsNullOrEmpty(root) && !Directory.Exists(root))
                {
                    return DFResult.DFR_GF_CardNotExist;
                }
                DirectoryInfo dir = new DirectoryInfo(path);
                if (!dir.Exists)
                {
                    dir.Create();
                }
                else if ((dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return DFResult.DFR_GF_ReadOnly;
                }
            }
            catch (Exception)
            {
                return DFResult.DFR_GF_ReadOnly;
            }
            return DFResult.DFR_GF_OK;
        }

        /// <summary>Deletes the folder and all it holds; a missing folder is no error.</summary>
        public static void DeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        /// <summary>Deletes the file; a missing or locked file is left alone.</summary>
        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        /// <summary>True when the file is there and its header reads as an image.</summary>
        public static bool CheckImageExist(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (Image.FromStream(fs, false, false))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsImageFile(string path)
        {
            return Array.IndexOf(ImageExtensions, Path.GetExtension(path).ToLowerInvariant()) >= 0;
        }

        /// <summary>All image files in the folder and its sub-folders.</summary>
        public static List<string> SearchFile(string path)
        {
            List<string> files = new List<string>();
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    if (IsImageFile(file))
                    {
                        files.Add(file);
                    }
                }
            }
            return files;
        }

        /// <summary>The first image file of the folder and of each of its sub-folders.</summary>
        public static List<string> SearchFirstFile(string path)
        {
            List<string> files = new List<string>();
            if (!Directory.Exists(path))
            {
                return files;
            }
            string[] own = Directory.GetFiles(path);
            Array.Sort(own, StringComparer.OrdinalIgnoreCase);
            foreach (string file in own)
            {
                if (IsImageFile(file))
                {
                    files.Add(file);
                    break;
                }
            }
            string[] dirs = Directory.GetDirectories(path);
            Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
            foreach (string dir in dirs)
            {
                files.AddRange(SearchFirstFile(dir));
            }
            return files;
        }

        public static Image RotatebyAngle(RotateFlipType angle, Image image)
        {
            image.RotateFlip(angle);
            return image;
        }

        /// <summary>Loads the file without keeping it open and turns it.</summary>
        public static Image RotatebyAngle(RotateFlipType angle, string path)
        {
            Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
            return RotatebyAngle(angle, image);
        }

        /// <summary>The turn that makes the image upright, from its EXIF orientation tag.</summary>
        public static RotateFlipType GetRotateAngle(Image image)
        {
            if (image == null || Array.IndexOf(image.PropertyIdList, PropertyTagOrientation) < 0)
            {
                return RotateFlipType.RotateNoneFlipNone;
            }
            PropertyItem item = image.GetPropertyItem(PropertyTagOrientation);
            if (item.Value == null || item.Value.Length == 0)
            {
                return RotateFlipType.RotateNoneFlipNone;
            }
            int orientation = item.Value.Length > 1 ? BitConverter.ToUInt16(item.Value, 0) : item.Value[0];
            switch (orientation)
            {
                case 2: return RotateFlipType.RotateNoneFlipX;
                case 3: return RotateFlipType.Rotate180FlipNone;
                case 4: return RotateFlipType.RotateNoneFlipY;
                case 5: return RotateFlipType.Rotate90FlipX;
                case 6: return RotateFlipType.Rotate90FlipNone;
                case 7: return RotateFlipType.Rotate270FlipX;
                case 8: return RotateFlipType.Rotate270FlipNone;
                default: return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>Turns the pixels as the EXIF orientation says; the tag itself is left to the caller.</summary>
        public static Image RotateImagebyEXIF(Image image)
        {
            return RotatebyAngle(GetRotateAngle(image), image);
        }

        /// <summary>
        /// An angle in degrees ("90", "180", "270") to RotateFlipType (the only direction called: toString false).
        /// </summary>
        public static object ConvertAngle2String(bool toString, object angle)
        {
            switch (Convert.ToString(angle))
            {
                case "90": return RotateFlipType.Rotate90FlipNone;
                case "180": return RotateFlipType.Rotate180FlipNone;
                case "270": return RotateFlipType.Rotate270FlipNone;
                default: return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>Adds the bytes of all files under the folder to DirPathSize and returns it.</summary>
        public static long getDirectorySize(DirectoryInfo dir)
        {
            try
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    DirPathSize += file.Length;
                }
                foreach (DirectoryInfo sub in dir.GetDirectories())
                {
                    getDirectorySize(sub);
                }
            }
            catch (DirectoryNotFoundException) { }
            return DirPathSize;
        }
    }
}
