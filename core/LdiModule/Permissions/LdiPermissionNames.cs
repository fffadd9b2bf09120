/*
 * Permission names for the LDI screens, kept as constants so that grants and checks use the same
 * text. Names form a dotted tree: each action name is its menu's name plus a suffix. For example,
 * SearchConfigurations.View extends Pages.Ldi.SearchConfigurations, so the menu permission can act
 * as the parent of its actions.
 */
namespace Peltafen.Compliance.LdiModule.Permissions
{
    public static class LdiPermissionNames
    {
        /// <summary>
        /// The search configuration menu has view, insert, edit and delete actions.
        /// </summary>
        public const string ComplianceMenu_SearchConfigurationsMenu = "Pages.Ldi.SearchConfigurations";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_View = "Pages.Ldi.SearchConfigurations.View";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_Insert = "Pages.Ldi.SearchConfigurations.Insert";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_Edit = "Pages.Ldi.SearchConfigurations.Edit";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfiguration_Delete = "Pages.Ldi.SearchConfigurations.Delete";

        /// <summary>
        /// Batch controls grant viewing only.
        /// </summary>
        public const string ComplianceMenu_BatchControlsMenu = "Pages.Ldi.BatchControls";
        public const string ComplianceMenu_BatchControlsMenu_BatchControls_View = "Pages.Ldi.BatchControls.View";

        /// <summary>
        /// The evaluations menu has search, matches and edit actions.
        /// </summary>
        public const string ComplianceMenu_EvaluationsMenu = "Pages.Ldi.Evaluations";
        public const string ComplianceMenu_EvaluationsMenu_Evaluations_Search = "Pages.Ldi.Evaluations.Search";
        public const string ComplianceMenu_EvaluationsMenu_Evaluations_Matches = "Pages.Ldi.Evaluations.Matches";
        public const string ComplianceMenu_EvaluationsMenu_Evaluations_Edit = "Pages.Ldi.Evaluations.Edit";
    }
}
