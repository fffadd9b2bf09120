// Stand-in for Abp.EntityFrameworkCore's UnitOfWorkDbContextProvider<TDbContext> (package Abp.EntityFrameworkCore, not served here).
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Uow
{
    /// <summary>
    /// Takes the DbContext from the current <see cref="EfCoreUnitOfWork"/>, which creates it on first use.
    /// </summary>
    public class UnitOfWorkDbContextProvider<TDbContext> : IDbContextProvider<TDbContext>
        where TDbContext : DbContext
    {
        private readonly ICurrentUnitOfWorkProvider _currentUnitOfWorkProvider;

        public UnitOfWorkDbContextProvider(ICurrentUnitOfWorkProvider currentUnitOfWorkProvider)
        {
            _currentUnitOfWorkProvider = currentUnitOfWorkProvider;
        }

        public TDbContext GetDbContext()
        {
            return GetDbContext(null);
        }

        public TDbContext GetDbContext(MultiTenancySides? multiTenancySide)
        {
            return GetUnitOfWork().GetOrCreateDbContext<TDbContext>(multiTenancySide);
        }

        public Task<TDbContext> GetDbContextAsync()
        {
            return GetDbContextAsync(null);
        }

        public Task<TDbContext> GetDbContextAsync(MultiTenancySides? multiTenancySide)
        {
            return GetUnitOfWork().GetOrCreateDbContextAsync<TDbContext>(multiTenancySide);
        }

        /// <summary>
        /// Outside a unit of work, or inside one that is not an EfCoreUnitOfWork, this stub throws
        /// AbpException. ABP throws ArgumentNullException or ArgumentException instead, from the
        /// GetDbContext extension it calls on the current unit of work.
        /// </summary>
        private EfCoreUnitOfWork GetUnitOfWork()
        {
            var unitOfWork = _currentUnitOfWorkProvider.Current;
            if (unitOfWork == null)
            {
                throw new AbpException("A DbContext can only be had inside a unit of work.");
            }

            if (unitOfWork is not EfCoreUnitOfWork efCoreUnitOfWork)
            {
                throw new AbpException("The current unit of work is " + unitOfWork.GetType().FullName + ", not an EfCoreUnitOfWork: depend on AbpEntityFrameworkCoreModule.");
            }

            return efCoreUnitOfWork;
        }
    }
}
