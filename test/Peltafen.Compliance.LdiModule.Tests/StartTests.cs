/*
 * Checks request signing on the shared host. Calls with no key or an unknown key get 401, while
 * the host key and the tenant key each reach a service of their own side and get a wrapped answer
 * with success true.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class StartTests
    {
        private readonly HostFixture _host;

        public StartTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task Unsigned_and_wrongly_signed_calls_get_401()
        {
            // Client() without a key sends the request unsigned.
            var unsigned = await _host.Client().GetAsync("/api/services/app/LdiTenantSettings/GetAllSettings");
            var wrongKey = await _host.Client("no-such-key").GetAsync("/api/services/app/LdiTenantSettings/GetAllSettings");

            Assert.Equal(HttpStatusCode.Unauthorized, unsigned.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, wrongKey.StatusCode);
        }

        [Fact]
        public async Task Signed_reads_answer_as_host_and_as_tenant()
        {
            // The host key calls a host configuration service, and the tenant key calls a tenant
            // settings service.
            var asHost = await _host.Client(HostFixture.HostKey).GetAsync("/api/services/app/LdiHostConfiguration/GetSourceKindsForSelect");
            var asTenant = await _host.Client(HostFixture.TenantKey).GetAsync("/api/services/app/LdiTenantSettings/GetAllSettings");

            var hostBody = await asHost.Content.ReadAsStringAsync();
            var tenantBody = await asTenant.Content.ReadAsStringAsync();
            // The body is the assertion message, so a failing status shows the server's error
            // text.
            Assert.True(asHost.IsSuccessStatusCode, hostBody);
            Assert.True(asTenant.IsSuccessStatusCode, tenantBody);
            Assert.Contains("\"success\":true", hostBody);
            Assert.Contains("\"success\":true", tenantBody);
        }
    }
}
