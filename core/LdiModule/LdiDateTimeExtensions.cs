using System;
using System.Globalization;

namespace Peltafen.Compliance.LdiModule
{
    public static class LdiDateTimeExtensions
    {
        /// <summary>
        /// Month label for charts in the current UI culture, e.g. "Mar 2024".
        /// </summary>
        public static string GetMonthLocale(this DateTime date)
        {
            return date.ToString("MMM yyyy", CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// The date as dd/MM/yyyy, the form the PDF documents print.
        /// </summary>
        public static string ConvertToDateString(this DateTime date)
        {
            return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
    }
}
