/*
 * Thin wrappers over ABP's feature definition API that fix every default value to "false". Groups
 * are root features and features are children below them.
 */
using Abp.Application.Features;
using Abp.Localization;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Feature definitions in groups: a group is a root feature, and every feature is off by default.
    /// </summary>
    public static class FeatureDefinitionExtensions
    {
        public static Feature GetGroupOrNull(this IFeatureDefinitionContext context, string name)
        {
            // Returns null when no feature with that name is defined.
            return context.GetOrNull(name);
        }

        public static Feature CreateGroup(this IFeatureDefinitionContext context, string name, ILocalizableString displayName)
        {
            return context.Create(name, "false", displayName);
        }

        public static Feature CreateFeature(this Feature group, string name, ILocalizableString displayName)
        {
            return group.CreateChildFeature(name, "false", displayName);
        }

        public static Feature CreateChildFeature(this Feature feature, string name, ILocalizableString displayName)
        {
            // This three-argument call cannot bind back to this extension, which takes two besides
            // the receiver, so it reaches Feature's own CreateChildFeature.
            return feature.CreateChildFeature(name, "false", displayName);
        }
    }
}
