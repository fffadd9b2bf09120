/*
 * Runs one command-line verb against the resolved application services and reports to the console.
 * It returns 0 on success and 2 for an unknown or malformed verb. Each verb resolves its services
 * from the IoC resolver. The sync and init-tenant verbs first print the source manifest, then run
 * every registered service in Order; each run is wrapped so that a failure is printed and the next
 * service still runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Newtonsoft.Json;
using Peltafen.Compliance.Data.Rules;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.RiskMatrix;
using Peltafen.Compliance.RiskMatrix.Functions;
using Peltafen.Compliance.RiskMatrix.Parametrization;
using Peltafen.Compliance.XmlFileSources;

namespace Peltafen.Compliance.Web.Host
{
    /// <summary>
    /// What the host does when started with a verb instead of serving: it calls the module's classes that the rest of
    /// the application calls (host data sync, tenant set-up, segmented info, repositories, risk matrix) and prints the result.
    /// </summary>
    public static class HostVerbs
    {
        public const string Usage = "verbs: sync | init-tenant <from> <to> | segmented-info <tenantId> <personId> [<rule.json>] | repositories [<name>] | risk <tenantId> <personId> [<result>=<igr> ...]";

        public static async Task<int> RunAsync(IIocResolver ioc, string[] args)
        {
            // args must hold at least one element. The when guards send a verb with too few
            // arguments to the usage text; for example, "risk 5" falls to default and returns 2.
            switch (args[0])
            {
                case "sync":
                    // Printing the manifest also registers its kinds with HostSourceKind before
                    // any service runs.
                    PrintManifest();
                    foreach (var service in ioc.ResolveAll<IHostDataSyncronizationService>().OrderBy(x => x.Order))
                        await RunAsync(service.GetType().Name, service.SyncronizeAcrossDatabasesAsync);
                    return 0;
                // Both numbers are parsed inside each initializer's call. A non-numeric argument
                // therefore shows up as each initializer's printed failure and does not stop the
                // loop.
                case "init-tenant" when args.Length == 3:
                    PrintManifest();
                    foreach (var initializer in ioc.ResolveAll<ITenantInitializer>().OrderBy(x => x.Order))
                        await RunAsync(initializer.GetType().Name, () => initializer.InitializeTenantAsync(int.Parse(args[1]), int.Parse(args[2])));
                    return 0;
                case "segmented-info" when args.Length >= 3:
                    // The ids are parsed before the call, so a bad tenant or person id throws out
                    // of RunAsync instead of being printed.
                    return await SegmentedInfoAsync(ioc, int.Parse(args[1]), long.Parse(args[2]), args.Length > 3 ? args[3] : null);
                case "repositories":
                    var provider = ioc.Resolve<LdiRepositoryProvider>();
                    // With a name given, the single lookup is wrapped in an array and a null
                    // result is filtered out, so both branches give a sequence. Both pass null as
                    // the first argument.
                    var repositories = args.Length > 1
                        ? new[] { await provider.GetRepositoryAsync(null, args[1]) }.Where(x => x != null)
                        : await provider.GetRepositoriesAsync(null);
                    // An empty sequence prints the fallback text; when no name was given, it reads
                    // "no repository named " followed by nothing.
                    Console.WriteLine($"{provider.Caption}: {string.Join(", ", repositories.Select(x => x.Name).DefaultIfEmpty("no repository named " + args.ElementAtOrDefault(1)))}");
                    return 0;
                case "risk" when args.Length >= 3:
                    // Single throws unless exactly one registered function has this name.
                    var function = ioc.ResolveAll<IRiskMatrixConceptFunction>().Single(x => x.FunctionName == "LdiEvaluationsRiskIndicator");
                    var map = new FunctionConceptIgrMapOptionCollection();
                    // Each extra argument is split at '='. For example, "high=3" maps option high
                    // to IGR 3, while an argument with no '=' throws on pair[1].
                    foreach (var pair in args.Skip(3).Select(x => x.Split('=')))
                        map[pair[0]] = int.Parse(pair[1]);
                    using (var context = await ioc.Resolve<ComplianceDbContextFactory>().CreateAsync())
                    {
                        // The computation has no period bounds and uses empty parameter and range
                        // collections, so only the map options change between runs.
                        var result = function.ComputeIgr(context, int.Parse(args[1]), long.Parse(args[2]), null, null, new FunctionParameterCollection(), new RangeConceptItemCollection(), map);
                        Console.WriteLine($"{function.FunctionName} (options {string.Join(", ", function.GetIgrMapOptions(null).Select(x => x.Name))}): value {result.Value ?? "none"}, IGR {result.Igr?.ToString() ?? "none"}");
                    }
                    return 0;
                default:
                    Console.WriteLine(Usage);
                    return 2;
            }
        }

        private static async Task<int> SegmentedInfoAsync(IIocResolver ioc, int tenantId, long personId, string ruleFile)
        {
            // The session switches to the tenant for the scope of the unit of work and goes back
            // when the scope is disposed.
            using (ioc.Resolve<IAbpSession>().Use(tenantId, null))
            using (var uow = ioc.Resolve<IUnitOfWorkManager>().Begin())
            {
                var service = ioc.Resolve<LdiSegmentedInfoService>();
                foreach (var dataSet in await service.GetDataSetsAsync(tenantId))
                    Console.WriteLine($"{service.ServiceName}: data set {dataSet.Name} ({dataSet.Code}): takes {dataSet.Takes}, matches {dataSet.Matches}, compatible {dataSet.Compatible}");
                if (ruleFile != null)
                {
                    // The rule file is read and deserialized only when one is given; a missing
                    // file throws out of the verb.
                    var result = await service.ExecuteRuleAsync(tenantId, personId, JsonConvert.DeserializeObject<Rule>(File.ReadAllText(ruleFile)));
                    Console.WriteLine($"rule {result.Rule.Id} for person {personId}: {(result.Passed ? "passed" : "not passed")}");
                }
                await uow.CompleteAsync();
            }
            return 0;
        }

        private static void PrintManifest()
        {
            var manifest = XmlFileSource.GetManifest();
            Console.WriteLine($"manifest: {string.Join(", ", manifest.Items.Select(x => $"{x.Name} (kind {x.Kind})"))}; kinds: {string.Join(", ", HostSourceKind.Snapshot.Values.Select(x => $"{x.Id} {x.Name}"))}");
        }

        /// <summary>
        /// Wraps one call so that a failure is reported on the console instead of being propagated.
        /// </summary>
        private static async Task RunAsync(string name, Func<Task> call)
        {
            try
            {
                await call();
                Console.WriteLine($"{name}: done");
            }
            catch (Exception e)
            {
                // Only the exception's type and message are printed, and the caller's loop goes on
                // with the next service.
                Console.WriteLine($"{name}: {e.GetType().Name}: {e.Message}");
                // Where it stopped: the first frame of the program and the first of the module.
                var frames = (e.StackTrace ?? "").Split('\n').Select(x => x.Trim());
                // Union drops the duplicate when one frame matches both filters, so at most two
                // lines are printed.
                foreach (var frame in frames.Where(x => x.Contains("Peltafen")).Take(1).Union(frames.Where(x => x.Contains(".LdiModule.")).Take(1)))
                    Console.WriteLine("  " + frame);
            }
        }
    }
}
