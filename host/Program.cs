using System;
using Abp.AspNetCore;
using Abp.AspNetCore.Dependency;
using Abp.AspNetCore.Uow;
using Abp.Castle.Logging.Log4Net;
using Abp.Dependency;
using Castle.Facilities.Logging;
using Hangfire;
using Hangfire.PostgreSql;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Peltafen.Compliance.Web.Host
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // ABP's Clock is local time; the given repositories call stored procedures by name.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            AppContext.SetSwitch("Npgsql.EnableStoredProcedureCompatMode", true);

            var builder = WebApplication.CreateBuilder(args);
            builder.Host.UseCastleWindsor(IocManager.Instance.IocContainer);
            builder.Services.AddControllers().AddJsonOptions(o => o.JsonSerializerOptions.Converters.Add(new JObjectJsonConverter()));
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddAuthentication(ApiKeyAuthenticationHandler.SchemeName)
                .AddScheme<ApiKeyAuthenticationOptions, ApiKeyAuthenticationHandler>(ApiKeyAuthenticationHandler.SchemeName, null);
            builder.Services.AddAuthorization(o => o.FallbackPolicy = new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build());
            // Hangfire keeps its jobs in the program's database and runs them in the program; ABP's
            // IBackgroundJobManager enqueues through it (Configuration.BackgroundJobs.UseHangfire).
            builder.Services.AddHangfire(c => c.UsePostgreSqlStorage(o => o.UseNpgsqlConnection(builder.Configuration.GetConnectionString("Default"))));
            builder.Services.AddHangfireServer();
            builder.Services.AddAbpWithoutCreatingServiceProvider<LdiWebHostModule>(options =>
                options.IocManager.IocContainer.AddFacility<LoggingFacility>(f =>
                    f.UseAbpLog4Net().WithConfig(System.IO.Path.Combine(AppContext.BaseDirectory, "log4net.config"))));

            var app = builder.Build();
            app.UseAbp();
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            // The public API (api/ldi) runs each request in a unit of work, which its actions scope to the tenant.
            app.UseUnitOfWork(o => o.Filter = context => context.Request.Path.StartsWithSegments("/api/ldi"));
            app.MapControllers();
            app.Run();
        }
    }
}
