using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;
using Peltafen.Compliance.Web.Host;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// Starts the real host once, on a fresh PostgreSQL database, for every test of the collection,
    /// with the Elasticsearch stand-in (stubs/elasticsearch) on a port of its own ($LDI_TEST_ES_PORT, else a free one).
    /// </summary>
    public class HostFixture : IDisposable
    {
        public const string HostKey = "ldi-host-key";
        public const string TenantKey = "ldi-tenant-key";
        private static readonly string Database = Environment.GetEnvironmentVariable("LDI_TEST_DB") ?? "ldi_test";
        private const string Server = "Host=127.0.0.1;Port=5432;Username=ldi;Password=ldi";

        public WebApplicationFactory<Program> Factory { get; }

        public string ElasticUrl { get; }

        private readonly Process _elastic;

        public HostFixture()
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                new NpgsqlCommand($"DROP DATABASE IF EXISTS {Database} WITH (FORCE)", connection).ExecuteNonQuery();
            }

            Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
                b.UseSetting("ConnectionStrings:Default", Server + ";Database=" + Database));

            var port = int.TryParse(Environment.GetEnvironmentVariable("LDI_TEST_ES_PORT"), out var p) ? p : FreePort();
            ElasticUrl = "http://127.0.0.1:" + port;
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "elasticsearch", "server.py")))
                root = Path.GetDirectoryName(root);
            _elastic = Process.Start("python3", $"\"{Path.Combine(root, "stubs", "elasticsearch", "server.py")}\" {port}");
            using (var client = new HttpClient())
                for (var i = 0; i < 50 && !Answers(client); i++)
                    System.Threading.Thread.Sleep(100);

            // The host's search settings point at the stand-in.
            var elastic = new { host = "127.0.0.1", port, useSSL = false, pathSearch = "", pathRelatedItems = "", apiKeyName = "", apiKeyValue = "", database = "ldi", databaseIGJ = "igj" };
            Client(HostKey).PutAsJsonAsync("/api/services/app/LdiSettings/UpdateAllSettings", new { elastic }).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Indexes (or replaces) a document in the Elasticsearch stand-in.
        /// </summary>
        public async Task IndexAsync(string index, string id, object document)
        {
            using (var client = new HttpClient())
                (await client.PutAsJsonAsync($"{ElasticUrl}/{index}/_doc/{id}?refresh=true", document)).EnsureSuccessStatusCode();
        }

        private bool Answers(HttpClient client)
        {
            try { return client.GetAsync(ElasticUrl).Result.IsSuccessStatusCode; }
            catch (AggregateException) { return false; }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public HttpClient Client(string apiKey = null)
        {
            var client = Factory.CreateClient();
            if (apiKey != null)
                client.DefaultRequestHeaders.Add(ApiKeyAuthenticationHandler.HeaderName, apiKey);
            return client;
        }

        public void Dispose()
        {
            Factory.Dispose();
            _elastic.Kill(true);
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
