/*
 * Builds a Facebook request signature. Each parameter is written as key=value in the dictionary's
 * sorted key order with no separator, the secret is appended, and the UTF-8 bytes are MD5-hashed
 * into lowercase hex. Example: {b=2, a=1} with secret s hashes the text a=1b=2s.
 */
namespace Facebook
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;

    internal static class Security
    {
        internal static string GenerateFacebookParametersMD5Hash(SortedDictionary<string, string> parameters, string facebookSecret)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string str in parameters.Keys)
            {
                builder.Append(string.Format(CultureInfo.InvariantCulture, "{0}={1}", new object[] { str, parameters[str] }));
            }
            builder.Append(facebookSecret);
            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            byte[] buffer = provider.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString()));
            StringBuilder builder2 = new StringBuilder();
            for (int i = 0; i < buffer.Length; i++)
            {
                // x2 gives two hex digits per byte, so the 16-byte MD5 digest becomes 32
                // characters.
                builder2.Append(buffer[i].ToString("x2"));
            }
            return builder2.ToString().ToLower();
        }
    }
}
