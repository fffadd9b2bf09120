/*
 * Defines the LDI module's permission tree for ABP. Page permissions hang under a shared Ldi root
 * that is reused if it already exists, with a child per menu area and leaf permissions for the
 * actions in that area. Separate roots cover tenant API use, tenant UI areas, and host settings
 * and sources. Every permission except those under the host root is limited to the tenant side.
 */
using Abp;
using Abp.Application.Features;
using Abp.Application.Navigation;
using Abp.Authorization;
using Abp.Localization;
using Abp.MultiTenancy;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.LdiModule.Permissions;

namespace Peltafen.Compliance.LdiModule
{
    public class LdiAuthorizationProvider : AuthorizationProvider
    {
        public override void SetPermissions(IPermissionDefinitionContext context)
        {
            // Looking the root up first lets this provider reuse an Ldi permission that was
            // already defined instead of creating it a second time.
            var pages = context.GetPermissionOrNull(PageNames.Ldi) ?? context.CreatePermission(PageNames.Ldi, L("LdiPermission"), multiTenancySides: MultiTenancySides.Tenant);

            // SearchConfiguration
            var searchConfigurations = pages.CreateChildPermission(LdiPermissionNames.ComplianceMenu_SearchConfigurationsMenu, multiTenancySides: MultiTenancySides.Tenant);
            // The area permissions have no display name. Each action child gets a localized name
            // from the module's localization source through the local L function.
            var searchConfiguration_View = searchConfigurations.CreateChildPermission(LdiPermissionNames.ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_View, L("View"), multiTenancySides: MultiTenancySides.Tenant);
            var searchConfiguration_Insert = searchConfigurations.CreateChildPermission(LdiPermissionNames.ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_Insert, L("Add"), multiTenancySides: MultiTenancySides.Tenant);
            var searchConfiguration_Edit = searchConfigurations.CreateChildPermission(LdiPermissionNames.ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_Edit, L("Edit"), multiTenancySides: MultiTenancySides.Tenant);
            var searchConfiguration_Delete = searchConfigurations.CreateChildPermission(LdiPermissionNames.ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_Delete, L("Delete"), multiTenancySides: MultiTenancySides.Tenant);

            // Batch
            var batchs = pages.CreateChildPermission(LdiPermissionNames.ComplianceMenu_BatchControlsMenu, multiTenancySides: MultiTenancySides.Tenant);
            // The batch control area defines only a view action.
            var batch_View = batchs.CreateChildPermission(LdiPermissionNames.ComplianceMenu_BatchControlsMenu_BatchControls_View, L("View"), multiTenancySides: MultiTenancySides.Tenant);

            // Search
            var evaluations = pages.CreateChildPermission(LdiPermissionNames.ComplianceMenu_EvaluationsMenu, multiTenancySides: MultiTenancySides.Tenant);
            // The evaluations area has separate search, matches and edit actions, each checked
            // under its own permission name.
            var evaluation_Search = evaluations.CreateChildPermission(LdiPermissionNames.ComplianceMenu_EvaluationsMenu_Evaluations_Search, L("Search"), multiTenancySides: MultiTenancySides.Tenant);
            var evaluation_Matches = evaluations.CreateChildPermission(LdiPermissionNames.ComplianceMenu_EvaluationsMenu_Evaluations_Matches, L("Matches"), multiTenancySides: MultiTenancySides.Tenant);
            var evaluation_Edit = evaluations.CreateChildPermission(LdiPermissionNames.ComplianceMenu_EvaluationsMenu_Evaluations_Edit, L("Edit"), multiTenancySides: MultiTenancySides.Tenant);

            // These roots are created on the context directly, not under the Ldi root, so they
            // form separate trees with literal names and no display names.
            var tenantApi = context.CreatePermission("Ldi.Tenant.Api", multiTenancySides: MultiTenancySides.Tenant);
            tenantApi.CreateChildPermission("Ldi.Tenant.Api.SourcesSearch", multiTenancySides: MultiTenancySides.Tenant);
            tenantApi.CreateChildPermission("Ldi.Tenant.Api.Evaluate", multiTenancySides: MultiTenancySides.Tenant);
            var tenantUi = context.CreatePermission("Ldi.Tenant.Ui", multiTenancySides: MultiTenancySides.Tenant);
            tenantUi.CreateChildPermission("Ldi.Tenant.Ui.Config", multiTenancySides: MultiTenancySides.Tenant);
            tenantUi.CreateChildPermission("Ldi.Tenant.Ui.Evaluations", multiTenancySides: MultiTenancySides.Tenant);
            tenantUi.CreateChildPermission("Ldi.Tenant.Ui.Search", multiTenancySides: MultiTenancySides.Tenant);
            // Host permissions exist only on the host side, so tenants never get them.
            var host = context.CreatePermission("Ldi.Host", multiTenancySides: MultiTenancySides.Host);
            host.CreateChildPermission("Ldi.Host.Settings", multiTenancySides: MultiTenancySides.Host);
            host.CreateChildPermission("Ldi.Host.Sources", multiTenancySides: MultiTenancySides.Host);

            // This local function is used by the definitions above, which C# allows before its
            // declaration.
            ILocalizableString L(string name) => new LocalizableString(name, ComplianceModuleConst.LocalizationSourceName);
        }
    }
}
