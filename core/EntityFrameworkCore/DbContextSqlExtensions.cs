/*
 * Runs raw SQL on the connection behind an EF Core DbContext and maps the result onto a new T
 * through a caller-given callback. The {0} to {2} placeholders become named parameters. The
 * connection is opened only if it was closed, and closed again in the finally block, so a
 * connection the caller opened stays open. The command joins the context's current transaction
 * when there is one. In JSON mode the first column of every row is concatenated and passed to the
 * callback through a one-row in-memory DataTable reader.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    public static class DbContextSqlExtensions
    {
        /// <summary>
        /// Runs the SQL with the values {0}, {1} and {2} as parameters and maps the result onto a new
        /// T. With isJson the text of all rows (as SQL Server splits FOR JSON output) is joined and
        /// mapped as one row; otherwise the first row is mapped.
        /// </summary>
        public static async Task<T> FromSqlAsyncAs<T>(this DbContext context, string sql, object p0 = null, object p1 = null, object p2 = null,
            bool isJson = false, Action<DbDataReader, T> map = null)
            where T : new()
        {
            var connection = context.Database.GetDbConnection();
            var wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed)
                await connection.OpenAsync();
            try
            {
                using var command = connection.CreateCommand();
                // Enlisting the command in the context's transaction lets it see the context's
                // uncommitted changes and run inside that transaction; it is null when no
                // transaction is active.
                command.Transaction = context.Database.CurrentTransaction?.GetDbTransaction();
                var values = new[] { p0, p1, p2 };
                for (var i = 0; i < values.Length; i++)
                {
                    // Placeholders missing from the text get no parameter, so "WHERE Id = {1}"
                    // adds only @p1 and becomes "WHERE Id = @p1".
                    if (!sql.Contains("{" + i + "}"))
                        continue;
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    // A null argument is sent as DBNull.Value, the ADO.NET form of SQL NULL.
                    parameter.Value = values[i] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                    sql = sql.Replace("{" + i + "}", parameter.ParameterName);
                }
                command.CommandText = sql;

                // A new T is returned even when no row comes back or map is null, so callers
                // always get an instance, possibly left at its defaults.
                var result = new T();
                using var reader = await command.ExecuteReaderAsync();
                if (!isJson)
                {
                    if (await reader.ReadAsync())
                        map?.Invoke(reader, result);
                    return result;
                }

                var json = new StringBuilder();
                while (await reader.ReadAsync())
                {
                    // NULL chunks are skipped; with no rows the single Json value is an empty
                    // string.
                    if (!reader.IsDBNull(0))
                        json.Append(reader.GetString(0));
                }
                var table = new DataTable();
                table.Columns.Add("Json", typeof(string));
                table.Rows.Add(json.ToString());
                using var jsonReader = table.CreateDataReader();
                // Read moves the in-memory reader onto its only row before map reads column 0,
                // named "Json".
                jsonReader.Read();
                map?.Invoke(jsonReader, result);
                return result;
            }
            finally
            {
                if (wasClosed)
                    await connection.CloseAsync();
            }
        }
    }
}
