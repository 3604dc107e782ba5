/*
 * Converts strings to and from Base64 using UTF-8 for the text bytes. FromBase64 throws
 * FormatException on input that isn't valid Base64, and both methods throw on null input.
 */
using System;
using System.Text;

namespace TorlaVex.Extensions
{
    public static class Base64Extension
    {
        public static string ToBase64(this string data)
        {
            byte[] binaryData = System.Text.Encoding.UTF8.GetBytes(data);
            return System.Convert.ToBase64String(binaryData);
        }
        public static string FromBase64(this string data)
        {
            var binaryData = System.Convert.FromBase64String(data);
            return System.Text.Encoding.UTF8.GetString(binaryData);
        }
    }
}
