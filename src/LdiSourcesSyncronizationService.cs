/*
 * Copies source kinds and XML manifest sources from the host into the tenant databases, as a
 * host-side synchronization step with Order 2. SyncronizeHostSourcesAcrossDatabasesAsync registers
 * kinds first, then turns each manifest item into a HostSource and hands it to
 * TryAddHostSourceAcrossDatabasesAsync. Each method reads the tenant list from the host context,
 * then opens one suppressed-transaction unit of work per tenant. It sets that tenant's id and
 * points a fresh context at the tenant's connection. Whether tenants carry their own connection
 * strings depends on a lookup for a SQL function, repeated in each method.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Security;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.XmlFileSources;

namespace Peltafen.Compliance.LdiModule
{
    [MultiTenancySide(MultiTenancySides.Host)]
    public partial class LdiSourcesSyncronizationService : IHostDataSyncronizationService
    {
        public int Order => 2;

        public async Task SyncronizeAcrossDatabasesAsync()
        {
            await SyncronizeHostSourcesAcrossDatabasesAsync();
        }

        public async Task SyncronizeHostSourcesAcrossDatabasesAsync()
        {
            // Register source kinds
            await SyncronizeHostSourceKindsAcrossDatabasesAsync();

            // Register XML sources
            var manifest = XmlFileSource.GetManifest();
            foreach (var fileSource in manifest.Items)
            {
                // A source without an AccessKey gets its name encrypted with SimpleStringCipher
                // under SourceExtensions.Secret; an existing key is kept.
                var source = new HostSource();
                source.CopyFrom(fileSource);
                source.KindId = fileSource.Kind;

                if (source.AccessKey == null)
                    source.AccessKey = SimpleStringCipher.Instance.Encrypt(source.Name, SourceExtensions.Secret);

                await TryAddHostSourceAcrossDatabasesAsync(source);
            }
        }

        public async Task SyncronizeHostSourceKindsAcrossDatabasesAsync()
        {
            _ = XmlFileSource.GetManifest();

            var tenants = default(List<Tenant>);
            var registeredKinds = default(HashSet<int>);
            // When the scalar function GetTenantIdByAppName is absent, each tenant carries its own
            // connection string, or the host's when it has none. When the function is present,
            // tenants carry no connection string and every tenant below uses the host's. In the
            // first case Distinct drops repeated id, name and connection triples.
            var functionCount = await DatabaseHelper.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM [sys].[objects] WHERE type='FN' AND name=N'GetTenantIdByAppName'");
            if(functionCount == 0)
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress))
                {
                    // Host tenant
                    using var context = await CreateDbContextAsync();

                    tenants = (await context.Tenants.Select(x => new
                    {
                        Id = x.Id,
                        Name = x.Name,
                        Database = (x.ConnectionString != null
                            ? x.ConnectionString
                            : context.Database.GetConnectionString())
                    }).Distinct().ToListAsync()).ConvertAll(x => new Tenant(x.Id, x.Name)
                    { ConnectionString = x.Database }).ToList();

                    await uow.CompleteAsync();
                }
            else
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress))
                {
                    // Host tenant
                    using var context = await CreateDbContextAsync();

                    tenants = (await context.Tenants.Select(x => new Tenant(x.Id, x.Name)).Distinct().ToListAsync());

                    await uow.CompleteAsync();
                }

            // registeredKinds is shared by all tenants, so each snapshot kind is looked up and
            // saved only in the first database whose loop reaches it; later tenants skip it.
            registeredKinds = new HashSet<int>();

            // Try to handle host tenant database first
            foreach (var tenant in tenants)
            {
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress))
                using (CurrentUnitOfWork.SetTenantId(tenant.Id))
                {
                    // Tenant database
                    using var context = await CreateDbContextAsync();
                    // The new SqlConnection is owned by the context and disposed with it. A null
                    // tenant string falls back to the host context's connection string.
                    context.Database.SetDbConnection(new SqlConnection(tenant.ConnectionString ?? context.Database.GetConnectionString()), true);

                    foreach (var kind in HostSourceKind.Snapshot.Values)
                        if (!registeredKinds.Contains(kind.Id))
                        {
                            var entity = await context.HostSourceKinds.FirstOrDefaultAsync(x => x.Id == kind.Id);
                            if (entity == null)
                            {
                                // Insert
                                entity = new HostSourceKind();
                                entity.CopyFrom(kind);

                                context.HostSourceKinds.Add(entity);
                            }

                            // SaveChangesAsync runs for every handled kind, but writes only when a
                            // missing kind was added.
                            await context.SaveChangesAsync();

                            // After the first handled kind, this tenant's loop stops when the
                            // connection's string differs from the one EF Core reports; the
                            // remaining kinds wait for the next tenant.
                            registeredKinds.Add(kind.Id);

                            // Exit foreach if nor host database
                            if (context.Database.GetDbConnection().ConnectionString != context.Database.GetConnectionString())
                                break;
                        }

                    await uow.CompleteAsync();
                }
            }
        }

        /// <summary>
        /// Inserts the source by name into the first tenant database in the list that lacks it,
        /// unless the host's HostSources already holds the name. With the name absent on the host,
        /// tenant A without it gets the insert and B and C are skipped. If A already has it, B is
        /// checked next.
        /// </summary>
        public async Task TryAddHostSourceAcrossDatabasesAsync(HostSource source)
        {
            var tenants = default(List<Tenant>);
            var presentNames = default(HashSet<string>);

            var functionCount = await DatabaseHelper.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM [sys].[objects] WHERE type='FN' AND name=N'GetTenantIdByAppName'");
            if(functionCount == 0)
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress))
                {
                    // Host
                    using var context = await CreateDbContextAsync();
                    presentNames = (await context.HostSources.Select(x => x.Name).ToListAsync()).ToHashSet();

                    tenants = (await context.Tenants.Select(x => new
                    {
                        Id = x.Id,
                        Name = x.Name,
                        Database = (x.ConnectionString != null
                            ? x.ConnectionString
                            : context.Database.GetConnectionString())
                    }).Distinct().ToListAsync()).ConvertAll(x => new Tenant(x.Id, x.Name)
                    { ConnectionString = x.Database }).ToList();

                    await uow.CompleteAsync();
                }
            else
                using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress))
                {
                    // Host
                    using var context = await CreateDbContextAsync();
                    presentNames = (await context.HostSources.Select(x => x.Name).ToListAsync()).ToHashSet();

                    tenants = (await context.Tenants.Select(x => new Tenant(x.Id, x.Name)).Distinct().ToListAsync());

                    await uow.CompleteAsync();
                }

            // Each iteration opens and disposes its own unit of work with the ambient transaction
            // suppressed.
            foreach (var tenant in tenants)
            {
                using var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress);
                using (CurrentUnitOfWork.SetTenantId(tenant.Id))
                {
                    using var context = await CreateDbContextAsync();
                    context.Database.SetDbConnection(new SqlConnection(tenant.ConnectionString ?? context.Database.GetConnectionString()), true);
                    if (!presentNames.Contains(source.Name))
                    {
                        // Insert
                        var entity = await context.HostSources.FirstOrDefaultAsync(x => x.Name == source.Name);
                        if (entity == null)
                        {
                            entity = new HostSource();
                            entity.CopyFrom(source);
                            context.HostSources.Add(entity);
                            await context.SaveChangesAsync();

                            // Recording the name stops every later tenant from checking it.
                            presentNames.Add(source.Name);
                        }
                    }

                    await uow.CompleteAsync();
                }
            }
        }

        /// <summary>
        /// When GetTenantIdByAppName is absent, adds one kind the same way sources are added:
        /// present ids come from a host query, and the kind goes into the first tenant database
        /// that lacks it. When the function exists, the stored procedure
        /// sp_insertOrUpdateHostSourceKinds receives the kind as JSON instead.
        /// ExecuteSqlInterpolated sends that JSON as a SQL parameter.
        /// </summary>
        public async Task TryAddHostSourceKindAcrossDatabasesAsync(HostSourceKind kind)
        {
            var functionCount = await DatabaseHelper.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM [sys].[objects] WHERE type='FN' AND name=N'GetTenantIdByAppName'");
            if(functionCount == 0)
            {
              var tenants = default(List<Tenant>);
              var presentIds = default(HashSet<int>);

              using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress))
              {
                  // Host
                  using var context = await CreateDbContextAsync();

                  tenants = (await context.Tenants.Select(x => new
                  {
                      Id = x.Id,
                      Name = x.Name,
                      Database = (x.ConnectionString != null
                          ? x.ConnectionString
                          : context.Database.GetConnectionString())
                  }).Distinct().ToListAsync()).ConvertAll(x => new Tenant(x.Id, x.Name)
                  { ConnectionString = x.Database }).ToList();

                  await uow.CompleteAsync();
              }

              // presentIds is read once before the tenant loop and grows as kinds are inserted.
              presentIds = (await CreateDbContextAndQueryAsync(context => context.HostSourceKinds.Select(x => x.Id).ToListAsync())).ToHashSet();

              foreach (var tenant in tenants)
              {
                  using var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress);
                  using (CurrentUnitOfWork.SetTenantId(tenant.Id))
                  {
                      using var context = await CreateDbContextAsync();
                      // No fallback is needed here: in this branch the tenant projection fills
                      // ConnectionString with the tenant's own string or the host's.
                      context.Database.SetDbConnection(new SqlConnection(tenant.ConnectionString), true);
                      if (!presentIds.Contains(kind.Id))
                      {
                          // Insert
                          var entity = await context.HostSourceKinds.FirstOrDefaultAsync(x => x.Id == kind.Id);
                          if (entity == null)
                          {
                              entity = new HostSourceKind();
                              entity.CopyFrom(kind);
                              context.HostSourceKinds.Add(entity);
                              await context.SaveChangesAsync();

                              presentIds.Add(kind.Id);
                          }
                      }

                      await uow.CompleteAsync();
                  }
              }
            }
            else {
              // Does not work on Install
              CreateDbContextAndQuery(context => context.Database.ExecuteSqlInterpolated($"EXEC sp_insertOrUpdateHostSourceKinds @params = {kind.ConvertToJsonString()}"));
            }
        }
    }
}
