using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.MultiTenancy;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    /// <summary>
    /// Runs plain SQL on the host database.
    /// </summary>
    public class DatabaseHelper : ITransientDependency
    {
        private readonly ComplianceDbContextFactory dbContextFactory;

        public DatabaseHelper(ComplianceDbContextFactory dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// The first column of the first row of the query's result, converted to <typeparamref name="T"/>.
        /// </summary>
        public async Task<T> ExecuteScalarAsync<T>(string sql)
        {
            using var context = await dbContextFactory.CreateAsync(MultiTenancySides.Host);
            var connection = context.Database.GetDbConnection();
            await connection.OpenAsync();
            try
            {
                using var command = connection.CreateCommand();
                command.CommandText = sql;
                var value = await command.ExecuteScalarAsync();
                return value == null || value is DBNull ? default : (T)Convert.ChangeType(value, typeof(T));
            }
            finally
            {
                await connection.CloseAsync();
            }
        }
    }
}
