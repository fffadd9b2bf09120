/*
 * Seeds a newly initialized tenant database with the XML manifest sources, their source kinds and
 * two persistent search configurations. All of it runs inside one unit of work with the ambient
 * transaction suppressed. Only the target tenant is written, and each missing row is saved as soon
 * as it is added.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Runtime.Security;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.XmlFileSources;

namespace Peltafen.Compliance.LdiModule
{
    public partial class LdiTenantInitializer : ITenantInitializer
    {
        public int Order => 2;

        public async Task InitializeTenantAsync(int fromTenantId, int toTenantId)
        {
            using (var uow = UnitOfWorkManager.Begin(TransactionScopeOption.Suppress))
            {
                // From tenant
                using (CurrentUnitOfWork.SetTenantId(fromTenantId))
                {
                    using var context = await CreateDbContextAsync();
                }

                // To tenant
                using (CurrentUnitOfWork.SetTenantId(toTenantId))
                {
                    using var context = await CreateDbContextAsync();

                    var tenantConnectionString = context.Database.GetDbConnection()?.ConnectionString;
                    // A new connection on the same connection string, owned by the context,
                    // replaces the context connection before any writes.
                    context.Database.SetDbConnection(new SqlConnection(tenantConnectionString), true);

                    var manifest = XmlFileSource.GetManifest();
                    foreach (var fileSource in manifest.Items)
                    {
                        // Each manifest item becomes a HostSource the same way as in the host
                        // synchronization, with the encrypted name used when AccessKey is absent.
                        var source = new HostSource();
                        source.CopyFrom(fileSource);
                        source.KindId = fileSource.Kind;

                        if (source.AccessKey == null)
                            source.AccessKey = SimpleStringCipher.Instance.Encrypt(source.Name, SourceExtensions.Secret);

                        // A source already present by name is not updated; the kind check below
                        // still runs for it.
                        if ((await context.HostSources.AnyAsync(x => x.Name == source.Name)) == false)
                        {
                            context.HostSources.Add(source);
                            await context.SaveChangesAsync();
                        }

                        // A missing kind is created with its id as its name, so kind 7 gets the
                        // name "7", and Tenant.Cache is cleared after the save.
                        if ((await context.HostSourceKinds.AnyAsync(x => x.Id == source.KindId)) == false)
                        {
                            context.HostSourceKinds.Add(new HostSourceKind() { Id = source.KindId, Name = source.KindId.ToString() });
                            await context.SaveChangesAsync();
                            Tenant.Cache.Clear();
                        }
                    }

                    // Both keys get the same JSON value text. An existing key is left as it is, so
                    // its value is never refreshed here.
                    var persistentSearchConfigurations = new Dictionary<string, string>()
                    {
                        { "ldi-chartdata-sourceimport", "[{\"Id\": \"ef1bcbc0-a8ff-4995-546f-2c4c0a2379f1\", \"Label\": \"MM\", \"Group\": \"Month\"}, {\"Id\": \"538f2b25-8acf-75fb-fe7d-a237262f3b66\", \"Label\": \"WW\", \"Group\": \"Week\"}, {\"Id\": \"7e1dff24-1dba-b9cd-b5da-4f9037c26c67\", \"Label\": \"QQ\", \"Group\": \"Quarter\"}, {\"Id\": \"4a6d0c1e-93b7-4f52-a8e3-6c2f1d9b7e05\", \"Label\": \"YW\", \"Group\": \"Year\"}]" },
                        { "ldi-chartspec-sourceimport",  "[{\"Id\": \"ef1bcbc0-a8ff-4995-546f-2c4c0a2379f1\", \"Label\": \"MM\", \"Group\": \"Month\"}, {\"Id\": \"538f2b25-8acf-75fb-fe7d-a237262f3b66\", \"Label\": \"WW\", \"Group\": \"Week\"}, {\"Id\": \"7e1dff24-1dba-b9cd-b5da-4f9037c26c67\", \"Label\": \"QQ\", \"Group\": \"Quarter\"}, {\"Id\": \"4a6d0c1e-93b7-4f52-a8e3-6c2f1d9b7e05\", \"Label\": \"YW\", \"Group\": \"Year\"}]" }
                    };

                    foreach (var k in persistentSearchConfigurations)
                        if ((await context.SearchConfigurations.AnyAsync(x => x.Key == k.Key)) == false)
                        {
                            // Each configuration is built persistent and private through
                            // SearchConfiguration.Builder and saved at once.
                            var configuration = new SearchConfiguration.Builder(k.Key).Persistent().Private().Value(k.Value).Build();
                            context.SearchConfigurations.Add(configuration);
                            await context.SaveChangesAsync();
                        }
                }

                // The unit of work completes only after every source, kind and configuration has
                // been saved; an exception before this point skips completion.
                await uow.CompleteAsync();
            }
        }
    }
}
