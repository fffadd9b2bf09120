/*
 * Groups the string names of stored settings into nested static classes, one per component or
 * external service, so callers use a constant instead of retyping the name. Every name follows the
 * "App.<group>.<key>" pattern. A setting is found by its exact text, so changing a constant's
 * value makes every caller read a different stored setting. The classes hold names only and never
 * values.
 */
namespace Peltafen.Compliance
{
    /// <summary>
    /// Names of the settings the compliance modules read through the setting manager.
    /// </summary>
    public static class ComplianceSettings
    {
        /// <summary>
        /// Names under App.Components; ShowTaxId is the only one.
        /// </summary>
        public static class Components
        {
            public const string ShowTaxId = "App.Components.ShowTaxId";
        }

        /// <summary>
        /// Names under App.Ldi: one cache setting at the top level, then nested classes for
        /// ElasticSearch, Bulletins, Execution and Gafi.
        /// </summary>
        public static class Ldi
        {
            public const string CacheExpirationManagement = "App.Ldi.CacheExpirationManagement";

            /// <summary>
            /// Connection names for the search index: host, SSL flag, port, and two request paths,
            /// one for search and one for related items.
            /// </summary>
            public static class ElasticSearch
            {
                public const string HostKey = "App.Ldi.ElasticSearch.Host";
                public const string UseSSL = "App.Ldi.ElasticSearch.UseSSL";
                public const string PortKey = "App.Ldi.ElasticSearch.Port";
                public const string PathKeySearch = "App.Ldi.ElasticSearch.PathSearch";
                public const string PathKeyRelatedItems = "App.Ldi.ElasticSearch.PathRelatedItems";
                /// <summary>
                /// The key's name and its value are two separate settings, so they are stored and
                /// changed independently.
                /// </summary>
                public const string ApiKeyName = "App.Ldi.ElasticSearch.ApiKeyName";
                public const string ApiKeyValue = "App.Ldi.ElasticSearch.ApiKeyValue";
                /// <summary>
                /// DatabaseKey and DatabaseKeyIGJ are distinct settings, each naming its own
                /// database.
                /// </summary>
                public const string DatabaseKey = "App.Ldi.ElasticSearch.Database";
                public const string DatabaseKeyIGJ = "App.Ldi.ElasticSearch.DatabaseIGJ";
            }

            /// <summary>
            /// Uses the same host, SSL, port and path names as the other services, plus a username
            /// and a password.
            /// </summary>
            public static class Bulletins
            {
                public const string HostKey = "App.Ldi.Bulletins.Host";
                public const string UseSSL = "App.Ldi.Bulletins.UseSSL";
                public const string PortKey = "App.Ldi.Bulletins.Port";
                public const string PathKey = "App.Ldi.Bulletins.Path";
                public const string Username = "App.Ldi.Bulletins.Username";
                public const string Password = "App.Ldi.Bulletins.Password";
            }

            /// <summary>
            /// Search and show timeouts are separate settings, so each can be tuned on its own.
            /// </summary>
            public static class Execution
            {
                public const string SearchTimeout = "App.Ldi.Execution.SearchTimeout";
                public const string ShowTimeout = "App.Ldi.Execution.ShowTimeout";
            }

            /// <summary>
            /// Unlike the other services this group has no port name, only host, SSL flag, path and
            /// credentials.
            /// </summary>
            public static class Gafi
            {
                public const string HostKey = "App.Ldi.Gafi.Host";
                public const string UseSSL = "App.Ldi.Gafi.UseSSL";
                public const string PathKey = "App.Ldi.Gafi.Path";
                public const string Username = "App.Ldi.Gafi.Username";
                public const string Password = "App.Ldi.Gafi.Password";
            }
        }

        /// <summary>
        /// PackArgentina, PackArgentinaDC and PackArgentinaSO carry the same six names and differ
        /// only in the group segment, so each one keeps its own host, port, path and credentials.
        /// </summary>
        public static class PackArgentina
        {
            public const string HostKey = "App.PackArgentina.Host";
            public const string UseSSL = "App.PackArgentina.UseSSL";
            public const string PortKey = "App.PackArgentina.Port";
            public const string PathKey = "App.PackArgentina.Path";
            public const string Username = "App.PackArgentina.Username";
            public const string Password = "App.PackArgentina.Password";
        }

        /// <summary>
        /// Same six names as PackArgentina, under App.PackArgentinaDC.
        /// </summary>
        public static class PackArgentinaDC
        {
            public const string HostKey = "App.PackArgentinaDC.Host";
            public const string UseSSL = "App.PackArgentinaDC.UseSSL";
            public const string PortKey = "App.PackArgentinaDC.Port";
            public const string PathKey = "App.PackArgentinaDC.Path";
            public const string Username = "App.PackArgentinaDC.Username";
            public const string Password = "App.PackArgentinaDC.Password";
        }

        /// <summary>
        /// Same six names as PackArgentina, under App.PackArgentinaSO.
        /// </summary>
        public static class PackArgentinaSO
        {
            public const string HostKey = "App.PackArgentinaSO.Host";
            public const string UseSSL = "App.PackArgentinaSO.UseSSL";
            public const string PortKey = "App.PackArgentinaSO.Port";
            public const string PathKey = "App.PackArgentinaSO.Path";
            public const string Username = "App.PackArgentinaSO.Username";
            public const string Password = "App.PackArgentinaSO.Password";
        }
    }
}
