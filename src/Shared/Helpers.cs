/*
 * Turns URL-safe base64 into standard padded base64 and decodes base64 text to a UTF-8 string.
 */
using System;
using System.Text;

namespace MilaLia.Core.Shared
{
    public static class Helpers
    {
        public static string UrlDecodeBase64(string base64)
        {
            string standard = base64.Replace('-', '+').Replace('_', '/');
            // Length 11 adds (4-3)%4=1 '='; length 8 adds none.
            return standard.PadRight(standard.Length + (4 - standard.Length % 4) % 4, '=');
        }

        public static string ConvertBase64StringToString(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
