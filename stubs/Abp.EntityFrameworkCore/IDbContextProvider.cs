// Stand-in for Abp.EntityFrameworkCore's IDbContextProvider<TDbContext> (package Abp.EntityFrameworkCore, not served here).
using System.Threading.Tasks;
using Abp.MultiTenancy;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore
{
    /// <summary>
    /// Gives the DbContext of type <typeparamref name="TDbContext"/> that belongs to the current unit of work.
    /// </summary>
    public interface IDbContextProvider<TDbContext>
        where TDbContext : DbContext
    {
        TDbContext GetDbContext();

        TDbContext GetDbContext(MultiTenancySides? multiTenancySide);

        Task<TDbContext> GetDbContextAsync();

        Task<TDbContext> GetDbContextAsync(MultiTenancySides? multiTenancySide);
    }
}
