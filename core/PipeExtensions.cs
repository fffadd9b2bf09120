using System;
using System.Collections.Generic;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Fluent helpers: run an action on a value and pass the value on, or transform it on a condition.
    /// </summary>
    public static class PipeExtensions
    {
        public static T PipeTap<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }

        /// <summary>
        /// Runs the action on each element as the sequence is enumerated.
        /// </summary>
        public static IEnumerable<T> PipeTap<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
                yield return item;
            }
        }

        public static T If<T>(this T value, bool condition, Func<T, T> then)
        {
            return condition ? then(value) : value;
        }
    }
}
