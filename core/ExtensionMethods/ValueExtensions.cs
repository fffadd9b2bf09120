using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.ExtensionMethods
{
    public static class ValueExtensions
    {
        /// <summary>
        /// Whether the counter has gone past the given page of Max items.
        /// </summary>
        public static bool HasFlag(this int value, int Page, int Max)
        {
            return value >= Page * Max;
        }

        /// <summary>
        /// The text of a value as read from a JSON document or a data row; null for a null value.
        /// </summary>
        public static string GetRawString(this object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return null;
                case JsonElement element:
                    return element.ValueKind switch
                    {
                        JsonValueKind.Null or JsonValueKind.Undefined => null,
                        JsonValueKind.String => element.GetString(),
                        _ => element.GetRawText()
                    };
                case JValue jValue:
                    return jValue.Value?.ToString();
                default:
                    return value.ToString();
            }
        }

        public static IEnumerable<KeyValuePair<TKey, TValue>> Append<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source, (TKey Key, TValue Value) item)
        {
            return source.Append(new KeyValuePair<TKey, TValue>(item.Key, item.Value));
        }

        /// <summary>
        /// Turns a JSON element into dictionaries, lists and plain values, with the property names
        /// converted by the naming policy of the options.
        /// </summary>
        public static object ToElementDynamicFormatted(this JsonElement element, JsonSerializerOptions options)
        {
            string name(string n) => options?.PropertyNamingPolicy?.ConvertName(n) ?? n;
            return element.ValueKind switch
            {
                JsonValueKind.Object => element.EnumerateObject().ToDictionary(p => name(p.Name), p => p.Value.ToElementDynamicFormatted(options)),
                JsonValueKind.Array => element.EnumerateArray().Select(e => e.ToElementDynamicFormatted(options)).ToList(),
                JsonValueKind.String => element.GetString(),
                JsonValueKind.Number => element.TryGetInt64(out var l) ? (object)l : element.GetDecimal(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => null
            };
        }

        /// <summary>
        /// Calls the function with the value and gives its result.
        /// </summary>
        public static object WithResult<T>(this T value, JsonSerializerOptions options, Func<T, object> call)
        {
            return call(value);
        }
    }
}
