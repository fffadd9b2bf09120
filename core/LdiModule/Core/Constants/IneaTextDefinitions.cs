namespace Peltafen.Compliance.LdiModule.Core.Constants
{
    /// <summary>
    /// Text of the exported evaluation documents.
    /// </summary>
    public static class IneaTextDefinitions
    {
        public const float Size = 10;
    }
}
