/*
 * Names of the application features for the user and portfolio limits.
 */
namespace Peltafen.Compliance.Features
{
    public static class AppFeatures
    {
        public const string MaxUserCount = "App.MaxUserCount";
        public const string MaxPortfolioCount = "App.MaxPortfolioCount";
    }
}
