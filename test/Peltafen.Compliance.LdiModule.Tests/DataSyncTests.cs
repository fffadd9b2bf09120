/*
 * Tests the data side of the module directly through the IoC container instead of HTTP: the "sync"
 * host verb, the LDI segmented info service and its rule evaluation, the LDI risk indicator
 * function, and the static source manifest and repository lookup. Data is written through
 * short-lived host contexts made by WithContextAsync, and service calls run inside a tenant-1
 * session and a unit of work begun by the test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.InfoServices;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.RiskMatrix;
using Peltafen.Compliance.RiskMatrix.Functions;
using Peltafen.Compliance.RiskMatrix.Parametrization;
using Peltafen.Compliance.Web.Host;
using Peltafen.Compliance.XmlFileSources;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class DataSyncTests
    {
        private readonly IIocResolver _ioc;

        public DataSyncTests(HostFixture host)
        {
            _ioc = host.Factory.Services.GetRequiredService<IIocResolver>();
        }

        private async Task<T> WithContextAsync<T>(Func<ComplianceDbContext, Task<T>> work)
        {
            // Each call gets its own host-side context and disposes it after the work, so entities
            // returned from one call are no longer tracked in the next.
            using var context = await _ioc.Resolve<ComplianceDbContextFactory>().CreateAsync(MultiTenancySides.Host);
            return await work(context);
        }

        [Fact]
        public async Task Sync_verb_copies_host_countries_with_their_region_into_each_tenant_once()
        {
            await WithContextAsync(async c =>
            {
                // A second tenant makes sure the sync has more than one tenant to copy into.
                c.Tenants.Add(new Tenant("DataSyncSecond", "Second") { IsActive = true });
                var country = new HostBulletinsCountry { Code = "ZZ", Name = "Zedland" };
                c.HostBulletinsCountries.Add(country);
                // The country is saved first so its generated Id can be set as the region's
                // CountryId.
                await c.SaveChangesAsync();
                country.RelatedCountryRegion = new HostBulletinsCountryRegion { CountryId = country.Id, Code = "ZZR", Name = "Zed region" };
                return await c.SaveChangesAsync();
            });

            // Copies are read after the first sync; the counts after the second sync must match
            // them, showing that running sync again adds no duplicates.
            await HostVerbs.RunAsync(_ioc, new[] { "sync" });
            var copies = await WithContextAsync(c => c.HostBulletinsCountries.IgnoreQueryFilters().Include(x => x.RelatedCountryRegion)
                .Where(x => x.Code == "ZZ" && x.TenantId != null).ToListAsync());
            await HostVerbs.RunAsync(_ioc, new[] { "sync" });

            var tenants = await WithContextAsync(c => c.Tenants.Select(x => x.Id).ToListAsync());
            // One copy per tenant, and none in any other tenant.
            Assert.Equal(tenants.OrderBy(x => x), copies.Select(x => x.TenantId.Value).OrderBy(x => x));
            // Each copied region belongs to the same tenant as its country copy and points at that
            // copy, not at the host country.
            Assert.All(copies, x => Assert.Equal((x.TenantId, x.Id, "ZZR"), (x.RelatedCountryRegion.TenantId, x.RelatedCountryRegion.CountryId, x.RelatedCountryRegion.Code)));
            Assert.Equal(tenants.Count, await WithContextAsync(c => c.HostBulletinsCountryRegions.IgnoreQueryFilters().CountAsync(x => x.Code == "ZZR" && x.TenantId != null)));
            Assert.Equal(copies.Count, await WithContextAsync(c => c.HostBulletinsCountries.IgnoreQueryFilters().CountAsync(x => x.Code == "ZZ" && x.TenantId != null)));
        }

        [Fact]
        public async Task Rule_and_risk_indicator_follow_the_latest_evaluation_of_the_person()
        {
            var evaluation = await WithContextAsync(async c =>
            {
                // Kind 42 and source "ldi-test" back the data set's "ldi-test" data source.
                c.HostSourceKinds.Add(new HostSourceKind { Id = 42, Name = "LDI" });
                c.HostSources.Add(new HostSource { Name = "ldi-test", KindId = 42, Enabled = true });
                var dataSet = c.DataSets.Add(new DataSetDefinition { Code = "ldi_person_evaluations", Name = "LDI evaluations" }).Entity;
                await c.SaveChangesAsync();
                c.DataSources.Add(new DataSource { DataSetId = dataSet.Id, Code = "ldi-test", Name = "Test list" });
                c.DataSetColumns.Add(new DataSetColumn { DataSetId = dataSet.Id, Name = "FinalResultId", ColumnType = DataSetViewColumnType.Number });
                // Client 90001 gets an older evaluation with result 2 and a later one with result
                // 1.
                c.Evaluations.Add(new Evaluation { TenantId = 1, CandidatClientId = 90001, FinalResultId = 2, EvaluatedOn = new DateTime(2026, 1, 1) });
                var latest = c.Evaluations.Add(new Evaluation { TenantId = 1, CandidatClientId = 90001, FinalResultId = 1, EvaluatedOn = new DateTime(2026, 2, 1) }).Entity;
                await c.SaveChangesAsync();
                return latest;
            });
            var rule = new Rule
            {
                Id = "r1",
                Predicates =
                {
                    new RulePredicate
                    {
                        // The group passes when FinalResultId equals the constant "2".
                        Id = "p1", Expression = "FinalResultId", Source = new RuleSource { Kind = "LDI evaluations" },
                        Groups = { new RuleGroup { Id = "g1", Criteria = { "FinalResultId" }, Parameters = { new RuleParameter { Expression = "FinalResultId", Value = "2", Source = SegmentSources.Constant } } } }
                    }
                }
            };

            var before = await EvaluateAsync(rule);
            await WithContextAsync(c =>
            {
                // The entity from the earlier context is attached unchanged; changing the property
                // afterwards marks it modified, so the save updates it.
                c.Attach(evaluation).Entity.FinalResultId = 2;
                return c.SaveChangesAsync();
            });
            var after = await EvaluateAsync(rule);

            // Before, only the older evaluation has result 2, so no match with IGR 1; after the
            // latest is set to 2, the rule passes with IGR 3. This shows that only the latest
            // evaluation is read.
            Assert.Equal(("LDI evaluations", true, false, "NoMatch", 1), before);
            Assert.Equal(("LDI evaluations", true, true, "Match", 3), after);
        }

        private async Task<(string, bool, bool, string, int?)> EvaluateAsync(Rule rule)
        {
            var service = _ioc.Resolve<LdiSegmentedInfoService>();
            var function = _ioc.ResolveAll<IRiskMatrixConceptFunction>().Single(x => x.FunctionName == "LdiEvaluationsRiskIndicator");
            // The session is set to tenant 1 and a unit of work is begun around the service calls;
            // both are disposed when the block ends.
            using (_ioc.Resolve<IAbpSession>().Use(1, null))
            using (var uow = _ioc.Resolve<IUnitOfWorkManager>().Begin())
            {
                var dataSet = (await service.GetDataSetsAsync(1)).Single(x => x.Code == "ldi_person_evaluations");
                var passed = (await service.ExecuteRuleAsync(1, 90001, rule)).Passed;
                // The map gives the IGR for each value the function returns: NoMatch 1 and Match
                // 3.
                var risk = await WithContextAsync(c => Task.FromResult(function.ComputeIgr(c, 1, 90001, null, null, new FunctionParameterCollection(),
                    new RangeConceptItemCollection(), new FunctionConceptIgrMapOptionCollection { ["NoMatch"] = 1, ["Match"] = 3 })));
                await uow.CompleteAsync();
                return (dataSet.Name, dataSet.Compatible, passed, risk.Value, risk.Igr);
            }
        }

        [Fact]
        public async Task Country_region_and_realm_options_list_the_sources_and_each_step_takes_its_two_characters()
        {
            await WithContextAsync(async c =>
            {
                var dataSet = c.DataSets.Add(new DataSetDefinition { Code = "ldi_person_evaluations", Name = "LDI regions" }).Entity;
                await c.SaveChangesAsync();
                // The codes form a hierarchy two characters per level: country NL, regions NLZH
                // and NLNH, and NLZH01 under NLZH.
                foreach (var code in new[] { "NL", "NLZH", "NLZH01", "NLNH" })
                    c.DataSources.Add(new DataSource { DataSetId = dataSet.Id, Code = code, Name = "Place " + code });
                return await c.SaveChangesAsync();
            });
            var service = _ioc.Resolve<LdiSegmentedInfoService>();
            using (_ioc.Resolve<IAbpSession>().Use(1, null))
            using (var uow = _ioc.Resolve<IUnitOfWorkManager>().Begin())
            {
                // All three column names, in different letter cases, list all four sources.
                foreach (var column in new[] { "Country", "region", "realm" })
                    Assert.Equal(4, (await service.GetDataSetColumnValueOptions(1, "LDI regions", column))?.Length);
                // Each step is paired with the parts already picked: no parts gives "NL", NL gives
                // the next two characters "NH ZH", and NL plus ZH gives "01".
                var steps = new[] { (0, new string[0]), (1, new[] { "NL" }), (2, new[] { "NL", "ZH" }) };
                foreach (var (step, picked) in steps)
                    Assert.Equal(new[] { "NL", "NH ZH", "01" }[step], string.Join(" ", (await service.GetDataSetColumnBuildStepOptions(1, "LDI regions", "Country", step, picked)).Select(x => x.Value)));
                await uow.CompleteAsync();
            }
        }

        [Fact]
        public void Manifest_kinds_become_known_and_repositories_are_found_by_name()
        {
            var manifest = XmlFileSource.GetManifest();

            // Every kind named by the manifest must already be in HostSourceKind.Snapshot.
            Assert.All(manifest.Items, x => Assert.True(HostSourceKind.Snapshot.ContainsKey(x.Kind)));
            // A lower-case name finds the repository named "Evaluations"; an unknown name gives
            // null.
            Assert.Equal("Evaluations", DefaultRepositories.Get("evaluations").Name);
            Assert.Null(DefaultRepositories.Get("NoSuchRepository"));
        }
    }
}
