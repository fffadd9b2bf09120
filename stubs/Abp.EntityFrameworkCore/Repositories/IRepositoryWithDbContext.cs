// Stand-in for Abp.EntityFrameworkCore's IRepositoryWithDbContext (package Abp.EntityFrameworkCore, not served here).
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Repositories
{
    /// <summary>
    /// A repository that can hand out the DbContext it works on.
    /// </summary>
    public interface IRepositoryWithDbContext
    {
        DbContext GetDbContext();

        Task<DbContext> GetDbContextAsync();
    }
}
