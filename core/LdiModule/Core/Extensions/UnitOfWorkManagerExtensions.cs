using System;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.LdiModule.Core.Extensions
{
    public static class UnitOfWorkManagerExtensions
    {
        /// <summary>
        /// Runs the action in a unit of work joined to the current one, so its changes are
        /// committed or rolled back with it.
        /// </summary>
        public static async Task ExecuteOnNestedTransaction(this IUnitOfWorkManager unitOfWorkManager, Func<Task> action)
        {
            using (var uow = unitOfWorkManager.Begin(TransactionScopeOption.Required))
            {
                await action();
                await uow.CompleteAsync();
            }
        }
    }
}
