/*
 * Tests the host and tenant configuration services through their HTTP API: source kinds and
 * sources, service usage per tenant, settings, search configurations and client sources. Each test
 * creates its data through the API or by direct SQL, calls the service with the host key H or the
 * tenant key T, and checks the JSON result or the database rows the call leaves behind.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class ConfigurationTests
    {
        private readonly HostFixture _host;

        public ConfigurationTests(HostFixture host)
        {
            _host = host;
        }

        private const string App = "/api/services/app/";

        /// <summary>
        /// Convert.ToInt64 accepts whatever numeric type the scalar query returns, so the same
        /// helper reads count(*), an inserted id from "returning", or a boolean cast with ::int.
        /// </summary>
        private long Sql(string sql) => System.Convert.ToInt64(_host.Sql(sql));

        /// <summary>
        /// Results give ids as JSON numbers; the cast expects them to fit in an int.
        /// </summary>
        private static int Id(JsonNode result) => (int)result["id"];

        /// <summary>
        /// H calls as the host and T as the tenant; the services below are reached only with the
        /// key for their own side.
        /// </summary>
        private const string H = HostFixture.HostKey, T = HostFixture.TenantKey;

        [Fact]
        public async Task Sources_and_kinds_toggle_page_and_delete_with_their_children()
        {
            // Builds a kind with a parent source (order 901) and a child source (order 902) under
            // it, then gives the parent an address row and a send row by SQL so the delete can be
            // seen to remove them.
            var kind = Id(await _host.ResultAsync(App + "LdiHostConfiguration/CreateOrUpdateHostSourceKind", new { name = "Sanciones" }, H));
            var parent = Id(await _host.ResultAsync(App + "LdiHostConfiguration/CreateOrUpdateHostSource", new { name = "un", order = 901, kindId = kind }, H));
            var child = Id(await _host.ResultAsync(App + "LdiHostConfiguration/CreateOrUpdateHostSource", new { name = "un-2", order = 902, kindId = kind, parentId = parent }, H));
            Sql($@"insert into ""HostSourceAddresses""(""HostSourceId"") values ({parent}); insert into ""HostSourceSends""(""HostSourceId"") values ({parent})");

            await _host.ResultAsync(App + "LdiHostConfiguration/ToggleSourceEnabled", new { id = parent }, H);
            // Sorting by Order descending with one result gives the child, order 902, ahead of its
            // parent.
            var first = (await _host.ResultAsync(App + "LdiHostConfiguration/GetSources", new { sorting = "Order desc", maxResultCount = 1 }, H))["items"][0];
            Assert.Equal(child, Id(first));
            // Toggling the parent does not change the child's enabled flag.
            Assert.True((bool)first["enabled"]);

            await _host.ResultAsync(App + "LdiHostConfiguration/DeleteHostSource", new { id = parent }, H);
            // The sum is zero only if both the parent row and its send rows are gone.
            Assert.Equal(0, Sql($@"select (select count(*) from ""HostSources"" where ""Id""={parent}) + (select count(*) from ""HostSourceSends"" where ""HostSourceId""={parent})"));
            await _host.ResultAsync(App + "LdiHostConfiguration/DeleteHostSourceKind", new { id = kind }, H);
            // Deleting the kind also removes the child source, which was still under it.
            Assert.Equal(0, Sql($@"select count(*) from ""HostSources"" where ""KindId""={kind}"));
        }

        [Fact]
        public async Task Usage_by_tenant_counts_the_rows_of_the_range_tenant_and_filter()
        {
            // A second tenant, Acme, is created so that the tenant filter and the per-tenant
            // counts can be told apart.
            var other = Sql(@"insert into ""Tenants""(""TenancyName"",""CreationTime"",""IsDeleted"",""IsActive"") values ('Acme',now(),false,true) returning ""Id""");
            // Tenant 1 gets two portfolios and two usages; Acme gets one portfolio, one failed
            // usage and two login attempts.
            Sql($@"insert into ""SearchPortfolios""(""TenantId"",""CreationTime"",""BatchType"",""ClientsCount"",""BulletinsCount"",""RestrictedClientsCount"",""SanctionedClientsCount"",""PepClientsCount"",""OfacDownload"",""Abi"",""Tpl"")
                   values (1,'2001-05-01',4,5,2,1,2,3,0,0,0),(1,'2001-06-01',2,9,1,0,0,0,0,0,0),({other},'2001-05-10',3,7,4,0,0,0,0,0,0);
                   insert into ""ServiceUsages""(""TenantId"",""CreationTime"",""ResponseTime"",""IsSuccessSearch"",""Availability"")
                   values (1,'2001-05-02',0,true,'Successful'),(1,'2001-05-04',0,true,null),({other},'2001-06-02',0,false,null);
                   insert into ""UserLoginAttempts""(""TenantId"",""CreationTime"") values ({other},'2001-05-01'),({other},'2001-05-09')");

            var all = await _host.ResultAsync(App + "LdiServiceUsage/GetServiceUsageByTenant", new { fromDate = "2001-05-01", toDate = "2001-06-01", sort = "TenantId", maxResultCount = 9 }, H);
            // Two queries are counted for the range, and the page of portfolio usage has two
            // entries.
            Assert.Equal(2, (int)all["queryCounts"]);
            Assert.Equal(1, (int)all["serviceErrors"]);
            Assert.Equal(2, (int)all["portfolioBatchUsage"]["totalCount"]);
            Assert.Equal(4, (int)all["portfolioBatchUsage"]["items"][0]["sanctionPortfoliosTransactionsCount"]);

            var acme = await _host.ResultAsync(App + "LdiServiceUsage/GetServiceUsageByTenant", new { fromDate = "2001-05-01", toDate = "2001-06-01", filter = "Acme", maxResultCount = 9 }, H);
            // Acme's single portfolio row has 7 clients and 4 bulletins; the expected 28 is their
            // product.
            Assert.Equal(28, (int)acme["portfolioBatchUsage"]["items"].AsArray().Single()["updatePortfoliosTransactionsCount"]);
            var tenants = await _host.ResultAsync(App + "LdiServiceUsage/GetTenantsWithLastUsage", new { filter = "Acme", maxResultCount = 9 }, H);
            // The last login shown is the later of Acme's two attempts, at midnight.
            Assert.Equal("2001-05-09T00:00:00", (string)tenants["items"][0]["lastLoginTime"]);
        }

        [Fact]
        public async Task Host_settings_and_tenant_limits_are_changed_and_read_back()
        {
            // Update calls are sent as PUT; the elastic port is read back from the host settings
            // below.
            await _host.ResultAsync(App + "LdiSettings/UpdateAllSettings", new { elastic = new { host = "127.0.0.1", port = 9299 } }, H, put: true);
            await _host.ResultAsync(App + "LdiTenantSettings/UpdateAllSettings", new { maximumUsers = 25, maximumPortfolios = 40 }, T, put: true);

            Assert.Equal(9299, (int)(await _host.ResultAsync(App + "LdiSettings/GetAllSettings", apiKey: H))["elastic"]["port"]);
            Assert.Equal(40, (int)(await _host.ResultAsync(App + "LdiTenantSettings/GetAllSettings", apiKey: T))["maximumPortfolios"]);
        }

        [Fact]
        public async Task Search_configurations_keep_one_default_with_its_country()
        {
            var country = Sql(@"insert into ""HostBulletinsCountries""(""TenantId"",""IsDeleted"",""Name"") values (1,false,'Ecuador') returning ""Id""");
            // Two configurations are made, only the second with a country, so the default can be
            // told by its country.
            var first = Id(await _host.ResultAsync(App + "LdiConfiguration/CreateOrUpdateSearchConfiguration", new { name = "Sanciones" }, T));
            var second = Id(await _host.ResultAsync(App + "LdiConfiguration/CreateOrUpdateSearchConfiguration", new { name = "PEP", countryId = country }, T));

            await _host.ResultAsync(App + "LdiConfiguration/SetSearchConfigurationAsDefault", new { id = first }, T);
            // After the second call only the second configuration is the default; setting one
            // clears the flag on the other.
            await _host.ResultAsync(App + "LdiConfiguration/SetSearchConfigurationAsDefault", new { id = second }, T);
            var preset = await _host.ResultAsync(App + "LdiConfiguration/GetDefaultSearchConfiguration", apiKey: T);
            Assert.Equal("Ecuador", (string)preset["country"]["name"]);
            var page = await _host.ResultAsync(App + "LdiConfiguration/GetSearchConfigurations", new { sorting = "Name", maxResultCount = 99 }, T);
            Assert.Equal(second, Id(page["items"].AsArray().Single(c => (bool)c["isDefault"])));

            // CallAsync returns the error body instead of failing, so the refusal can be checked:
            // the default configuration cannot be deleted.
            var (_, refused) = await _host.CallAsync(App + "LdiConfiguration/DeleteSearchConfiguration", new { id = second }, T);
            Assert.Equal("Not allowed", (string)refused["error"]["message"]);
            await _host.ResultAsync(App + "LdiConfiguration/DeleteSearchConfiguration", new { id = first }, T);
        }

        [Fact]
        public async Task Client_sources_page_with_counts_for_each_sort_and_delete_with_their_bulletin_sources()
        {
            // The source made through the API gets three bulletin sources, two of HostKind 0 and
            // one of HostKind 1; the SQL-made source gets one of HostKind 1.
            var own = Id(await _host.ResultAsync(App + "LdiConfiguration/CreateOrUpdateClientSource", new { download = new { url = "https://client.example/list.csv" } }, T));
            var other = Sql(@"insert into ""HostSources""(""TenantId"",""KindId"",""Enabled"",""Name"",""Order"") values (1,1,true,'zz',0) returning ""Id""");
            Sql($@"insert into ""BulletinsSources""(""HostSourceId"",""HostKind"") values ({own},0),({own},0),({own},1),({other},1)");
            // A client source without bulletin sources is listed too, with counts of zero.
            var bare = Sql(@"insert into ""HostSources""(""TenantId"",""KindId"",""Enabled"",""Name"",""Order"") values (1,1,true,'bare',0) returning ""Id""");

            // Each sort key is tried in turn, and the counts must come out the same whatever the
            // order.
            foreach (var sorting in new[] { "LdiCount desc", "Name", "IsEnabled", "LblCount" })
            {
                var page = await _host.ResultAsync(App + "LdiConfiguration/GetClientSourcesForUIList", new { sorting, maxResultCount = 99 }, T);
                // Only the two HostKind 0 rows count toward ldiCount.
                Assert.Equal(2, (int)page["items"].AsArray().Single(s => Id(s) == own)["ldiCount"]);
                Assert.Equal(0, (int)page["items"].AsArray().Single(s => Id(s) == bare)["lblCount"]);
            }

            await _host.ResultAsync(App + "LdiConfiguration/ToggleClientSourceEnabled", new { id = other }, T);
            // Enabled is cast to int so the shared Sql helper can read it; 0 means the toggle
            // turned the source off.
            Assert.Equal(0, Sql($@"select ""Enabled""::int from ""HostSources"" where ""Id""={other}"));
            await _host.ResultAsync(App + "LdiConfiguration/DeleteClientSource", new { id = other }, T);
            // Deleting a client source removes its bulletin sources too.
            Assert.Equal(0, Sql($@"select count(*) from ""BulletinsSources"" where ""HostSourceId""={other}"));
        }
    }
}
