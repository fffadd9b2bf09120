/*
 * Base for LDI application services. On top of ABP's ApplicationService it carries the HTTP
 * context accessor and repositories set by property injection, plus helpers that build error
 * results and find the current tenant. The error helpers wrap a message in a body whose single
 * member is error, and RegisterServiceUsageAsync stores a usage record through the injected
 * repository.
 */
using Abp;
using Abp.Application.Services;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Localization.Sources;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.Dashboard;

namespace Peltafen.Compliance.LdiModule
{
    public abstract partial class LdiApplicationServiceBase : ApplicationService
    {
        /// <summary>
        /// Public settable properties are filled by the container's property injection and stay
        /// null until it sets them.
        /// </summary>
        public IHttpContextAccessor HttpContextAccessor { get; set; }
        public IRepository<HostSourceKind> HostSourceKindRepository { get; set; }
        public IRepository<HostSource> HostSourceRepository { get; set; }
        public ServiceUsageRepository ServiceUsageRepository { get; set; }

        /// <summary>
        /// Both Message and Details carry the localized message, and Target names what failed. The
        /// result is a 400 response.
        /// </summary>
        protected virtual ObjectResult BadRequest(string target, string message)
        {
            var err = new { Message = L(message), Details = L(message), Target = target };

            var body = new
            {
                error = err
            };

            return new BadRequestObjectResult(body);
        }

        /// <summary>
        /// The session's tenant id takes priority, and the Abp.TenantId request header is used only
        /// when the session has none. A missing header throws AbpException, and a non-numeric
        /// header makes int.Parse throw FormatException.
        /// </summary>
        protected int GetCurrentTenantIdOrCrash()
        {
            int tenantId;

            if (AbpSession.TenantId == null)
            {
                if (HttpContextAccessor.HttpContext.Request.Headers["Abp.TenantId"].Count == 0)
                    throw new AbpException("No tenant information found on execution context!");

                tenantId = int.Parse(HttpContextAccessor.HttpContext.Request.Headers["Abp.TenantId"].ToString());
            }
            else
                tenantId = AbpSession.TenantId.Value;

            return tenantId;
        }

        /// <summary>
        /// Unlike BadRequest, Details holds the exception's own message, and the status code is set
        /// to 500 explicitly.
        /// </summary>
        protected virtual ObjectResult InternalServerError(Exception e, string target)
        {
            var err = new { Message = L("InternalServerError"), Details = e.Message, Target = target };

            var body = new
            {
                error = err
            };

            return new ObjectResult(body) { StatusCode = 500 };
        }

        /// <summary>
        /// The record is inserted through ServiceUsageRepository, which must have been injected.
        /// </summary>
        protected async Task RegisterServiceUsageAsync(ServiceUsage usage)
        {
            await ServiceUsageRepository.InsertAsync(usage);
        }
    }
}
