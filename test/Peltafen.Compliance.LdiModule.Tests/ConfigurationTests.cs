using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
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

        private async Task<JsonElement> Call(string key, string path, object body = null, bool put = false, bool success = true)
        {
            var client = _host.Client(key);
            path = "/api/services/app/" + path;
            var answer = body == null ? await client.GetAsync(path) : put ? await client.PutAsJsonAsync(path, body) : await client.PostAsJsonAsync(path, body);
            var json = JsonDocument.Parse(await answer.Content.ReadAsStringAsync()).RootElement;
            Assert.True(json.GetProperty("success").GetBoolean() == success, json.ToString());
            return json.GetProperty("result");
        }

        private long Sql(string sql)
        {
            using var connection = new NpgsqlConnection(_host.Factory.Services.GetRequiredService<IConfiguration>().GetConnectionString("Default"));
            connection.Open();
            return System.Convert.ToInt64(new NpgsqlCommand(sql, connection).ExecuteScalar());
        }

        private static int Id(JsonElement result) => result.GetProperty("id").GetInt32();

        private const string H = HostFixture.HostKey, T = HostFixture.TenantKey;

        [Fact]
        public async Task Sources_and_kinds_toggle_page_and_delete_with_their_children()
        {
            var kind = Id(await Call(H, "LdiHostConfiguration/CreateOrUpdateHostSourceKind", new { name = "Sanciones" }));
            var parent = Id(await Call(H, "LdiHostConfiguration/CreateOrUpdateHostSource", new { name = "un", order = 901, kindId = kind }));
            var child = Id(await Call(H, "LdiHostConfiguration/CreateOrUpdateHostSource", new { name = "un-2", order = 902, kindId = kind, parentId = parent }));
            Sql($@"insert into ""HostSourceAddresses""(""HostSourceId"") values ({parent}); insert into ""HostSourceSends""(""HostSourceId"") values ({parent})");

            await Call(H, "LdiHostConfiguration/ToggleSourceEnabled", new { id = parent });
            var first = (await Call(H, "LdiHostConfiguration/GetSources", new { sorting = "Order desc", maxResultCount = 1 })).GetProperty("items")[0];
            Assert.Equal(child, Id(first));
            Assert.True(first.GetProperty("enabled").GetBoolean());

            await Call(H, "LdiHostConfiguration/DeleteHostSource", new { id = parent });
            Assert.Equal(0, Sql($@"select (select count(*) from ""HostSources"" where ""Id""={parent}) + (select count(*) from ""HostSourceSends"" where ""HostSourceId""={parent})"));
            await Call(H, "LdiHostConfiguration/DeleteHostSourceKind", new { id = kind });
            Assert.Equal(0, Sql($@"select count(*) from ""HostSources"" where ""KindId""={kind}"));
        }

        [Fact]
        public async Task Usage_by_tenant_counts_the_rows_of_the_range_tenant_and_filter()
        {
            var other = Sql(@"insert into ""Tenants""(""TenancyName"",""CreationTime"",""IsDeleted"",""IsActive"") values ('Acme',now(),false,true) returning ""Id""");
            Sql($@"insert into ""SearchPortfolios""(""TenantId"",""CreationTime"",""BatchType"",""ClientsCount"",""BulletinsCount"",""RestrictedClientsCount"",""SanctionedClientsCount"",""PepClientsCount"",""OfacDownload"",""Abi"",""Tpl"")
                   values (1,'2001-05-01',4,5,2,1,2,3,0,0,0),(1,'2001-06-01',2,9,1,0,0,0,0,0,0),({other},'2001-05-10',3,7,4,0,0,0,0,0,0);
                   insert into ""ServiceUsages""(""TenantId"",""CreationTime"",""ResponseTime"",""IsSuccessSearch"",""Availability"")
                   values (1,'2001-05-02',0,true,'Successful'),(1,'2001-05-04',0,true,null),({other},'2001-06-02',0,false,null);
                   insert into ""UserLoginAttempts""(""TenantId"",""CreationTime"") values ({other},'2001-05-01'),({other},'2001-05-09')");

            var all = await Call(H, "LdiServiceUsage/GetServiceUsageByTenant", new { fromDate = "2001-05-01", toDate = "2001-06-01", sort = "TenantId", maxResultCount = 9 });
            Assert.Equal(2, all.GetProperty("queryCounts").GetInt32());
            Assert.Equal(1, all.GetProperty("serviceErrors").GetInt32());
            Assert.Equal(2, all.GetProperty("portfolioBatchUsage").GetProperty("totalCount").GetInt32());
            Assert.Equal(4, all.GetProperty("portfolioBatchUsage").GetProperty("items")[0].GetProperty("sanctionPortfoliosTransactionsCount").GetInt32());

            var acme = await Call(H, "LdiServiceUsage/GetServiceUsageByTenant", new { fromDate = "2001-05-01", toDate = "2001-06-01", filter = "Acme", maxResultCount = 9 });
            Assert.Equal(28, acme.GetProperty("portfolioBatchUsage").GetProperty("items").EnumerateArray().Single().GetProperty("updatePortfoliosTransactionsCount").GetInt32());
            var tenants = await Call(H, "LdiServiceUsage/GetTenantsWithLastUsage", new { filter = "Acme", maxResultCount = 9 });
            Assert.Equal("2001-05-09T00:00:00", tenants.GetProperty("items")[0].GetProperty("lastLoginTime").GetString());
        }

        [Fact]
        public async Task Host_settings_and_tenant_limits_are_changed_and_read_back()
        {
            await Call(H, "LdiSettings/UpdateAllSettings", new { elastic = new { host = "127.0.0.1", port = 9299 } }, put: true);
            await Call(T, "LdiTenantSettings/UpdateAllSettings", new { maximumUsers = 25, maximumPortfolios = 40 }, put: true);

            Assert.Equal(9299, (await Call(H, "LdiSettings/GetAllSettings")).GetProperty("elastic").GetProperty("port").GetInt32());
            Assert.Equal(40, (await Call(T, "LdiTenantSettings/GetAllSettings")).GetProperty("maximumPortfolios").GetInt32());
        }

        [Fact]
        public async Task Search_configurations_keep_one_default_with_its_country()
        {
            var country = Sql(@"insert into ""HostBulletinsCountries""(""TenantId"",""IsDeleted"",""Name"") values (1,false,'Ecuador') returning ""Id""");
            var first = Id(await Call(T, "LdiConfiguration/CreateOrUpdateSearchConfiguration", new { name = "Sanciones" }));
            var second = Id(await Call(T, "LdiConfiguration/CreateOrUpdateSearchConfiguration", new { name = "PEP", countryId = country }));

            await Call(T, "LdiConfiguration/SetSearchConfigurationAsDefault", new { id = first });
            await Call(T, "LdiConfiguration/SetSearchConfigurationAsDefault", new { id = second });
            var preset = await Call(T, "LdiConfiguration/GetDefaultSearchConfiguration");
            Assert.Equal("Ecuador", preset.GetProperty("country").GetProperty("name").GetString());
            var page = await Call(T, "LdiConfiguration/GetSearchConfigurations", new { sorting = "Name", maxResultCount = 99 });
            Assert.Equal(second, Id(page.GetProperty("items").EnumerateArray().Single(c => c.GetProperty("isDefault").GetBoolean())));

            await Call(T, "LdiConfiguration/DeleteSearchConfiguration", new { id = second }, success: false);
            await Call(T, "LdiConfiguration/DeleteSearchConfiguration", new { id = first });
        }

        [Fact]
        public async Task Client_sources_page_with_counts_for_each_sort_and_delete_with_their_bulletin_sources()
        {
            var own = Id(await Call(T, "LdiConfiguration/CreateOrUpdateClientSource", new { download = new { url = "https://client.example/list.csv" } }));
            var other = Sql(@"insert into ""HostSources""(""TenantId"",""KindId"",""Enabled"",""Name"",""Order"") values (1,1,true,'zz',0) returning ""Id""");
            Sql($@"insert into ""BulletinsSources""(""HostSourceId"",""HostKind"") values ({own},0),({own},0),({own},1),({other},1)");

            foreach (var sorting in new[] { "LdiCount desc", "Name", "IsEnabled", "LblCount" })
            {
                var page = await Call(T, "LdiConfiguration/GetClientSourcesForUIList", new { sorting, maxResultCount = 99 });
                Assert.Equal(2, page.GetProperty("items").EnumerateArray().Single(s => Id(s) == own).GetProperty("ldiCount").GetInt32());
            }

            await Call(T, "LdiConfiguration/ToggleClientSourceEnabled", new { id = other });
            Assert.Equal(0, Sql($@"select ""Enabled""::int from ""HostSources"" where ""Id""={other}"));
            await Call(T, "LdiConfiguration/DeleteClientSource", new { id = other });
            Assert.Equal(0, Sql($@"select count(*) from ""BulletinsSources"" where ""HostSourceId""={other}"));
        }
    }
}
