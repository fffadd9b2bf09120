using System;
using System.ComponentModel;
using System.Reflection;
using Abp.Localization;

namespace Peltafen.Compliance.LdiModule
{
    public static class LdiEnumExtensions
    {
        /// <summary>
        /// The enum member's [Description], or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);

            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }

        /// <summary>
        /// The localized name of an evaluation result (key "EvaluationResultType.{name}").
        /// </summary>
        public static string GetLocale(this EvaluationResultType value)
        {
            return LocalizationHelper.GetString(ComplianceModuleConst.LocalizationSourceName, $"{nameof(EvaluationResultType)}.{value}");
        }
    }
}
