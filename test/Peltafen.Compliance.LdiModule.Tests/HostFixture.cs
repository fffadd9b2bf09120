using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;
using Peltafen.Compliance.Web.Host;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// Starts the real host once, on a fresh, empty PostgreSQL database, for every test of the collection,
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
            // Npgsql reads the switch once, at its first command: before the one below, not at the host's start.
            AppContext.SetSwitch("Npgsql.EnableStoredProcedureCompatMode", true);
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                new NpgsqlCommand($"DROP DATABASE IF EXISTS {Database} WITH (FORCE)", connection).ExecuteNonQuery();
                // Existing and empty, as .ci/run leaves the program's database: the host makes the module's tables itself.
                new NpgsqlCommand($"CREATE DATABASE {Database} OWNER ldi", connection).ExecuteNonQuery();
            }

            Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
                b.UseSetting("ConnectionStrings:Default", Server + ";Database=" + Database));

            var port = int.TryParse(Environment.GetEnvironmentVariable("LDI_TEST_ES_PORT"), out var p) ? p : FreePort();
            ElasticUrl = "http://127.0.0.1:" + port;
            _elastic = StartStandIn("stubs/elasticsearch/server.py", port.ToString());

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

        /// <summary>
        /// Starts a python3 stand-in server of stubs/ from the repository root and waits for the line it prints once it listens.
        /// </summary>
        public static Process StartStandIn(string script, string arguments)
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, script)))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var process = Process.Start(new ProcessStartInfo("python3", $"{script} {arguments}") { WorkingDirectory = root, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();
            return process;
        }

        public static int FreePort()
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

        /// <summary>
        /// Calls the path with the key: GET without a body, else POST (or PUT); answers the status and the JSON body.
        /// </summary>
        public async Task<(HttpStatusCode Status, JsonNode Body)> CallAsync(string path, object body = null, string apiKey = TenantKey, bool put = false)
        {
            var client = Client(apiKey);
            var response = body == null ? await client.GetAsync(path) : put ? await client.PutAsJsonAsync(path, body) : await client.PostAsJsonAsync(path, body);
            return (response.StatusCode, JsonNode.Parse(await response.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// Calls an application service as CallAsync does, asserts its success (its failure with success false) and answers its result.
        /// </summary>
        public async Task<JsonNode> ResultAsync(string path, object body = null, string apiKey = TenantKey, bool put = false, bool success = true)
        {
            var (_, json) = await CallAsync(path, body, apiKey, put);
            Assert.True((bool)json["success"] == success, json.ToJsonString());
            return json["result"];
        }

        /// <summary>
        /// Runs made-input SQL on the test database; answers the first value it selects.
        /// </summary>
        public object Sql(string sql, params (string Name, object Value)[] parameters)
        {
            using var connection = new NpgsqlConnection(Server + ";Database=" + Database);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            return command.ExecuteScalar();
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
