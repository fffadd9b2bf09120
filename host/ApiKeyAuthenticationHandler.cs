/*
 * Authenticates a request by its X-Api-Key header, looking the key up across all tenants. A match
 * becomes a principal carrying ABP's user id claim and, when the key has one, a tenant id claim.
 * The ApiKeyUsage row is kept in HttpContext.Items for later code.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Web.Host
{
    /// <summary>
    /// Stand-in for the application's sign-in: authenticates a request by its API key header against the
    /// ApiKeyUsage rows, sets the ABP user and tenant claims and HttpContext.Items["APIKey"].
    /// </summary>
    public class ApiKeyAuthenticationHandler : AuthenticationHandler<ApiKeyAuthenticationOptions>
    {
        public const string SchemeName = "ApiKey";
        public const string HeaderName = "X-Api-Key";

        private readonly IRepository<ApiKeyUsage, long> _apiKeyUsageRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public ApiKeyAuthenticationHandler(IOptionsMonitor<ApiKeyAuthenticationOptions> options, ILoggerFactory logger, UrlEncoder encoder,
            IRepository<ApiKeyUsage, long> apiKeyUsageRepository, IUnitOfWorkManager unitOfWorkManager)
            : base(options, logger, encoder)
        {
            _apiKeyUsageRepository = apiKeyUsageRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var key = Request.Headers[HeaderName].ToString();
            // A missing or empty header yields NoResult, leaving the request unauthenticated by
            // this scheme. Only a key that matches no row produces a failure.
            if (string.IsNullOrEmpty(key))
                return AuthenticateResult.NoResult();

            ApiKeyUsage apiKey;
            using (var uow = _unitOfWorkManager.Begin())
            {
                // Without disabling the tenant filters, the lookup would see only keys matching
                // the current session's tenant. The lookup runs in its own unit of work, completed
                // before the claims are built.
                using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
                    apiKey = await _apiKeyUsageRepository.FirstOrDefaultAsync(k => k.Key == key);
                await uow.CompleteAsync();
            }

            if (apiKey == null)
                return AuthenticateResult.Fail("Invalid API key");

            // The row is stored under "APIKey" so that later code in the same request can read it
            // without another query.
            Context.Items["APIKey"] = apiKey;
            var claims = new List<Claim> { new Claim(AbpClaimTypes.UserId, apiKey.UserId.ToString()) };
            // A key with no tenant, that is a host key, gets no tenant claim.
            if (apiKey.TenantId.HasValue)
                claims.Add(new Claim(AbpClaimTypes.TenantId, apiKey.TenantId.Value.ToString()));

            // Giving the identity the scheme name as its authentication type makes the principal
            // count as authenticated.
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
            return AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName));
        }
    }
}
