using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore.Extensions
{
    public static class QueryableSafeExtensions
    {
        /// <summary>
        /// Reads the query asynchronously when its provider can, otherwise synchronously.
        /// </summary>
        public static async Task<T[]> ToArrayAsyncSafe<T>(this IQueryable<T> query)
        {
            if (query is IAsyncEnumerable<T>)
                return await query.ToArrayAsync();
            return query.ToArray();
        }
    }
}
