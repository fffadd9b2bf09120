/*
 * Base64-encodes a string's UTF-8 bytes; a null value throws in GetBytes.
 */
using System;
using System.Text;

namespace Peltafen.Compliance.Serializations
{
    public static class StringUtils
    {
        public static string Base64Encode(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }
    }
}
