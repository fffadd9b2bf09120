/*
 * Defines the LDI feature tree for ABP. The tree consists of a feature group that is reused if it
 * already exists, an admin menu feature and a user menu feature with child features per area and
 * action, and one standalone group feature. Four edition limits are created on the context itself,
 * each with the text "0".
 */
using Abp.Application.Features;
using Abp.Localization;
using Abp.Zero.Configuration;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.LdiModule.Configuration;

namespace Peltafen.Compliance.LdiModule
{
    public class LdiFeaturesProvider : FeatureProvider
    {
        public override void SetFeatures(IFeatureDefinitionContext context)
        {
            /*
             * 
             * LDI
             * 
             */
            var featureGroup = context.GetGroupOrNull(ComplianceFeatures.Ldi) ?? context.CreateGroup(ComplianceFeatures.Ldi, new LocalizableString("FeatureLdiDisplayName", ComplianceModuleConst.LocalizationSourceName));


            // Features para o menu do administrador...
            var featureAdminMenu = featureGroup.CreateFeature(LdiFeatures.ComplianceMenu_AdminMenu, new LocalizableString("Menu do administrador", ComplianceModuleConst.LocalizationSourceName));
            // The display texts here are literal strings used as names in the module's
            // localization source. The StatusBoard and LdiSetup children share the same text.
            featureAdminMenu.CreateChildFeature(LdiFeatures.ComplianceMenu_StatusBoard, new LocalizableString("Status de coleta", ComplianceModuleConst.LocalizationSourceName));
            featureAdminMenu.CreateChildFeature(LdiFeatures.ComplianceMenu_LdiSetup, new LocalizableString("Status de coleta", ComplianceModuleConst.LocalizationSourceName));
            featureAdminMenu.CreateChildFeature(LdiFeatures.ComplianceMenu_Evaluations, new LocalizableString("Avaliações", ComplianceModuleConst.LocalizationSourceName));


            // Features para o menu do usuário...
            var featureUserMenu = featureGroup.CreateFeature(LdiFeatures.ComplianceMenu_UserMenu, new LocalizableString("Menu do usuário", ComplianceModuleConst.LocalizationSourceName));

            // The search configuration area has view, add, edit and delete children, each with its
            // own display text.
            var searchConfigurationsUserFeature = featureUserMenu.CreateChildFeature(LdiFeatures.ComplianceMenu_SearchConfigurationsMenu, new LocalizableString("Pesquisas de informações", ComplianceModuleConst.LocalizationSourceName));
            searchConfigurationsUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_View, new LocalizableString("Consultar", ComplianceModuleConst.LocalizationSourceName));
            searchConfigurationsUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_Add, new LocalizableString("Registrar", ComplianceModuleConst.LocalizationSourceName));
            searchConfigurationsUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_Edit, new LocalizableString("Editar", ComplianceModuleConst.LocalizationSourceName));
            searchConfigurationsUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_Delete, new LocalizableString("Apagar", ComplianceModuleConst.LocalizationSourceName));

            // The batch control area has only view and delete children.
            var staggingUserFeature = featureUserMenu.CreateChildFeature(LdiFeatures.ComplianceMenu_BatchControlsMenu, new LocalizableString("Pesquisas de informações", ComplianceModuleConst.LocalizationSourceName));
            staggingUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_BatchControlsMenu_BatchControls_View, new LocalizableString("Consultar", ComplianceModuleConst.LocalizationSourceName));
            staggingUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_BatchControlsMenu_BatchControls_Delete, new LocalizableString("Apagar", ComplianceModuleConst.LocalizationSourceName));

            // The evaluations area has search and edit children.
            var evaluationsUserFeature = featureUserMenu.CreateChildFeature(LdiFeatures.ComplianceMenu_EvaluationsMenu, new LocalizableString("Avaliações", ComplianceModuleConst.LocalizationSourceName));
            evaluationsUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_EvaluationsMenu_Evaluations_Search, new LocalizableString("Consultar", ComplianceModuleConst.LocalizationSourceName));
            evaluationsUserFeature.CreateChildFeature(LdiFeatures.ComplianceMenu_EvaluationsMenu_Evaluations_Edit, new LocalizableString("Editar", ComplianceModuleConst.LocalizationSourceName));

            // This feature is created directly on the group rather than under a menu feature, and
            // it receives the text "false" as its second argument.
            featureGroup.CreateChildFeature("App.Ldi.SearchWithAllFields", "false");

            // Limits of the tenant's edition; a tenant has none until its edition or the host gives them.
            context.Create(EditionFeatures.DailyEvaluations, "0");
            // These limits are created with context.Create, so they are defined outside the LDI
            // group as top-level features.
            context.Create(EditionFeatures.MonhtlyEvaluations, "0");
            context.Create(AppFeatures.MaxUserCount, "0");
            context.Create(AppFeatures.MaxPortfolioCount, "0");
        }
    }
}
