using System;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Base of the module's background jobs: the unit of work, the DbContext of the unit of work,
    /// service resolution and the localizer of the audit entries.
    /// </summary>
    public abstract class AgentAsyncBackgroundJobBase<TArgs> : AsyncBackgroundJob<TArgs>
    {
        public IDbContextProvider<ComplianceDbContext> DbContextProvider { get; set; }

        public IIocResolver IocResolver { get; set; }

        protected AgentAsyncBackgroundJobBase()
        {
            LocalizationSourceName = ComplianceModuleConst.LocalizationSourceName;
        }

        /// <summary>
        /// The DbContext of the current unit of work.
        /// </summary>
        protected ComplianceDbContext XComplianceDb => DbContextProvider.GetDbContext();

        protected AbpLocalizer Localizer => new AbpLocalizer(IocResolver);

        protected T GetService<T>()
        {
            return IocResolver.Resolve<T>();
        }

        /// <summary>
        /// Runs the body in a unit of work; a failure is handed to onError, which may rethrow it.
        /// </summary>
        protected async Task WithUnitOfWorkAsync(Func<Task> body, Action<Exception> onError)
        {
            try
            {
                using (var uow = UnitOfWorkManager.Begin())
                {
                    await body();
                    await uow.CompleteAsync();
                }
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        }

        protected async Task<T> WithUnitOfWorkAsync<T>(Func<Task<T>> body)
        {
            using (var uow = UnitOfWorkManager.Begin())
            {
                var result = await body();
                await uow.CompleteAsync();
                return result;
            }
        }
    }
}
