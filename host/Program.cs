using System;
using Abp.AspNetCore;
using Abp.AspNetCore.Dependency;
using Abp.Castle.Logging.Log4Net;
using Abp.Dependency;
using Castle.Facilities.Logging;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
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

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, WebRootPath = System.IO.Path.Combine(AppContext.BaseDirectory, "wwwroot") });
            builder.Host.UseCastleWindsor(IocManager.Instance.IocContainer);
            builder.Services.AddControllers();
            builder.Services.Configure<Microsoft.AspNetCore.Mvc.JsonOptions>(o => o.JsonSerializerOptions.Converters.Add(new Peltafen.Compliance.Serializations.JTokenJsonConverterFactory()));
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddAuthentication(ApiKeyAuthenticationHandler.SchemeName)
                .AddScheme<ApiKeyAuthenticationOptions, ApiKeyAuthenticationHandler>(ApiKeyAuthenticationHandler.SchemeName, null);
            builder.Services.AddAuthorization(o => o.FallbackPolicy = new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build());
            builder.Services.AddAbpWithoutCreatingServiceProvider<LdiWebHostModule>(options =>
                options.IocManager.IocContainer.AddFacility<LoggingFacility>(f =>
                    f.UseAbpLog4Net().WithConfig(System.IO.Path.Combine(AppContext.BaseDirectory, "log4net.config"))));

            var app = builder.Build();
            app.UseAbp();
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.Run();
        }
    }
}
