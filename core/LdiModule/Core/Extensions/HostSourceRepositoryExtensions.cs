using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Linq.Extensions;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Dto;

namespace Peltafen.Compliance.LdiModule.Core.Extensions
{
    public static class HostSourceRepositoryExtensions
    {
        /// <summary>
        /// The source with its kind and related rows loaded.
        /// </summary>
        public static async Task<HostSource> GetEditableAsync(this IRepository<HostSource> repository, int id)
        {
            var hostSource = await repository
                .GetAllIncluding(x => x.Kind, x => x.Addresses, x => x.FileSignature, x => x.Files, x => x.Headers, x => x.Sends)
                .FirstOrDefaultAsync(x => x.Id == id);

            return hostSource ?? throw new EntityNotFoundException(typeof(HostSource), id);
        }

        /// <summary>
        /// One page of the query, in the order asked for (by id when none is given).
        /// </summary>
        public static IQueryable<T> GetPaged<T>(this IQueryable<T> query, HostSourceListInput input)
        {
            return query
                .OrderBy(string.IsNullOrWhiteSpace(input.Sorting) ? "Id" : input.Sorting)
                .PageBy(input);
        }
    }
}
