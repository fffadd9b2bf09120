using System;
using System.Net.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;
using Peltafen.Compliance.Web.Host;
using Xunit;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// Starts the real host once, on a fresh PostgreSQL database, for every test of the collection.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public const string HostKey = "ldi-host-key";
        public const string TenantKey = "ldi-tenant-key";
        private static readonly string Database = Environment.GetEnvironmentVariable("LDI_TEST_DB") ?? "ldi_test";
        private const string Server = "Host=127.0.0.1;Port=5432;Username=ldi;Password=ldi";

        public WebApplicationFactory<Program> Factory { get; }

        public HostFixture()
        {
            // Npgsql reads the switch once, at its first command: before the one below, not at the host's start.
            AppContext.SetSwitch("Npgsql.EnableStoredProcedureCompatMode", true);
            using (var connection = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                connection.Open();
                new NpgsqlCommand($"DROP DATABASE IF EXISTS {Database} WITH (FORCE)", connection).ExecuteNonQuery();
            }

            Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
                b.UseSetting("ConnectionStrings:Default", Server + ";Database=" + Database));
        }

        public HttpClient Client(string apiKey = null)
        {
            var client = Factory.CreateClient();
            if (apiKey != null)
                client.DefaultRequestHeaders.Add(ApiKeyAuthenticationHandler.HeaderName, apiKey);
            return client;
        }

        public void Dispose() => Factory.Dispose();
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
