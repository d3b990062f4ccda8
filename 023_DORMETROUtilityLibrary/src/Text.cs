using System;
using System.Text;

namespace DORMETRO.UtilityLibrary
{
    public class Text
    {
        /// <summary>
        /// Convert String Encoding ( for Big5 to UTF-8 )
        /// </summary>
        /// <param name="originalEncoding">Original Encoding(fileEncoding:Big-5)</param>
        /// <param name="desiredEncoding">Desired Encoding( fileEncoding:UTF-8 )</param>
        /// <param name="str">Original string</param>
        /// <returns>Desired string ( Encoding by using desiredEncoding )</returns>
        public static string ConvertString(Encoding originalEncoding, Encoding desiredEncoding, String str)
        {
            byte[] strByte = originalEncoding.GetBytes(str);
            byte[] strDesiredEncoding = Encoding.Convert(originalEncoding, desiredEncoding, strByte);

            char[] chars = new char[desiredEncoding.GetCharCount(strDesiredEncoding, 0, strDesiredEncoding.Length)];
            desiredEncoding.GetChars(strDesiredEncoding, 0, strDesiredEncoding.Length, chars, 0);
            return new string(chars);
        }
    }
}
