/*
 * Turns a file path from a binding into a frozen BitmapImage decoded at 180 pixels wide, and
 * returns an empty image when the path is missing, the file is empty, or decoding fails.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.IO;
namespace EvtaTix
{
    public class StringToBitmapImageConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage image = new BitmapImage();
            string strValue = value as string;

            if (File.Exists(strValue))
            {
                byte[] fileBytes = File.ReadAllBytes(strValue);

                if (fileBytes.Length > 0)
                {
                    try
                    {
                        image.BeginInit();
                        image.UriSource = new Uri(Path.GetFullPath(strValue));
                        // OnLoad reads the whole file during EndInit, so the file is not held open
                        // afterward; setting only DecodePixelWidth keeps the aspect ratio.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.DecodePixelWidth = 180;
                        image.EndInit();
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                    }
                }
            }
            image.Freeze();
            return image;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Conversion is one-way, so binding back throws.
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
