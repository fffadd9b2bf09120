/*
 * Helpers for consuming async sequences: they split a configured sequence into pages, adapt
 * configured sequences back to IAsyncEnumerable, and run an async action on each element in order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Peltafen.Compliance.ExtensionMethods
{
    public static class AsyncEnumerableExtensions
    {
        /// <summary>
        /// Reads the sequence in pages of pageSize items.
        /// </summary>
        public static async IAsyncEnumerable<Page<T>> ToIListAsPagedAsync<T>(this ConfiguredCancelableAsyncEnumerable<T> source, int pageSize)
        {
            var list = new List<T>(pageSize);
            var index = 0;
            await foreach (var item in source)
            {
                list.Add(item);
                if (list.Count == pageSize)
                {
                    // A fresh list is started after each page because the yielded one now belongs
                    // to the consumer. Example: 250 items with pageSize 100 give pages 0 and 1 of
                    // 100 and page 2 of 50.
                    yield return new Page<T> { List = list, Index = index++ };
                    list = new List<T>(pageSize);
                }
            }
            // An empty source yields no page at all.
            if (list.Count > 0)
                yield return new Page<T> { List = list, Index = index };
        }

        /// <summary>
        /// Returns the same instance; nothing is wrapped.
        /// </summary>
        public static IAsyncEnumerable<T> AsAsyncEnumerable<T>(this IAsyncEnumerable<T> source)
        {
            return source;
        }

        /// <summary>
        /// Re-yielding lets a configured sequence be passed where an IAsyncEnumerable is required,
        /// while its ConfigureAwait and cancellation settings still apply to the enumeration.
        /// </summary>
        public static async IAsyncEnumerable<T> AsAsyncEnumerable<T>(this ConfiguredCancelableAsyncEnumerable<T> source)
        {
            await foreach (var item in source)
                yield return item;
        }

        /// <summary>
        /// Runs the action on each element in turn, awaiting each before the next.
        /// </summary>
        public static async Task ForEachAsync<T>(this IAsyncEnumerable<T> source, Func<T, Task> action)
        {
            await foreach (var item in source)
                await action(item);
        }
    }
}
