/*
 * Constant feature names of the module's menus, one group under App.Ldi.AdminMenu and one under
 * App.Ldi.UserMenu. Action names extend their menu name by one dotted segment. These strings are
 * keys, so changing one makes it a different feature wherever it is stored or checked.
 */
namespace Peltafen.Compliance.LdiModule.Configuration
{
    public static class LdiFeatures
    {
        /// <summary>
        /// StatusBoard is named App.Ldi.StatusBoard, directly under App.Ldi and not under
        /// App.Ldi.AdminMenu, although its constant sits with the admin entries.
        /// </summary>
        public const string ComplianceMenu_AdminMenu = "App.Ldi.AdminMenu";
        public const string ComplianceMenu_StatusBoard = "App.Ldi.StatusBoard";
        public const string ComplianceMenu_LdiSetup = "App.Ldi.AdminMenu.LdiSetup";
        /// <summary>
        /// Distinct from ComplianceMenu_EvaluationsMenu, which is the evaluations entry of the user
        /// menu.
        /// </summary>
        public const string ComplianceMenu_Evaluations = "App.Ldi.AdminMenu.Evaluations";

        /// <summary>
        /// User menu: SearchConfigurations has View, Add, Edit and Delete, BatchControls has View
        /// and Delete, and Evaluations has Search and Edit.
        /// </summary>
        public const string ComplianceMenu_UserMenu = "App.Ldi.UserMenu";
        public const string ComplianceMenu_SearchConfigurationsMenu = "App.Ldi.UserMenu.SearchConfigurations";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_View = "App.Ldi.UserMenu.SearchConfigurations.View";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_Add = "App.Ldi.UserMenu.SearchConfigurations.Add";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_Edit = "App.Ldi.UserMenu.SearchConfigurations.Edit";
        public const string ComplianceMenu_SearchConfigurationsMenu_SearchConfigurations_Delete = "App.Ldi.UserMenu.SearchConfigurations.Delete";
        public const string ComplianceMenu_BatchControlsMenu = "App.Ldi.UserMenu.BatchControls";
        public const string ComplianceMenu_BatchControlsMenu_BatchControls_View = "App.Ldi.UserMenu.BatchControls.View";
        public const string ComplianceMenu_BatchControlsMenu_BatchControls_Delete = "App.Ldi.UserMenu.BatchControls.Delete";
        public const string ComplianceMenu_EvaluationsMenu = "App.Ldi.UserMenu.Evaluations";
        public const string ComplianceMenu_EvaluationsMenu_Evaluations_Search = "App.Ldi.UserMenu.Evaluations.Search";
        public const string ComplianceMenu_EvaluationsMenu_Evaluations_Edit = "App.Ldi.UserMenu.Evaluations.Edit";
    }
}
