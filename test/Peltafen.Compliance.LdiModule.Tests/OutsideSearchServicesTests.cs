/*
 * Tests app and public endpoints that forward to outside search services through
 * SearchGatewayFixture. The class receives that fixture through IClassFixture, and the constructor
 * calls PointHost before every test. Assertions compare answers against values known for specific
 * inputs, and check database effects on credit wallets and usage rows. Tests that change SSL or
 * password settings restore them in finally, so later tests find the usual settings.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    [Collection("host")]
    public class OutsideSearchServicesTests : IClassFixture<SearchGatewayFixture>
    {
        private const string App = "/api/services/app/";
        private readonly HostFixture _host;

        public OutsideSearchServicesTests(HostFixture host, SearchGatewayFixture gateway)
        {
            _host = host;
            // xUnit builds a new class instance for each test, so this call runs once per test,
            // not once per class.
            gateway.PointHost();
        }

        /// <summary>
        /// Convert.ToInt64 accepts whatever numeric type the scalar comes back as; a direct (long)
        /// unboxing would throw if the value were a boxed int.
        /// </summary>
        private long Scalar(string sql) => Convert.ToInt64(_host.Sql(sql));

        [Fact]
        public async Task Gafi_list_comes_from_the_gateway()
        {
            var (_, body) = await _host.CallAsync(App + "LdiEvaluation/GetGafiInfo");

            // The comparison is ordered, so the country codes must arrive in exactly this
            // sequence.
            Assert.Equal(new[] { "KP", "MM" }, body["result"].AsArray().Select(r => (string)r["countryCode"]));
        }

        [Fact]
        public async Task Bulletins_of_the_term_are_found_and_an_unknown_term_finds_none()
        {
            var (_, found) = await _host.CallAsync(App + "LdiEvaluation/SearchBulletins", new { searchCriteria = "juan perez" });
            var (_, none) = await _host.CallAsync(App + "LdiEvaluation/SearchBulletins", new { searchCriteria = "nadie" });

            // A term with bulletins gives status 0 and two certificate URLs; an unknown term gives
            // status 1 and an empty list.
            Assert.Equal(new[] { "http://b/1.pdf", "http://b/2.pdf" }, found["result"]["certificateUrls"].AsArray().Select(u => (string)u));
            Assert.Equal(0, (int)found["result"]["status"]);
            Assert.Empty(none["result"]["certificateUrls"].AsArray());
            Assert.Equal(1, (int)none["result"]["status"]);
        }

        [Fact]
        public async Task Tax_data_and_more_information_of_the_terms_sent()
        {
            // One tax id is known and returns a company record; the other returns null data rather
            // than an error.
            var (_, tax) = await _host.CallAsync(App + "LdiEvaluation/GetInformacionFiscal?idTributaria=1790011674001");
            var (_, noTax) = await _host.CallAsync(App + "LdiEvaluation/GetInformacionFiscal?idTributaria=1790099999001");
            var (_, more) = await _host.CallAsync(App + "LdiEvaluation/GetMoreInformation?codigo=OFAC-1&fuente=OFAC");

            Assert.Equal("COMERCIAL ANDINA S.A.", (string)tax["result"]["data"]["razonSocial"]);
            Assert.Null(noTax["result"]["data"]);
            Assert.Equal("SANCIONES", (string)more["result"]["data"][0]["labels"]);
        }

        [Fact]
        public async Task Pack_argentina_so_and_dc_through_both_branches()
        {
            // The DC lookup has two branches: a DNI with sexo, and a CUIT with an empty sexo.
            var (_, so) = await _host.CallAsync(App + "LdiEvaluation/GetPackArgentinaSO?identificacion=20123456");
            var (_, dni) = await _host.CallAsync(App + "LdiEvaluation/GetPackArgentinaDC?tipo_documento=DNI&identificacion=20123456&sexo=M");
            var (_, cuit) = await _host.CallAsync(App + "LdiEvaluation/GetPackArgentinaDC?tipo_documento=CUIT&identificacion=30712345678&sexo=");

            Assert.Equal("GOMEZ CARLOS", (string)so["result"]["data"][0]["customer"]);
            Assert.Equal("GOMEZ CARLOS", (string)dni["result"]["data"][0]["customer"]);
            Assert.Equal("LOGISTICA SUR SRL", (string)cuit["result"]["data"][0]["customer"]);
        }

        [Fact]
        public async Task Ecuador_packs_find_the_record_check_the_terms_and_find_nothing_for_others()
        {
            var (_, found) = await _host.CallAsync(App + "LdiPackEcuador/SearchAntecedentesPenales", new { identification = "1712345678", fingerprint = "V1" });
            var (_, processes) = await _host.CallAsync(App + "LdiPackEcuador/SearchProcesosJudiciales", new { identification = "1712345678", fingerprint = "V1" });
            var (_, none) = await _host.CallAsync(App + "LdiPackEcuador/SearchAntecedentesPenales", new { identification = "0000000000", fingerprint = "V1" });
            // Empty identification and fingerprint are reported back as two errors rather than
            // failing the call.
            var (_, invalid) = await _host.CallAsync(App + "LdiPackEcuador/SearchProcesosJudiciales", new { identification = "", fingerprint = "" });

            Assert.Equal("ROBO", (string)found["result"]["crime"]);
            Assert.Equal("17230-2021-00123", (string)processes["result"]["judicialProcesses"][0]["process_number"]);
            Assert.False((bool)none["result"]["found"]);
            Assert.Equal(2, invalid["result"]["errors"].AsArray().Count);
        }

        [Fact]
        public async Task The_ecuador_api_debits_the_wallet_writes_its_rows_and_answers_403_once_the_credits_are_spent()
        {
            // The slug is already SQL-quoted and includes the bracketed route, as usage rows store
            // it in ServiceSlug.
            const string Slug = "'[api/ldi/packs/ECU/v1/antecedentes-penales] EcuadorAntecedentesPenalesPackSearch'";
            var statuses = new HttpStatusCode[4];
            // The criminal-records wallet starts with three credits: the calls bring it to 2, 1
            // and 0, and the fourth call is answered with 403.
            for (var i = 0; i < 4; i++)
                statuses[i] = (await _host.CallAsync("/api/ldi/packs/ECU/v1/antecedentes-penales?identification=1712345678")).Status;
            // Judicial processes still answer 200 after the other wallet is exhausted, because the
            // credits are checked per service.
            var (status, processes) = await _host.CallAsync("/api/ldi/packs/ECU/v1/procesos-judiciales?identification=1712345678");

            Assert.Equal(new[] { HttpStatusCode.OK, HttpStatusCode.OK, HttpStatusCode.OK, HttpStatusCode.Forbidden }, statuses);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("17230-2021-00123", (string)processes["judicialProcesses"][0]["process_number"]);
            // The wallet joined by this service's slug is left at zero credits.
            Assert.Equal(0, Scalar("select \"NumberOfCredits\" from \"ApiKeyUsageWallets\" w join \"ExternalServices\" s on s.\"Id\" = w.\"ExternalServiceId\" where s.\"Slug\" = 'EcuadorAntecedentesPenalesPackSearch'"));
            // Only the three charged calls wrote usage rows linked to a transaction; the refused
            // fourth call did not.
            Assert.Equal(3, Scalar($"select count(*) from \"ServiceUsages\" u join \"ExternalServiceTransactions\" t on t.\"Id\" = u.\"ExternalServiceTransactionId\" where u.\"ServiceSlug\" = {Slug}"));
        }

        [Fact]
        public async Task Gafi_and_pack_argentina_so_dc_take_https_from_their_settings()
        {
            // Each of these three services reads its own UseSSL setting.
            var names = new[] { "App.Ldi.Gafi.UseSSL", "App.PackArgentinaSO.UseSSL", "App.PackArgentinaDC.UseSSL" };
            foreach (var name in names)
                SearchGatewayFixture.ChangeSetting(name, "true");
            try
            {
                // The stand-in speaks plain HTTP, so each call sent over https fails.
                var (_, gafi) = await _host.CallAsync(App + "LdiEvaluation/GetGafiInfo");
                var (_, so) = await _host.CallAsync(App + "LdiEvaluation/GetPackArgentinaSO?identificacion=20123456");
                var (_, dc) = await _host.CallAsync(App + "LdiEvaluation/GetPackArgentinaDC?tipo_documento=DNI&identificacion=20123456&sexo=M");

                Assert.All(new[] { gafi, so, dc }, r => Assert.False((bool)r["success"]));
            }
            finally
            {
                // Turns SSL off again for later tests in the shared collection.
                foreach (var name in names)
                    SearchGatewayFixture.ChangeSetting(name, "false");
            }
        }

        [Fact]
        public async Task A_gateway_refusing_the_credentials_fails_the_call_without_charging()
        {
            // The sum covers every wallet, so a charge to any service would change it.
            const string Credits = "select sum(\"NumberOfCredits\") from \"ApiKeyUsageWallets\"";
            SearchGatewayFixture.ChangeSetting("App.Ldi.Gafi.Password", "wrong");
            SearchGatewayFixture.ChangeSetting("App.Ldi.EcuadorEndpoint.Password", "wrong");
            try
            {
                // The credits are read after the passwords are changed but before any call.
                var credits = Scalar(Credits);
                var (_, gafi) = await _host.CallAsync(App + "LdiEvaluation/GetGafiInfo");
                // Goes through the raw client with the tenant key, so the HTTP status is read
                // directly rather than a wrapped success flag.
                var ecuador = await _host.Client(HostFixture.TenantKey).GetAsync("/api/ldi/packs/ECU/v1/procesos-judiciales?identification=1712345678");

                Assert.False((bool)gafi["success"]);
                Assert.Equal(HttpStatusCode.InternalServerError, ecuador.StatusCode);
                // Neither failed call changed any wallet.
                Assert.Equal(credits, Scalar(Credits));
            }
            finally
            {
                // Puts back the passwords the gateway accepts.
                SearchGatewayFixture.ChangeSetting("App.Ldi.Gafi.Password", "ldi");
                SearchGatewayFixture.ChangeSetting("App.Ldi.EcuadorEndpoint.Password", "ldi");
            }
        }
    }
}
