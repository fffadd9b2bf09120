/*
 * Converts values of a search reply, falling back to the type's default when a value is empty or
 * cannot be read.
 */
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// Reads values of a search reply, giving the type's default where there is none.
    /// </summary>
    public static class JsonTokenExtensions
    {
        public static int ConvertToIntOrDefault(this string value)
        {
            // For example, "12" gives 12, while "abc", an empty string or null gives 0.
            return int.TryParse(value, out var result) ? result : default;
        }

        public static string ConvertToStringOrDefault(this string value)
        {
            // A blank or whitespace-only string gives null, so callers test for null only.
            return string.IsNullOrWhiteSpace(value) ? default : value;
        }

        public static string ConvertToStringOrDefault(this JToken token)
        {
            // A missing token and a JSON null both give null. Otherwise the text is trimmed, so "
            // ab " gives "ab" and "  " gives null.
            return token is null || token.Type == JTokenType.Null ? default : token.ToString().Trim().ConvertToStringOrDefault();
        }

        public static long ConvertToNumericOrDefault(this JToken token)
        {
            // A token " 42 " gives 42. A missing token, a blank one or non-numeric text gives 0.
            return long.TryParse(token.ConvertToStringOrDefault(), out var result) ? result : default;
        }
    }
}
