/*
 * Sets up the web host as an ABP module over the application module, ASP.NET Core and Hangfire.
 * PreInitialize turns on multi-tenancy and Hangfire jobs, reads the connection string and two
 * index settings, exposes the application services as controllers under "app", and registers
 * PostgreSQL options for ComplianceDbContext. PostInitialize resolves those same options to build
 * the schema and run the SQL functions script, then calls the two seeders, which need the
 * repositories and registrations set up earlier.
 */
using System.IO;
using System.Linq;
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.Configuration.Startup;
using Abp.Hangfire;
using Abp.Hangfire.Configuration;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Xml;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Castle.MicroKernel.Registration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Web.Host
{
    [DependsOn(typeof(LdiApplicationModule), typeof(AbpAspNetCoreModule), typeof(AbpHangfireAspNetCoreModule))]
    public class LdiWebHostModule : AbpModule
    {
        private readonly IConfiguration _configuration;

        public LdiWebHostModule(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public override void PreInitialize()
        {
            Configuration.MultiTenancy.IsEnabled = true;
            Configuration.BackgroundJobs.UseHangfire();
            Configuration.DefaultNameOrConnectionString = _configuration.GetConnectionString("Default");
            // Copied into static settings; a key missing from configuration leaves the value null,
            // as the IConfiguration indexer returns null for absent keys.
            Configurations.AppSettings.AutoridadesIgjIndex = _configuration["AppSettings:AutoridadesIgjIndex"];
            Configurations.AppSettings.SociedadesIgjIndex = _configuration["AppSettings:SociedadesIgjIndex"];
            Configuration.Modules.AbpAspNetCore()
                .CreateControllersForAppServices(typeof(LdiApplicationModule).GetAssembly(), "app");

            Configuration.Localization.Sources.Add(new DictionaryBasedLocalizationSource(
                ComplianceModuleConst.LocalizationSourceName,
                new XmlEmbeddedFileLocalizationDictionaryProvider(typeof(LdiWebHostModule).GetAssembly(), "Peltafen.Compliance.Web.Host.Localization")));

            // Built from the default connection string so that the options instance registered in
            // the container is the one PostInitialize later resolves.
            var options = new DbContextOptionsBuilder<ComplianceDbContext>()
                .UseNpgsql(Configuration.DefaultNameOrConnectionString).Options;
            IocManager.IocContainer.Register(Component.For<DbContextOptions<ComplianceDbContext>>().Instance(options));
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(LdiWebHostModule).GetAssembly());
        }

        public override void PostInitialize()
        {
            using (var context = new ComplianceDbContext(IocManager.Resolve<DbContextOptions<ComplianceDbContext>>()))
            {
                context.Database.EnsureCreated();
                // Hangfire's storage may have made its own schema first, so EnsureCreated found tables and made none.
                if (context.Database.SqlQueryRaw<bool>("SELECT NOT EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = 'public') AS \"Value\"").Single())
                    context.GetService<IRelationalDatabaseCreator>().CreateTables();
                // The whole script runs on every start, so its statements must bear being run
                // again; a missing Sql/functions.sql under the output directory makes ReadAllText
                // throw out of PostInitialize.
                context.Database.ExecuteSqlRaw(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Sql", "functions.sql")));
            }
            // Both seeders read the same Seed section, and SeedData runs first.
            IocManager.Resolve<SeedData>().Create(_configuration.GetSection("Seed"));
            IocManager.Resolve<ExternalServicesSeedData>().Create(_configuration.GetSection("Seed"));
        }
    }
}
