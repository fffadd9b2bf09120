namespace Peltafen.Compliance.Localization
{
    /// <summary>
    /// Localization keys shared by the compliance modules.
    /// </summary>
    public static class LocalizationConstants
    {
        public const string TypeLdi = "TypeLdi";
    }
}
