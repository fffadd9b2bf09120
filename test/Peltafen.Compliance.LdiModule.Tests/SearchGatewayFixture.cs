/*
 * Runs a local search gateway process for the tests and redirects the host's outbound gateway
 * settings to it. The constructor picks a free port, writes Data to a temporary JSON file named
 * after that port and starts the Python script with both. PointHost then rewrites the
 * application-level port and host settings, and Dispose kills the process. PointHost resolves
 * ISettingManager from IocManager.Instance, so it needs the host's container to be running
 * already.
 */
using System;
using System.Diagnostics;
using System.IO;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Threading;

namespace Peltafen.Compliance.LdiModule.Tests
{
    /// <summary>
    /// Starts the search gateway stand-in (stubs/search-gateway) on a free port with the data file the tests write,
    /// and points the host's gateway settings at it.
    /// </summary>
    public class SearchGatewayFixture : IDisposable
    {
        /// <summary>
        /// Each key groups records. Apart from the gafi list, every entry also holds a "when"
        /// object of request values. Tests query these exact values, so edits here must keep them
        /// in step.
        /// </summary>
        public const string Data = @"{
 ""gafi"": [{""record"": {""CountryCode"": ""KP"", ""CountryName"": ""Corea del Norte""}}, {""record"": {""CountryCode"": ""MM"", ""CountryName"": ""Myanmar""}}],
 ""Buscar"": [{""when"": {""Term"": ""Juan Perez""}, ""record"": {""attr_Certificate_URL"": ""http://b/1.pdf""}}, {""when"": {""Term"": ""Juan Perez""}, ""record"": {""attr_Certificate_URL"": ""http://b/2.pdf""}}],
 ""InformacionFiscalPack"": [{""when"": {""idTributaria"": ""1790011674001""}, ""record"": {""RazonSocial"": ""COMERCIAL ANDINA S.A.""}}],
 ""MasInformacionPack"": [{""when"": {""codigo"": ""OFAC-1"", ""fuente"": ""OFAC""}, ""record"": {""documentoiddatasource"": ""1001"", ""etiquetas"": ""SANCIONES""}}],
 ""PackArgentinaSO"": [{""when"": {""identificacion"": ""20123456""}, ""record"": {""identificacion"": ""20123456"", ""valor1"": ""GOMEZ CARLOS""}}],
 ""GafiPack"": [{""when"": {""tipo_documento"": ""DNI"", ""identificacion"": ""20123456"", ""sexo"": ""M""}, ""record"": {""cliente"": ""GOMEZ CARLOS""}},
   {""when"": {""tipo_documento"": ""CUIT"", ""identificacion"": ""30712345678""}, ""record"": {""cliente"": ""LOGISTICA SUR SRL""}}],
 ""AntecedentesPenalesPack"": [{""when"": {""identification"": ""1712345678""}, ""record"": {""StringOut"": ""REGISTRA ANTECEDENTES"", ""Crime"": ""ROBO""}}],
 ""ProcesosJudicialesPack"": [{""when"": {""identification"": ""1712345678""}, ""record"": {""JudicialProcesses"": [{""process_number"": ""17230-2021-00123"", ""date_added"": ""2021-03-05""}]}}]
}";

        private readonly Process _process;
        /// <summary>
        /// Set after the first PointHost call, so later callers skip rewriting settings that
        /// already point here.
        /// </summary>
        private bool _hostPointed;

        public SearchGatewayFixture()
        {
            Port = HostFixture.FreePort();

            // Putting the port in the file name keeps fixtures on different ports from overwriting
            // each other's data.
            var dataFile = Path.Combine(Path.GetTempPath(), $"search-gateway-{Port}.json");
            File.WriteAllText(dataFile, Data);
            _process = HostFixture.StartStandIn("stubs/search-gateway/search_gateway.py", $"--port {Port} --data \"{dataFile}\"");
        }

        public int Port { get; }

        /// <summary>
        /// Points the started host's gateway settings at this stand-in (once).
        /// </summary>
        public void PointHost()
        {
            if (_hostPointed)
                return;
            // These services all take a bare port, while the Gafi setting below takes host:port.
            foreach (var name in new[] { "App.Ldi.Bulletins.Port", "App.PackArgentina.Port", "App.PackArgentinaDC.Port", "App.PackArgentinaSO.Port", "App.Ldi.EcuadorEndpoint.Port" })
                ChangeSetting(name, Port.ToString());
            ChangeSetting("App.Ldi.Gafi.Host", "127.0.0.1:" + Port);
            _hostPointed = true;
        }

        public static void ChangeSetting(string name, string value)
        {
            // Blocks until the change is stored. It is an application-level setting, not a
            // per-tenant one.
            AsyncHelper.RunSync(() => IocManager.Instance.Resolve<ISettingManager>().ChangeSettingForApplicationAsync(name, value));
        }

        public void Dispose()
        {
            // Only the process is stopped; the data file is left in the temporary folder.
            _process.Kill();
            _process.Dispose();
        }
    }
}
