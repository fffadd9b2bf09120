using System.Net.Http;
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
    public class HostAdministrationTests
    {
        private const string Api = "/api/services/app/";
        private readonly HostFixture _host;

        public HostAdministrationTests(HostFixture host)
        {
            _host = host;
        }

        private async Task<JsonElement> Call(string path, object body = null, bool put = false)
        {
            var client = _host.Client(HostFixture.HostKey);
            var answer = body == null ? await client.GetAsync(Api + path)
                : put ? await client.PutAsJsonAsync(Api + path, body) : await client.PostAsJsonAsync(Api + path, body);
            var json = JsonDocument.Parse(await answer.Content.ReadAsStringAsync()).RootElement;
            Assert.True(json.GetProperty("success").GetBoolean(), json.ToString());
            return json.GetProperty("result");
        }

        private long Sql(string sql)
        {
            var configuration = _host.Factory.Services.GetRequiredService<IConfiguration>();
            using var connection = new NpgsqlConnection(configuration.GetConnectionString("Default"));
            connection.Open();
            return System.Convert.ToInt64(new NpgsqlCommand(sql, connection).ExecuteScalar() ?? 0L);
        }

        [Fact]
        public async Task Sources_and_kinds_toggle_page_and_delete_with_their_children()
        {
            var kind = (await Call("LdiHostConfiguration/CreateOrUpdateHostSourceKind", new { name = "Sanciones", groupId = 1 })).GetProperty("id").GetInt32();
            var parent = (await Call("LdiHostConfiguration/CreateOrUpdateHostSource", new { name = "un", order = 901, enabled = true, kindId = kind })).GetProperty("id").GetInt32();
            var child = (await Call("LdiHostConfiguration/CreateOrUpdateHostSource", new { name = "un-2", order = 902, enabled = true, kindId = kind, parentId = parent })).GetProperty("id").GetInt32();
            Sql($@"insert into ""HostSourceAddresses""(""HostSourceId"",""Url"") values ({parent},'http://un.example');
                   insert into ""HostSourceHeaders""(""HostSourceId"",""Name"") values ({parent},'Accept');
                   insert into ""HostSourceFiles""(""HostSourceId"",""Name"") values ({parent},'un.xml');
                   insert into ""HostSourceSends""(""HostSourceId"",""Address"") values ({parent},'ops@example')");

            await Call("LdiHostConfiguration/ToggleSourceEnabled", new { id = parent });
            var page = await Call("LdiHostConfiguration/GetSources", new { sorting = "Order desc", maxResultCount = 1 });
            Assert.Equal(child, page.GetProperty("items")[0].GetProperty("id").GetInt32());
            Assert.False(page.GetProperty("items")[0].GetProperty("enabled").GetBoolean());
            Assert.Equal("un", (await Call($"LdiHostConfiguration/GetSourceForEdit?Id={parent}")).GetProperty("name").GetString());

            await Call("LdiHostConfiguration/DeleteHostSource", new { id = parent });
            Assert.Equal(0, Sql($@"select (select count(*) from ""HostSources"" where ""Id""={parent}) + (select count(*) from ""HostSourceAddresses"" where ""HostSourceId""={parent})
                                  + (select count(*) from ""HostSourceSends"" where ""HostSourceId""={parent})"));
            await Call("LdiHostConfiguration/DeleteHostSourceKind", new { id = kind });
            Assert.Equal(0, Sql($@"select count(*) from ""HostSources"" where ""KindId""={kind}"));
        }

        [Fact]
        public async Task Elasticsearch_settings_are_changed_and_read_back()
        {
            var elastic = new { host = "127.0.0.1", port = 9299, pathSearch = "ldi/_search", database = "ldi", databaseIGJ = "igj" };
            await Call("LdiSettings/UpdateAllSettings", new { elastic }, put: true);

            var read = (await Call("LdiSettings/GetAllSettings")).GetProperty("elastic");
            Assert.Equal(9299, read.GetProperty("port").GetInt32());
            Assert.Equal("ldi/_search", read.GetProperty("pathSearch").GetString());
        }

        [Fact]
        public async Task Usage_by_tenant_counts_the_rows_of_the_range_tenant_and_filter()
        {
            var other = Sql(@"insert into ""Tenants""(""TenancyName"",""Name"",""CreationTime"",""IsDeleted"",""IsActive"") values ('Acme','Acme SA',now(),false,true) returning ""Id""");
            Sql($@"insert into ""SearchPortfolios""(""TenantId"",""CreationTime"",""BatchType"",""ClientsCount"",""BulletinsCount"",""RestrictedClientsCount"",""SanctionedClientsCount"",""PepClientsCount"",""OfacDownload"",""Abi"",""Tpl"")
                   values (1,'2001-05-01',2,10,3,0,0,0,0,0,0),(1,'2001-05-20',4,5,2,1,2,3,0,0,0),(1,'2001-06-01',2,100,1,0,0,0,0,0,0),({other},'2001-05-10',3,7,4,0,0,0,0,0,0);
                   insert into ""ServiceUsages""(""TenantId"",""CreationTime"",""ResponseTime"",""IsSuccessSearch"",""Availability"")
                   values (1,'2001-05-02',0,false,null),(1,'2001-05-03',0,true,'Successful'),(1,'2001-05-04',0,true,null),({other},'2001-06-02',0,false,null);
                   insert into ""UserLoginAttempts""(""TenantId"",""CreationTime"") values ({other},'2001-05-01'),({other},'2001-05-09')");
            var range = new { fromDate = "2001-05-01", toDate = "2001-06-01", maxResultCount = 10 };

            var all = await Call("LdiServiceUsage/GetServiceUsageByTenant", range);
            Assert.Equal(3, all.GetProperty("queryCounts").GetInt32());
            Assert.Equal(1, all.GetProperty("serviceErrors").GetInt32());
            var usage = all.GetProperty("portfolioBatchUsage");
            Assert.Equal(2, usage.GetProperty("totalCount").GetInt32());
            Assert.Equal(10, usage.GetProperty("items")[0].GetProperty("newSearchPortfoliosCount").GetInt32());
            Assert.Equal(4, usage.GetProperty("items")[0].GetProperty("sanctionPortfoliosTransactionsCount").GetInt32());

            var filtered = await Call("LdiServiceUsage/GetServiceUsageByTenant", new { range.fromDate, range.toDate, filter = "Acme", sort = "TenantId desc", maxResultCount = 1 });
            Assert.Equal(28, filtered.GetProperty("portfolioBatchUsage").GetProperty("items")[0].GetProperty("updatePortfoliosTransactionsCount").GetInt32());

            var tenants = await Call("LdiServiceUsage/GetTenantsWithLastUsage", new { filter = "Acme", maxResultCount = 10 });
            Assert.Equal("2001-05-09T00:00:00", tenants.GetProperty("items")[0].GetProperty("lastLoginTime").GetString());
        }
    }
}
