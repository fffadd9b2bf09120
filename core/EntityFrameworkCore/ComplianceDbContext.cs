/*
 * Defines the module's EF Core model. It declares one DbSet per entity type and, in
 * OnModelCreating, the owned types, JSON columns, relations and eager loads that conventions alone
 * would not set up. DefaultRepositories reflects over these DbSet properties, so this property
 * list is also the list of default repositories.
 */
using Abp.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.Data.InfoServices;
using Peltafen.Compliance.MultiTenancy;
using Abp.Authorization.Users;
using Peltafen.Compliance.Authorization.Users;
using Abp.MultiTenancy;
using Abp.Configuration;
using Abp.Application.Editions;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.Catalogues;
using Peltafen.Compliance.Data.Export;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Workflows;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    public class ComplianceDbContext : AbpDbContext
    {
        /// <summary>
        /// Each property's name is also the repository name DefaultRepositories reports, so
        /// renaming a property renames that repository.
        /// </summary>
        public DbSet<Tenant> Tenants { get; set; }
        public DbSet<UserLoginAttempt> UserLoginAttempts { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Edition> Editions { get; set; }
        public DbSet<TenantFeatureSetting> TenantFeatureSettings { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<HostSource> HostSources { get; set; }
        public DbSet<HostSourceKind> HostSourceKinds { get; set; }
        public DbSet<HostSourceAddress> HostSourceAddresses { get; set; }
        public DbSet<HostSourceFile> HostSourceFiles { get; set; }
        public DbSet<HostSourceFileSignature> HostSourceFileSignatures { get; set; }
        public DbSet<HostSourceHeader> HostSourceHeaders { get; set; }
        public DbSet<HostSourceSend> HostSourceSends { get; set; }
        public DbSet<BulletinsSource> BulletinsSources { get; set; }
        public DbSet<BulletinApiSource> BulletinApiSources { get; set; }
        public DbSet<SearchConfiguration> SearchConfigurations { get; set; }
        public DbSet<HostBulletinsCountry> HostBulletinsCountries { get; set; }
        public DbSet<HostBulletinsCountryRegion> HostBulletinsCountryRegions { get; set; }
        public DbSet<HostBulletinsTerm> HostBulletinsTerms { get; set; }
        public DbSet<DataSetDefinition> DataSets { get; set; }
        public DbSet<DataSetColumn> DataSetColumns { get; set; }
        public DbSet<DataSource> DataSources { get; set; }
        public DbSet<Tag> Tags { get; set; }
        public DbSet<Evaluation> Evaluations { get; set; }
        public DbSet<EvaluationMatch> EvaluationMatches { get; set; }
        public DbSet<EvaluationBulletin> EvaluationBulletins { get; set; }
        public DbSet<EvaluationClobData> EvaluationClobData { get; set; }
        public DbSet<EvaluationComment> EvaluationComments { get; set; }
        public DbSet<LdiServiceKind> LdiServiceKinds { get; set; }
        public DbSet<SourceKind> SourceKinds { get; set; }
        public DbSet<ServiceUsage> ServiceUsages { get; set; }
        public DbSet<ServiceUsageParameter> ServiceUsageParameters { get; set; }
        /// <summary>
        /// Named with its full namespace, which is not among the usings.
        /// </summary>
        public DbSet<Peltafen.Compliance.LdiModule.Usage.SearchPortfolio> SearchPortfolios { get; set; }
        public DbSet<ExternalService> ExternalServices { get; set; }
        public DbSet<ExternalServiceEndpoint> ExternalServiceEndpoints { get; set; }
        public DbSet<ExternalServiceTransaction> ExternalServiceTransactions { get; set; }
        public DbSet<LdiTransaction> LdiTransactions { get; set; }
        public DbSet<ApiKeyUsage> ApiKeyUsages { get; set; }
        public DbSet<ApiKeyUsageWallet> ApiKeyUsageWallets { get; set; }

        public DbSet<BatchControlConfig> BatchControlConfigs { get; set; }
        public DbSet<BatchControlRecord> BatchControlRecords { get; set; }
        public DbSet<BatchControlRecordLog> BatchControlRecordLogs { get; set; }
        public DbSet<BatchControlRecordExport> BatchControlRecordExports { get; set; }
        public DbSet<PersonControlRecord> PersonControlRecords { get; set; }
        public DbSet<HespeData> HespeData { get; set; }
        public DbSet<PersonEvaluationResult> PersonEvaluationResults { get; set; }
        public DbSet<SourceKindBatchControl> SourceKindBatchControls { get; set; }
        public DbSet<SourceKindBatchControlAlert> SourceKindBatchControlAlerts { get; set; }
        public DbSet<SourceKindBatchControlAlertAttachment> SourceKindBatchControlAlertAttachments { get; set; }
        public DbSet<ClientLabel> ClientLabels { get; set; }
        public DbSet<TraceabilitySubject> TraceabilitySubjects { get; set; }
        public DbSet<ExportConfiguration> ExportConfigurations { get; set; }
        public DbSet<ModelType> ModelTypes { get; set; }
        public DbSet<BinaryObject> BinaryObjects { get; set; }
        public DbSet<Segment> Segments { get; set; }
        public DbSet<Empresa> Empresas { get; set; }
        public DbSet<Country> Countries { get; set; }
        /// <summary>
        /// TipoIdDocumento and List come from an Evaluation namespace that is not imported, hence
        /// their full names.
        /// </summary>
        public DbSet<Peltafen.Compliance.Data.Evaluation.TipoIdDocumento> TipoIdDocumentos { get; set; }
        public DbSet<Peltafen.Compliance.Data.Evaluation.List> Lists { get; set; }
        public DbSet<WorkflowDefinition> WorkflowDefinitions { get; set; }

        /// <summary>
        /// Passes the options typed for this context unchanged to AbpDbContext.
        /// </summary>
        public ComplianceDbContext(DbContextOptions<ComplianceDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // ABP's own entity configuration runs first; the calls below add to it or override it
            // for the same entities.
            base.OnModelCreating(modelBuilder);
            // Model configuration: keys, owned types and relations that conventions can't infer.

            // Host sources (owned sign-in/download data, child sources) and bulletin countries.
            modelBuilder.Entity<HostSource>(b =>
            {
                // Auth has no table of its own; its properties are stored as columns of the
                // HostSource row.
                b.OwnsOne(x => x.Auth);
                // Download is stored the same way, in columns of the HostSource row.
                b.OwnsOne(x => x.Download);
                // Deleting a parent sets each child's ParentId to null instead of deleting the
                // child, so ParentId must allow null.
                b.HasMany(x => x.Children).WithOne().HasForeignKey(x => x.ParentId).OnDelete(DeleteBehavior.SetNull);
                // Links a source to its kind through KindId, and a kind back to its sources
                // through HostSources.
                b.HasOne(x => x.Kind).WithMany(x => x.HostSources).HasForeignKey(x => x.KindId);
            });
            // WithMany() takes no argument, so a region has no collection of the countries that
            // point at it.
            modelBuilder.Entity<HostBulletinsCountry>().HasOne(x => x.RelatedCountryRegion).WithMany().HasForeignKey(x => x.RelatedCountryRegionId);

            // A match stores only the name of its source; the clob row takes its evaluation's Id.
            modelBuilder.Entity<EvaluationMatch>(b =>
            {
                // On load this builds a HostSourceDto with only SourceName set, so Id, Name and
                // FriendlyName always come back as defaults.
                b.Property(x => x.Source).HasConversion(v => v.SourceName, v => new HostSourceDto { SourceName = v });
                // MatchResult goes into one JSON column, with Pag nested in the same document
                // rather than in columns.
                b.OwnsOne(x => x.MatchResult, o => { o.ToJson(); o.OwnsOne(x => x.Pag); });
                // Attributes are likewise stored in a JSON column of their own.
                b.OwnsOne(x => x.Attributes, o => o.ToJson());
            });
            // The database never generates this key, so Id must be set before the row is added.
            // Otherwise two new rows would both try to save the default Id.
            modelBuilder.Entity<EvaluationClobData>().Property(x => x.Id).ValueGeneratedNever();

            // The judicial processes found by a usage are kept with it as JSON.
            modelBuilder.Entity<ServiceUsage>().OwnsMany(x => x.JudicialProcesses, b =>
            {
                // All of a usage's judicial processes share one JSON column. Roles, records and
                // sessions are arrays nested inside it, so none of them has a table of its own.
                b.ToJson();
                b.OwnsMany(x => x.roles);
                b.OwnsMany(x => x.records);
                b.OwnsMany(x => x.sessions);
            });

            // Batch controls: a configuration comes with its source kinds (its maps read them, an
            // update replaces them), a run's person with the result given to it.
            modelBuilder.Entity<BatchControlConfig>().Navigation(x => x.SourceKindAlerts).AutoInclude();
            // AutoInclude makes every query load the navigation without an Include call, here and
            // for the config above; IgnoreAutoIncludes on a query skips it.
            modelBuilder.Entity<PersonControlRecord>().Navigation(x => x.EvaluationResult).AutoInclude();
        }
    }
}
