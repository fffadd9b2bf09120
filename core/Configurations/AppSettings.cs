namespace Peltafen.Compliance.Configurations
{
    /// <summary>
    /// Application-wide settings that the host sets at start from its configuration.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Index of the IGJ company authorities in the search cluster.
        /// </summary>
        public static string AutoridadesIgjIndex { get; set; }

        /// <summary>
        /// Index of the IGJ companies in the search cluster.
        /// </summary>
        public static string SociedadesIgjIndex { get; set; }
    }
}
